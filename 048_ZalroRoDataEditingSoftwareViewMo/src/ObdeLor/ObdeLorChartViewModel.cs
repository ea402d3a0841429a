/*
 * Reads a comma-separated .log file dropped onto a chart view model and passes the parsed rows to
 * a second view model shown in a new chart window. Two static slots hold the instances: one
 * receives drops, and the other is created or reused by OpenChartWindow to draw the chart.
 * CheckInputFile rejects a null or multi-file drop. OnDropFile runs CsvParser and stores the rows
 * in PosDataList. If rows were read, it copies the connection and the list into the draw instance,
 * initializes it and raises the interaction request that opens the window.
 */
namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using ZalroRo;
    using ZalroRo.Application.Windows;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
    using ZalroRo.DataEditingSoftware.WindowSettings;
    using ZalroRo.DeviceValue;
    using ZalroRo.Resource;
    using ZalroRo.Service.IOData;
    using ZalroRo.Service.Status;
    using System;
    using System.Windows;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    /// <summary>
    /// NiEAT波形グラフビューモデルクラス
    /// </summary>
    public class ObdeLorChartViewModel : ViewModelBase
    {

        #region constants 

        /// <summary>ログファイル拡張子</summary>
        private const string EXTENTION_LOG = ".log";

        #endregion

        #region Constructors
        /// <summary>
        /// ObdeLorChartViewModelのコンストラクタ
        /// </summary>
        public ObdeLorChartViewModel()
        {

            // The title text is looked up once by its language key at construction. Each new
            // instance, whether drop or draw, gets the same title.
            ChartTitle = LanguageXmlSettings.getValue("WizardAdjustGraphTitle");
        }

        #endregion

        #region Destructors

        #endregion

        #region Variables

        /// <summary>
        /// These are separate slots, so the drop instance and the draw instance are never the same
        /// object unless code outside this class assigns them.
        /// </summary>
        private static ObdeLorChartViewModel instance_;
        private static ObdeLorChartViewModel drawinstance_;
        private string ChartTitle_;
        private bool AddVisibility_;
        private string AddWidth_ = "0";

        /// <summary>グラフ画面ピントップ</summary>
        private InteractionRequest<OpenNewWindowNotification> openObdeLorChartWindowRequest_;

        #endregion

        #region Properties
        public static ObdeLorChartViewModel Instance
        {
            get { return instance_; }
        }
        
        public static ObdeLorChartViewModel DrawInstance
        {
            get { return drawinstance_; }
        }

        public string ChartTitle
        {
            get
            {
                return this.ChartTitle_;
            }
            set
            {
                this.ChartTitle_ = value;
                this.RaisePropertyChanged(() => ChartTitle);
            }
        }
        /// <summary>
        /// Setting true sets the width to "400", and false sets it to "0". The width goes through
        /// the backing field, so only AddVisibility raises a change notice here.
        /// </summary>
        public bool AddVisibility
        {
            get
            {
                return this.AddVisibility_;
            }
            set
            {
                this.AddVisibility_ = value;
                if (!value)
                {
                    AddWidth_ = "0";
                }
                else
                {
                    AddWidth_ = "400";
                }
                this.RaisePropertyChanged(() => AddVisibility);
            }
        }
        public string AddWidth
        {
            get
            {
                return this.AddWidth_;
            }
            set
            {
                this.AddWidth_ = value;
                this.RaisePropertyChanged(() => AddWidth);
            }
        }

        #endregion

        #region InteractionRequests

        #endregion

        #region Commands

        #endregion

        #region Public Methods


        /// <summary>
        /// ビューモデルインスタンスを生成する。
        /// </summary>
        /// <param name="existsInstance">ビューモデルが既に存在したかどうか</param>
        /// <param name="flag">初期化を行うかどうか</param>
        /// <returns></returns>
        public static ObdeLorChartViewModel CreateInstance(out bool existsInstance, bool flag = false)
        {
            // The out value reports whether the slot was already filled before the call. On that
            // path the existing object is returned as it is, with no reset of its list or flags.
            existsInstance = instance_ != null;
            if (!existsInstance)
            {
                instance_ = new ObdeLorChartViewModel();
            }

            return instance_;
        }

        /// <summary>
        /// ビューモデルのインスタンスを削除する
        /// </summary>
        public static void DestroyInstance()
        {
            // ビューモデルをunloadする
            ObdeLorChartViewModel vm = ObdeLorChartViewModel.instance_;
            if (vm != null)
            {
                // OnUninitialize nulls instance_, so the next CreateInstance builds a fresh
                // object.
                vm.OnUninitialize(null);
            }
        }


        /// <summary>
        /// ビューモデルインスタンスを生成する。
        /// </summary>
        /// <param name="existsInstance">ビューモデルが既に存在したかどうか</param>
        /// <param name="flag">初期化を行うかどうか</param>
        /// <returns></returns>
        public static ObdeLorChartViewModel CreateDrawInstance(out bool existsInstance, bool flag = false)
        {
            existsInstance = drawinstance_ != null;
            if (!existsInstance)
            {
                drawinstance_ = new ObdeLorChartViewModel();
            }

            return drawinstance_;
        }

        /// <summary>
        /// ビューモデルのインスタンスを削除する
        /// </summary>
        public static void DestroyDrawInstance()
        {
            // This only empties the slot. Unlike DestroyInstance, it does not call OnUninitialize
            // on the draw instance.
            if (drawinstance_ != null)
            {
                drawinstance_ = null;
            }
        }

        /// <summary>
        /// このビューを閉じます。
        /// </summary>
        public void CloseWindow()
        {
            // インスタンス初期化
            ObdeLorChartViewModel.DestroyInstance();
            // The drop slot is cleared before the view closes, so a later CreateInstance never
            // gets back this closing object.
            base.CloseView(false);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// This clears the static instance_ slot whichever object it runs on, including a draw
        /// instance.
        /// </summary>
        protected override void OnUninitialize(object parameter)
        {
            instance_ = null;
        }

        /// <summary>
        /// [ファイルドロップ]チェック処理
        /// </summary>
        /// <param name="dropFiles">ドロップファイル</param>
        /// <returns>処理結果(true：成功　false：失敗)</returns>
        public override bool CheckInputFile(string[] dropFiles)
        {
            // Only a null array fails here. An empty array has Length 0 and passes, as does a
            // single file.
            if (dropFiles == null)
            {
                return false;
            }

            // 複数ファイルがドロップされた場合はNG
            if (dropFiles.Length > 1)
            {
                // 複数ファイル選択エラー
                ShowMessage(LanguageXmlSettings.getTranslatedValue("_@_commonMultiFilesSelectingErrorMessage"), SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Warning);

                return false;
            }

            return true;
        }
        /// <summary>
        /// [ファイルドロップ]により、ファイルをドロップを受けた際の処理。
        /// 拡張子がNiEATログファイルの時はNiEATグラフ画面表示。
        /// </summary>
        /// <param name="file">ファイル名</param>
        protected override void OnDropFile(string file)
        {
            // The result is stored before the check. After a failed drop, PosDataList on this
            // instance is null rather than its previous list.
            PosDataList = CsvParser(file);

            // A null result covers every parser failure: wrong extension, unreadable file, a bad
            // number, or no nine-cell rows.
            if (PosDataList == null)
            {
                // ファイルオープンエラー
                ShowMessage(
LanguageXmlSettings.getTranslatedValue("_@_commonOpenFileError"),
                SOFTWARE_NAME,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
                
                return;
            }

            // グラフ画面表示
            OpenChartWindow();
        }
        #endregion

        #region Private Methods
        /// <summary>グラフ画面ピントップのリクエスト取得処理</summary>
        public IInteractionRequest OpenObdeLorChartWindowRequest
        {
            get
            {
                // The request is created lazily on first read and then reused for every later
                // window.
                if (this.openObdeLorChartWindowRequest_ == null)
                {
                    this.openObdeLorChartWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }

                return this.openObdeLorChartWindowRequest_;
            }
        }

        /// <summary>
        /// グラフ画面ピントップを開きます。
        /// </summary>
        private void OpenChartWindow()
        {
            bool existsInstance = false;
            // ビューモデルインスタンス作成
            var viewModel = CreateDrawInstance(out existsInstance);
            // The connection is handed over before Initialize, so the draw instance can use it
            // during initialization. AddVisibility true sets that instance's width to "400".
            viewModel.Connection = this.Connection;
            viewModel.AddVisibility = true;
            // The list is assigned by reference, so both view models share one List object.
            viewModel.PosDataList = this.PosDataList;

            try
            {
                // If Initialize throws a ZalroRoException, the window is not raised. The draw
                // instance still stays in its slot with the new data, and the next drop reuses it.
                viewModel.Initialize(null);
            }
            catch (ZalroRo.SystemCommon.ZalroRoException se)
            {
                this.ShowErrorMessage(se.MessageKey, se.MessageArgs);
                return;
            }

            // グラフ画面ピントップをオープンする
            OpenNewWindowNotification notification = new OpenNewWindowNotification();
            // The window's view binds to the draw instance, not to this one.
            notification.DataContext = viewModel;
            // The backing field is used directly, so OpenObdeLorChartWindowRequest must have been
            // read (normally by the view binding) before a drop, or this throws
            // NullReferenceException.
            this.openObdeLorChartWindowRequest_.Raise(notification);

        }

        /// <summary>
        /// The extension test is an exact, case-sensitive string compare. "run.log" passes, but
        /// "run.LOG" and "run.csv" return null without opening the file.
        /// </summary>
        private List<Posdata> CsvParser(string path)
        {
            //拡張子を調べて差異ればnullで返す
            if (Path.GetExtension(path) != EXTENTION_LOG)
            {
                return null;
            }

            try
            {
                List<Posdata> PosdataList = new List<Posdata>();


                //CSVファイル読み込み
                using (StreamReader sr = new StreamReader(path))
                {
                    //ヘッダー弾く
                    sr.ReadLine();

                    //EndOfStreamはファイル終端を検出。最後まで検出まで続く
                    while (!sr.EndOfStream)
                    {
                        //CSVファイルを「，」で分けて配列に格納
                        string[] cells = sr.ReadLine().Split(',');

                        //要素数が9つではない場合はcontinue
                        if (cells.Count() != 9)
                        {
                            // Rows with any other cell count are skipped silently. A blank line
                            // splits into one cell and is skipped. Only cells 0 to 7 are read, and
                            // cell 8 is ignored. For example, "3,1,12:00:01,a,b,c,1.5,2.0,x" gives
                            // No=3, Atlv=1, Time="12:00:01", Sint=1.5 and Pgin=2.0.
                            continue;
                        }

                        Posdata posdata = new Posdata();

                        // int.Parse and double.Parse throw on bad text, and the catch below then
                        // drops the whole file rather than skipping this row. Decimals are parsed
                        // with the invariant culture, so a period is the separator on every machine.
                        posdata.No = int.Parse(cells[0]);

                        posdata.Atlv = int.Parse(cells[1]);

                        posdata.Time = cells[2];

                        posdata.Chat = cells[3];

                        posdata.Ptrq = cells[4];

                        posdata.Ntrq = cells[5];

                        posdata.Sint = double.Parse(cells[6], System.Globalization.CultureInfo.InvariantCulture);

                        posdata.Pgin = double.Parse(cells[7], System.Globalization.CultureInfo.InvariantCulture);

                        PosdataList.Add(posdata);
                    }

                    // A file with only a header, an empty file, or a file whose rows all failed
                    // the cell count gives null. So a successful result always holds at least one
                    // row.
                    if (PosdataList.Count == 0)
                    {
                        return null;
                    }

                    return PosdataList;
                }
            }
            catch
            {
                // Every exception is caught here, including a missing file, denied access and
                // parse errors. The caller sees only null, not the cause.
                return null;
            }
        }

        #endregion

        #region 
        /// <summary>
        /// One parsed log row. No, Atlv, Sint and Pgin are converted to numbers. Time, Chat, Ptrq
        /// and Ntrq keep the cell text exactly as read, without trimming.
        /// </summary>
        public class Posdata
        {
            public int No { get; set; }
            public int Atlv { get; set; }
            public string Time { get; set; }
            public string Chat { get; set; }
            public string Ptrq { get; set; }
            public string Ntrq { get; set; }
            public double Sint { get; set; }
            public double Pgin { get; set; }
        }


        /// <summary>
        /// The setter raises no change notice, so a view bound to this list is not told when it is
        /// replaced.
        /// </summary>
        public List<Posdata> PosDataList
        {
            get { return PosDataList_; }
            set
            {
                PosDataList_ = value;
            }
        }

        /// <summary>
        /// This starts as an empty list, not null, until a drop assigns the parser result, which
        /// may be null.
        /// </summary>
        private List<Posdata> PosDataList_ = new List<Posdata>();

        #endregion
    }
}
