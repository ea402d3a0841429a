/*
 * Turns a list of string arrays into Paradiffdata rows exposed through
 * ParadiffListViewDataContext, and keeps one shared instance in a static field. CreateInstance
 * builds that instance only when none exists. A later call returns the existing instance with its
 * old rows and reports this through existsInstance. CloseWindow clears the static field before
 * closing the view, so the next CreateInstance starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;

using ZalroRo.DataEditingSoftware.ViewModels;    //ViewModelBase用

using ZalroRo.Application.Windows;
using ZalroRo.Application.Data;

namespace ZalroRo.DataEditingSoftware.Views
{
    public class ObdeLorParaDiffViewModel : ViewModelBase
    {
        /// <summary>
        /// ObdeLorParaDiffViewModelクラスのインスタンス
        /// </summary>
        private static ObdeLorParaDiffViewModel instance_;

        /// <summary>
        /// ObdeLorParaDiffViewModelクラスのインスタンスを取得します。
        /// </summary>
        public static ObdeLorParaDiffViewModel Instance { get { return instance_; } }

        #region パラメータ差分一覧関連
        /// <summary>
        /// パラメータ差分の一覧
        /// </summary>
        private ObservableCollection<Paradiffdata> ParaDiffListViewDatas = new ObservableCollection<Paradiffdata>();

        /// <summary>
        /// パラメータ差分一覧の情報を保存しています。
        /// </summary>
        private ObservableCollection<Paradiffdata> ParadiffListViewDataContext_;

        /// <summary>
        /// パラメータ差分一覧にバインドされるコレクション
        /// </summary>
        public ObservableCollection<Paradiffdata> ParadiffListViewDataContext
        {
            get { return this.ParadiffListViewDataContext_; }
            set
            {
                this.ParadiffListViewDataContext_ = value;
                this.RaisePropertyChanged(() => this.ParadiffListViewDataContext);
            }
        }
        #endregion パラメータ差分一覧関連

        public ObdeLorParaDiffViewModel(List<string[]> diffdata)
        {
            this.CreateParaDiffListViewDatas(diffdata);
        }

        public static ObdeLorParaDiffViewModel CreateInstance(List<string[]> diffdata, out Boolean existsInstance, Boolean flag = false)
        {
            // When an instance already exists, existsInstance is true and diffdata is not applied
            // to it.
            existsInstance = instance_ != null;

            // インスタンスが空の場合は、新規に作成します。
            if (!existsInstance)
            {
                instance_ = new ObdeLorParaDiffViewModel(diffdata);
            }

            return instance_;
        }

        /// <summary>
        /// パラメータ差分一覧をTabListViewDataContextにセットを行います。
        /// </summary>
        public void CreateParaDiffListViewDatas(List<string[]> diffdata)
        {
            // クリア処理を行います。
            ParaDiffListViewDatas.Clear();
 
           // ParaDiffListViewDatasに差分情報をセットするループ
            for (int i = 0; i < diffdata.Count; ++i)
            {
                // Each array is read by position 0 to 4 and needs at least five entries; extra
                // entries are ignored. A shorter array throws IndexOutOfRangeException midway,
                // after earlier rows were already added.
                Paradiffdata item = new Paradiffdata()
                {
                    PNo = diffdata[i][0],
                    Pname = diffdata[i][1],
                    RomData = diffdata[i][2],
                    RamData = diffdata[i][3],
                    ParaUnit = diffdata[i][4]
                };

                // リストに追加します。
                ParaDiffListViewDatas.Add(item);
            }
            // The same collection object is assigned each time, and the setter raises
            // PropertyChanged on every rebuild.
            ParadiffListViewDataContext = ParaDiffListViewDatas;
        }

        public static void DestroyInstance()
        {
            // 空じゃない場合は、インスタンスを破棄する
            if (instance_ != null)
            {
                // After this, Instance returns null until CreateInstance is called again.
                instance_ = null;
            }
        }

        public void CloseWindow()
        {
            // Clearing the static field first means a later CreateInstance builds a new instance
            // from its own data.
            DestroyInstance();
            // ウィンドウを閉じます。
            CloseView(false);
        }

        /// <summary>
        /// One row of the list: five strings copied unchanged from one diff entry.
        /// </summary>
        public class Paradiffdata
        {
            public string PNo { get; set; }
            public string Pname { get; set; }
            public string RomData { get; set; }
            public string RamData { get; set; }
            public string ParaUnit { get; set; }
        }
    }
}
