/*
 * Backs the chart window for dropped log files through two static singletons: instance_ receives
 * the dropped file, and drawinstance_ becomes the data context of the chart window that is opened.
 * CheckInputFile checks a drop, and csvparser turns the file into posdata rows. If parsing
 * succeeds, OpenChartWindow copies the connection and rows into the draw instance, initializes it
 * and raises OpenObdeLorChartWindowRequest with it. AddVisibility drives the width value, so the
 * draw instance gets an AddWidth of 400 while a new instance starts at 0.
 */
using System.Linq;
using System.Windows;
using System;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ZalroRo.SystemCommon;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// ObdeLorChart用のViewModelです。
    /// </summary>
    public class ObdeLorChartViewModel : ViewModelBase
    {
        /// <summary>ファイル読込用のインスタンスです。</summary> 
        private static ObdeLorChartViewModel instance_;

        /// <summary>
        /// Instance handed to the chart window; created by CreateDrawInstance and cleared only by
        /// DestroyDrawInstance.
        /// </summary>
        private static ObdeLorChartViewModel drawinstance_;

        /// <summary>
        /// Compared case-sensitively by csvparser, so a file ending in .LOG is rejected.
        /// </summary>
        private const string EXTENTION_LOG = ".log";

        public static ObdeLorChartViewModel Instance
        {
            get {return instance_; }
        }

        public static ObdeLorChartViewModel DrawInstance
        {
            get {return drawinstance_; }
        }

        public bool AddVisibility 
        {
            get { return AddVisibility_; }
            set
            {
                AddVisibility_ = value;
                // The width is written through its backing field, so only the AddVisibility change
                // is raised here: false gives "0" and true gives "400".
                if (value == false)
                {
                    AddWidth_ = "0";
                }
                else
                {
                    AddWidth_ = "400";
                }
                RaisePropertyChanged(() => AddVisibility);
            }
        }
        private bool AddVisibility_ = false;

        // width
        public string AddWidth
        {
            get { return AddWidth_; }
            set
            {
                AddWidth_ = value;
                RaisePropertyChanged(() => AddWidth);
            }
        }

        private string AddWidth_ = "0";

        /// <summary> EATチャート関連の画面を作成することを通知するリクエストを保持します。</summary>
        private InteractionRequest<OpenNewWindowNotification> openObdeLorChartWindowRequest_;

        #region 公開メソッド

        /// <summary>
        /// ViewModelのインスタンスを作成ます。
        /// </summary>
        /// <param name="existsInstance">既にインスタンスが存在していた場合true</param>
        /// <returns>作成したインスタンス</returns>
        public static ObdeLorChartViewModel CreateInstance(out  bool existsInstance,bool flag =false)
        {
            existsInstance = false;

            // Returns the existing instance when there is one and reports that through
            // existsInstance, so callers share a single file-receiving view model.
            if( null == instance_)
            {
                instance_ = new ObdeLorChartViewModel();
            }
            else
            {
                existsInstance = true;
            }

            return instance_;
        }

        public static void DestroyInstance()
        {
            // The field is cleared in OnUninitialize, which sets instance_ back to null so the
            // next CreateInstance builds a new one.
            ObdeLorChartViewModel instance = instance_;

            if (instance != null)
            {
                instance.OnUninitialize(null);
            }
        }

        public static ObdeLorChartViewModel CreateDrawInstance(out bool existsInstance, bool flag = false)
        {
            existsInstance = false;

            if (null == drawinstance_)
            {
                drawinstance_ = new ObdeLorChartViewModel();
            }
            else
            {
                existsInstance = true;
            }

            return drawinstance_;
        }

        public static void DestroyDrawInstance()
        {
            // Unlike DestroyInstance, this clears the field directly without calling
            // OnUninitialize.
            if (drawinstance_ != null)
            {
                drawinstance_ = null;
            }
        }

        public void CloseWindow()
        {
            // The static instance is released before the view closes, so a later CreateInstance
            // builds a new view model.
            DestroyInstance();

            CloseView(false);

        }
        #endregion 公開メソッド
        #region 固有の処理

        /// <summary>
        /// 固有の終了処理です。
        /// <see cref="ViewModelBase.ViewModelBase">
        /// 派生クラスでオーバーライドして固有の終了処理内容を記述します。
        /// このメソッド内で静的変数を未初期化状態にします。(instance_ = null)
        ///
        /// </see>
        /// </summary>
        /// <param name="parameter">未使用</param>
        protected override void OnUninitialize(object parameter)
        {
            instance_ = null;
        }

        #endregion 固有の処理
        #region ViewModelBaseの仮想メソッドの上書き
        //--------------------------------------------------------------
        // ViewModelBaseの仮想メソッドの上書き

        /// <summary>
        /// ViewModelBaseの仮想メソッドCheckInputFile()を上書きします。
        /// 複数ファイルが指定された場合は無効とします。
        /// </summary>
        /// <param name="dropFiles">ドロップされたファイルパス配列</param>
        /// <returns>チェック結果　有効ならばtrue、無効ならばfalse</returns>
        public override bool CheckInputFile(string[] dropFiles)
        {
            // A null array is rejected, and more than one file shows a warning and is rejected; an
            // empty or single-file array passes.
            if (dropFiles == null)
            {
                return false;
            }

            if (dropFiles.Length > 1)
            {
                ShowMessage(LanguageXmlSettings.getTranslatedValue(
                                  "_@_commonMultiFilesSelectingErrorMessage"),
                              VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK,
                              MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ドロップされたログファイルを読み込み、チャート画面を開きます。
        /// </summary>
        /// <param name="file">ログファイル名</param>
        protected override void OnDropFile(string file)
        {
            // The parser returns null for a wrong extension, any read or parse error, or a file
            // with no valid rows, and all of these show the same open-file error.
            PosDataList_ = csvparser(file);

            if (null == PosDataList_)
            {
                ShowMessage(LanguageXmlSettings.getTranslatedValue(
                                "_@_commonOpenFileError"), VPH_COMMON_DIALOGTITLE
                            , MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OpenChartWindow();
        }

        #endregion ViewModelBaseの仮想メソッドの上書き

        #region openObdeLorChartWindowRequest_
        /// <summary>
        /// EATチャート画面を作成するリクエスト用のプロパティを取得します。
        /// </summary>
        public IInteractionRequest OpenObdeLorChartWindowRequest
        {
            get
            {
                if (openObdeLorChartWindowRequest_ == null)
                {
                    openObdeLorChartWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }

                return openObdeLorChartWindowRequest_;
            }
        }

        #endregion openObdeLorChartWindowRequest_
        #region チャート画面操作

        /// <summary>
        /// チャート画面を開く処理を開始します
        /// </summary>
        private void OpenChartWindow()
        {
            bool bExist = false;
            // Reuses the draw instance if one already exists, so a second drop overwrites its
            // connection and rows.
            ObdeLorChartViewModel drawinstance = ObdeLorChartViewModel.CreateDrawInstance(out bExist);

            drawinstance.Connection = Connection;
            // Setting this to true also sets the draw instance's AddWidth to 400.
            drawinstance.AddVisibility = true;
            drawinstance.PosDataList = PosDataList;

            try
            {
                // If initialization throws a ZalroRoException, the error is shown and no window is
                // requested.
                drawinstance.Initialize(null);
               
            }
            catch (ZalroRoException e)
            {
                ShowErrorMessage(e.MessageKey, e.MessageArgs);
                return;
            }
            var notification = new OpenNewWindowNotification();
            notification.DataContext = drawinstance;
            // The field is set only by the OpenObdeLorChartWindowRequest getter; if the view has
            // never read that property, this throws NullReferenceException.
            openObdeLorChartWindowRequest_.Raise(notification);
        }

        #endregion チャート画面操作
        #region psoメソッド
        /// <summary>
        /// One parsed log row; the properties follow the file's column order, with columns 2 to 5
        /// kept as raw strings and columns 6 and 7 parsed as doubles.
        /// </summary>
        public class posdata // EATの情報保持
        {
            public int No { get; set; }
            public int atlv { get; set; }
            public string time { get; set; }
            public string chat { get; set; }
            public string ptrq { get; set; }
            public string ntrq { get; set; }
            public double Sint { get; set;}
            public double Pgin { get; set; }
        }

        private List<posdata> csvparser(string path)
        {
            if (System.IO.Path.GetExtension(path) != EXTENTION_LOG)
            {
                return null;
            }
            try
            {
                List<posdata> records = new List<posdata>();
                using (StreamReader sr = new StreamReader(path))
                {
                    // The first line is read and discarded as a header; an empty file leaves the
                    // list empty, so null is returned.
                    string line = sr.ReadLine();
                    while (!sr.EndOfStream)
                    {
                        string[] buf = sr.ReadLine().Split(',');
                        // Only lines with exactly nine comma-separated fields are kept, and the
                        // ninth field is not stored; for example 1,2,t,a,b,c,1.5,2.25,x gives No
                        // 1, atlv 2, Sint 1.5 and Pgin 2.25.
                        if (buf.Count() == 9)
                        {
                            posdata pos = new posdata();
                            // A non-numeric No or atlv throws, and the catch below turns that into
                            // a null result for the whole file.
                            pos.No = int.Parse(buf[0]);
                            pos.atlv = int.Parse(buf[1]);
                            pos.time = buf[2];
                            pos.chat = buf[3];
                            pos.ptrq = buf[4];
                            pos.ntrq = buf[5];
                            // Parsed with the invariant culture, so a period is the decimal
                            // separator on every machine.
                            pos.Sint = double.Parse(buf[6], System.Globalization.CultureInfo.InvariantCulture);
                            pos.Pgin = double.Parse(buf[7], System.Globalization.CultureInfo.InvariantCulture);
                            records.Add(pos);
                        }
                    }
                    if (0 == records.Count)
                    {
                        return null;
                    }
                    return records;
                }
            }
            catch
            {   return null; }
        }

        public List<posdata> PosDataList
        {
           
            get { return PosDataList_; }
            set { PosDataList_ = value;}
        }
        /// <summary>
        /// Starts as an empty list and is replaced by every parse, so it is null after a failed
        /// drop.
        /// </summary>
        private List<posdata> PosDataList_ = new List<posdata>();
        #endregion psoメソッド
    }
}
