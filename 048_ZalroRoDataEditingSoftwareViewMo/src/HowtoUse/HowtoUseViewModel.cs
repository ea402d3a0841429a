/*
 * Drives a paged help window: pages 0 to 4 each pair a caption with a localized image, and each
 * image is unpacked from a password-protected archive in a folder next to the executable. Back,
 * Next and the per-page commands all go through UpdateImage, which keeps imageindex, the tab width
 * and color arrays, the caption and the image in step. The constructor loads the hide-on-start and
 * usage-data agreement flags from Settings and decides whether the agreement must be sent.
 * OnClosing writes both flags back, saves Settings, and then sends the agreement in a background
 * task through SetDataCollectAgreeInfo.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Common.Command.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Command.Utility;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalroRo.Resource.Language;
using ZalroRo.Application.Xml;


namespace ZalroRo.DataEditingSoftware.ViewModels.HowtoUse
{
    public class HowtoUseViewModel : ViewModelBase
    {
        /// <summary>
        /// Password passed to ArchiverUtility each time a page image is unpacked.
        /// </summary>
        private const string ARCHIVE_PASSWORD = "ARCHIVE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Holds the stream the current image was decoded from; it is replaced on every successful
        /// page change.
        /// </summary>
        private MemoryStream ImageStream_ = null;
        /// <summary>
        /// Current page number; Back and Next keep it between minindex and maxindex.
        /// </summary>
        private int imageindex = 0;

        /// <summary>
        /// Image folder: the executing assembly's directory combined with the configured relative
        /// image path.
        /// </summary>
        private string IMG_PASS_EXIST = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
        private string png = ".png";
        /// <summary>
        /// File-name prefix; the constructor appends the culture, so page 2 is read from
        /// "&lt;prefix&gt;&lt;culture&gt;2.png" inside IMG_PASS_EXIST.
        /// </summary>
        private string image = LanguageXmlSettings.getValue("HowToUseImage");
        /// <summary>
        /// One caption per page, in page order, so explain[index] always matches the image for that
        /// index.
        /// </summary>
        private string[] explain = {   LanguageXmlSettings.getValue("HowToUseObdeLor")                        ,
                                       LanguageXmlSettings.getValue("HowToUseObdeLorMain")                    ,
                                       LanguageXmlSettings.getValue("HowToUseObdeLorSetting")                 ,
                                       LanguageXmlSettings.getValue("HowToUseNiEATAI")                      ,
                                       LanguageXmlSettings.getValue("HowToUseManual")
        };
        private readonly Brush defcolor = Brushes.Turquoise;
        private readonly Brush selcolor = Brushes.SpringGreen;

        /// <summary>
        /// Page range and tab widths; a selected tab is drawn at 25 instead of 20.
        /// </summary>
        private const int minindex = 0;
        private const int maxindex = 4;
        private const int defwidth = 20;
        private const int selwidth = 25;
        private BitmapSource Image_;
        /// <summary>
        /// Per-tab arrays bound by the view. Their setters raise no change event, so UpdateImage
        /// raises it itself after editing elements in place.
        /// </summary>
        private double[] selectWidth_;
        private Brush[] selectColor_;

        private bool notDiplayCheck_;

        /// <summary>
        /// Set when the agreement must be sent to the device on close; SetDataCollectAgreeInfo does
        /// nothing while it is false.
        /// </summary>
        private bool dataCollectSet_;

        private bool dataCollectCheck_;

        private Microsoft.Practices.Prism.Commands.DelegateCommand BackCommand_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand NextCommand_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image0Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image1Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image2Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image3Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image4Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image5Command_;
        private Microsoft.Practices.Prism.Commands.DelegateCommand Image6Command_;

        public BitmapSource Image
        {
            get
            {
                return Image_;
            }

            set 
            {
                Image_ = value;
                RaisePropertyChanged(() => Image);
            }

        }
        public double[] SelectWidth
        {
            get
            {
                return selectWidth_;
            }
            set
            {
                selectWidth_ = value;
            }
        }

        public Brush[] SelectColor
        {
            get
            {
                return selectColor_;
            }
            set
            {
                selectColor_ = value;
            }
        }
        private string explainImage_;

        public string ExplainImage
        {
            get
            {
                return explainImage_;
            }
            set
            {
                explainImage_ = value;
                RaisePropertyChanged(() => ExplainImage);
            }
        }

        public bool NotDiplayCheck
        {
            get
            {
                return notDiplayCheck_;
            }
            set
            {
                notDiplayCheck_ = value;
                RaisePropertyChanged(() => NotDiplayCheck);
            }
        }
        public bool DataCollectSet
        {
            get
            {
                return dataCollectSet_;
            }
            set
            {
                dataCollectSet_ = value;
            }
        }
        public bool DataCollectCheck
        {
            get
            {
                return dataCollectCheck_;
            }
            set
            {
                dataCollectCheck_ = value;
                RaisePropertyChanged(() => DataCollectCheck);
            }
        }
        public ICommand BackCommand
        {
            get
            {
                return BackCommand_;
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return NextCommand_;
            }
        }
        public ICommand Image0Command
        {
            get
            {
                return Image0Command_;
            }
        }
        public ICommand Image1Command
        {
            get
            {
                return Image1Command_;
            }
        }
        public ICommand Image2Command
        {
            get
            {
                return Image2Command_;
            }
        }
        public ICommand Image3Command
        {
            get
            {
                return Image3Command_;
            }
        }
        public ICommand Image4Command
        {
            get
            {
                return Image4Command_;
            }
        }
        public ICommand Image5Command
        {
            get
            {
                return Image5Command_;
            }
        }
        public ICommand Image6Command
        {
            get
            {
                return Image6Command_;
            }
        }
        /// <summary>
        /// The culture suffix must be added to image before UpdateImage runs, or the first page
        /// would be looked up under the bare prefix.
        /// </summary>
        public HowtoUseViewModel()
        {
            Language currentLanguage = LanguageResource.Instance.CurrentLanguage;
            image += currentLanguage.Culture;

            NextCommand_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.Next);
            BackCommand_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.Back);
            Image0Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage0);
            Image1Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage1);
            Image2Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage2);
            Image3Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage3);
            Image4Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage4);
            Image5Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage5);
            Image6Command_ = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.UpdateImage6);

            // Every tab starts unselected; UpdateImage(0) then highlights the first one.
            SelectWidth = new double[5];
            SelectColor = new Brush[5];
            for (int i = 0; i <= maxindex; i++)
            {
                SelectWidth[i] = defwidth;
                SelectColor[i] = defcolor;
            }
            if (Settings.ContainsName("HowToUseHide"))
            {
                NotDiplayCheck = (bool)Settings.GetValue("HowToUseHide");
            }

            //2020(R030):Set initial value of consent to share usage status information
            if (Settings.ContainsName("DataCollectAgree"))
            {
                DataCollectCheck = (bool)Settings.GetValue("DataCollectAgree");
            }
            UpdateImage(imageindex);
            // The agreement is sent when no last-used version is stored or when the running
            // version is newer than the stored one.
            DataCollectSet = false;
            var lastVersion = (string)Settings.GetValue("LastUsedSoftwareVersion");
            if (string.IsNullOrEmpty(lastVersion) || UtilityGeneral.IsNewerVersion(UtilityGeneral.GetSoftwareVersion(), lastVersion))
            {
                DataCollectSet = true;
            }
        }

        /// <summary>
        /// Each setting is written only if its name already exists in Settings.
        /// </summary>
        protected override bool OnClosing()
        {
            if (Settings.ContainsName("HowToUseHide"))
            {
                Settings.SetValue("HowToUseHide", NotDiplayCheck, false);
            }

            //2020(R030):Set initial value of consent to share usage status information
            if (Settings.ContainsName("DataCollectAgree"))
            {
                // This comparison must run before the SetValue below, otherwise the stored value
                // would always equal the checkbox and a changed agreement would go unnoticed.
                if ( (bool)Settings.GetValue("DataCollectAgree") != DataCollectCheck)
                {
                    DataCollectSet = true;
                }
                Settings.SetValue("DataCollectAgree", DataCollectCheck, false);
            }
            if (Settings.ContainsName("LastUsedSoftwareVersion"))
            {
                Settings.SetValue("LastUsedSoftwareVersion", UtilityGeneral.GetSoftwareVersion(), false);
            }

            Settings.Save();
            // The send runs on the thread pool and is not awaited, so closing does not wait for
            // the device command to finish.
            Task.Run(async () =>
            {
                await SetDataCollectAgreeInfo();
            });
            return true;
        }

        /// <summary>
        /// Stops at page 0 and page 4 instead of wrapping around.
        /// </summary>
        private void Back()
        {
            if (imageindex > minindex)
            {
                UpdateImage(--imageindex);
            }
        }

        private void Next()
        {
            if (maxindex > imageindex)
            {
                UpdateImage(++imageindex);
            }
        }


        /// <summary>
        /// Fixed-page commands that jump straight to a page, bypassing the Back/Next bounds check.
        /// </summary>
        private void UpdateImage0()
        {
            UpdateImage(0);
        }

        private void UpdateImage1()
        {
            UpdateImage(1);
        }

        private void UpdateImage2()
        {
            UpdateImage(2);
        }

        private void UpdateImage3()
        {
            UpdateImage(3);
        }

        private void UpdateImage4()
        {
            UpdateImage(4);
        }

        private void UpdateImage5()
        {
            UpdateImage(5);
        }

        private void UpdateImage6()
        {
            UpdateImage(6);
        }

        /// <summary>
        /// Resets all tabs to the default look before highlighting the requested one, so only one
        /// tab is highlighted at a time.
        /// </summary>
        private void UpdateImage(int index)
        {
            try
            {
                for (int i = 0; i <= maxindex; i++)
                {
                    SelectWidth[i] = defwidth;
                    SelectColor[i] = defcolor;
                }
                SelectWidth[index] = selwidth;
                SelectColor[index] = selcolor;
                ExplainImage = explain[index];
                imageindex = index;
                RaisePropertyChanged(() => SelectWidth);
                RaisePropertyChanged(() => SelectColor);
                // Example: for index 3 the file name is the image prefix plus "3" plus ".png",
                // combined with IMG_PASS_EXIST.
                string ImagePath = Path.Combine(IMG_PASS_EXIST, image + Convert.ToString(index) + png);
                ImageStream_ = new MemoryStream(ArchiverUtility.DecompressZipToByte(ImagePath, ARCHIVE_PASSWORD));
                Image = BitmapFrame.Create(ImageStream_);
            }
            catch (Exception)
            {
                // Any failure leaves an empty BitmapImage; the tab, caption and index changes made
                // before the failure are kept.
                BitmapImage defaultimage = new BitmapImage();
                Image = defaultimage;
            }
        }

        /// <summary>
        /// Does nothing unless the update-tool file exists and DataCollectSet is true.
        /// </summary>
        private async Task SetDataCollectAgreeInfo()
        {
            if (File.Exists(UtilityResources.GetUpdateToolFilePath()) == false)
            {
                return;
            }

            if(DataCollectSet == false) //if setting is not change, then DataCollectAgree is not rewrite
            {
                return;
            }

            CommandExecConnect cmdConnect = new CommandExecConnect();
            // CmdType and CmdStep are static on CommandExecBase, so they have to be set before the
            // command call that reads them.
            CommandExecBase.CmdType = (int)ZalroRo.Common.Command.Const.ConstCmdInfo.ApiType.set_collect_agree_info;
            CommandExecBase.CmdStep = (int)ZalroRo.Common.Command.Const.ConstCmdInfo.CmdStep.step1;

            // artery data transmission agreement information project file data write.
            await cmdConnect.SetDataCollectAgreeInfoCmdProc(DataCollectCheck);
        }
    }  
}
