/*
 * Turns rows of parameter comparison strings into an observable list with two column headers and a
 * title, kept as a single shared view model. CreateInstance builds it only when none exists and
 * reports through existsInstance whether one already did. CloseWindow clears the shared instance
 * before closing the view, so the next CreateInstance builds a fresh one from new data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalroRo.Application.Xml;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.Application.Usb;
using static ZalroRo.Application.Usb.Usb;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public class ObdeLorParaDiffViewModel : ViewModelBase
    {
        private string ParadiffTitle_;
        /// <summary>
        /// Cleared and refilled in place by CreateParaDiffListViewDatas, then handed to the bound
        /// ParadiffListViewDataContext.
        /// </summary>
        private ObservableCollection<Paradiffdata> ParaDiffListViewDatas = new ObservableCollection<Paradiffdata>();
        private ObservableCollection<Paradiffdata> ParadiffListViewDataContext_;

        /// <summary>
        /// Singleton process
        /// 
        /// </summary>
        public static ObdeLorParaDiffViewModel Instance { get; private set; }


        #region Constructor
        /// <summary>
        /// The rows are built first. flag true labels the columns as setting value versus initial
        /// value. false labels them as wizard before versus after and uses the wizard title.
        /// </summary>
        public ObdeLorParaDiffViewModel(List<string[]> diffdata, bool flag = false)
        {
            CreateParaDiffListViewDatas(diffdata);

            if(flag)
            {
                leftHeader = LanguageXmlSettings.getValue("commonSettingValue");
                rightHeader = LanguageXmlSettings.getValue("commonInitialValue");
                ParadiffTitle = LanguageXmlSettings.getValue("compareInitData");
            }
            else
            {
                leftHeader = LanguageXmlSettings.getValue("WizardParadiffBefore");
                rightHeader = LanguageXmlSettings.getValue("WizardParadiffAfter");
                ParadiffTitle = LanguageXmlSettings.getValue("WizardParadiff");
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Plain auto-properties, so changing them later raises no change notification; only the
        /// constructor sets them here.
        /// </summary>
        public string leftHeader { get; set; }

        public string rightHeader { get; set; }

        public string ParadiffTitle
        {
            get
            {
                return ParadiffTitle_;
            }

            set
            {
                ParadiffTitle_ = value;
                RaisePropertyChanged(() => ParadiffTitle);
            }
        }

        public ObservableCollection<Paradiffdata> ParadiffListViewDataContext
        {
            get
            {
                return ParadiffListViewDataContext_;
            }

            set
            {
                ParadiffListViewDataContext_ = value;
                RaisePropertyChanged(() => ParadiffListViewDataContext);
            }
        }

            public class Paradiffdata
        {
            public string PNo { get; set; }
            public string Pname { get; set; }
            public string RomData { get; set; }
            public string RamData { get; set; }
            public string ParaUnit { get; set; }
        }
        #endregion

        #region Function
        /// <summary>
        /// When an instance already exists, diffdata and flag are ignored and the existing rows are
        /// returned unchanged. existsInstance lets the caller tell the two cases apart.
        /// </summary>
        public static ObdeLorParaDiffViewModel CreateInstance(List<string[]> diffdata, out bool existsInstance, bool flag = false)
        {
            existsInstance = (Instance != null);
            if (!existsInstance)
            {
                Instance = new ObdeLorParaDiffViewModel(diffdata, flag);
            }
            return Instance;
        }

        /// <summary>
        /// Each entry must hold at least five strings in the order number, name, ROM value, RAM
        /// value and unit. A shorter entry throws IndexOutOfRangeException, extra strings are
        /// ignored, and an empty list gives an empty grid.
        /// </summary>
        public void CreateParaDiffListViewDatas(List<string[]> diffdata)
        {
            ParaDiffListViewDatas.Clear();
            for (int i = 0; i < diffdata.Count; i++)
            {
                Paradiffdata WizardParameterDiff = new Paradiffdata()
                {
                    PNo = diffdata[i][0],
                    Pname = diffdata[i][1],
                    RomData = diffdata[i][2],
                    RamData = diffdata[i][3],
                    ParaUnit = diffdata[i][4],
                };
                ParaDiffListViewDatas.Add(WizardParameterDiff);
            }
            // Assigns the same collection every time, but the setter still raises PropertyChanged
            // so bindings refresh.
            ParadiffListViewDataContext = ParaDiffListViewDatas;
        }

        public static void DestroyInstance()
        {
            if (Instance != null)
            {
                Instance = null;
            }
        }

        #endregion

        #region ButtonCommand
        public void CloseWindow()
        {
            DestroyInstance();
            CloseView();
        }
        #endregion
    }
}
