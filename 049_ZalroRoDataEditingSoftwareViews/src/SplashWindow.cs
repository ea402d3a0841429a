using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.SwitchLanguage;
using ZalroRo.DataEditingSoftware.Views.SelectDevice;
using ZalroRo.DataEditingSoftware.ViewModels.SelectDevice;
using System.Windows.Threading;
using ZalroRo.Common.Utility;
using ZalroRo.Service.Status;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// XAML に対応するクラス定義
    /// </summary>
    public partial class SplashWindow : ZalroRo.Application.Windows.WindowBase
    {
        /// <summary>
        /// スタートアップタイム管理用タイマ
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        
        /// <summary>
        /// グローバル変数を格納する辞書
        /// </summary>
        private GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// バージョン情報用テキスト
        /// </summary>
        private readonly string VERSION_INFO = LanguageXmlSettings.getValue("version");


        #region コンストラクタ&デストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SplashWindow()
        {
            InitializeComponent();

            softwereNameTextBlock.Text = SoftwareName;
            Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            versionInfomationTextBlock.Text = string.Format(VERSION_INFO, ver.Major, ver.Minor, ver.Build);

            // A DispatcherTimer raises Tick on the UI thread, so the handler may create and show
            // windows directly. The handler stops the timer first, so the 3-second switch happens
            // only once.
            this.dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            this.dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            this.dispatcherTimer.Start();

            MotionCalculation.DebugRun();
        }

        #endregion

        #region 仮想関数・抽象関数の定義

        /// <summary>
        /// WindowBase クラスが Data プロパティとして保持する新しいオブジェクトを作成する
        /// </summary>
        protected override DataSet CreateDataSetInstance()
        {
            return new SplashWindowDataSet();
        }

        /// <summary>
        /// WindowBase の Data プロパティが内包するコレクションを初期化する
        /// </summary>
        /// <param name="data">画面のコレクションデータを保持するオブジェクト</param>
        /// <remarks>
        /// data に対して初期値を設定したい場合は、
        /// このメソッドをオーバーライドして、data.～Initialize(…) を呼び出してください。
        /// </remarks>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>
        /// データが変更された時に呼び出される
        /// </summary>
        /// <param name="data">画面のコレクションデータを保持するオブジェクト</param>
        /// <param name="chgVar">変更された変数</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// コントロールの値が変更された時に呼び出される
        /// </summary>
        /// <param name="data">画面のコレクションデータを保持するオブジェクト</param>
        /// <param name="chgCtrl">値が変更されたコントロール</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// 拡張文字列ファイルのキーを取得する
        /// </summary>
        /// <returns>拡張文字列ファイルのキー</returns>
        protected override string getExtWindowKey()

        {
            return "extCharForSplash";
        }

        /// <summary>
        /// ウィンドウ表示用リソースのパスを取得する
        /// </summary>
        /// <returns>ウィンドウ表示用リソースのパス</returns>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                // This is a relative URI, so it is resolved against the application's base
                // location, not against this source file.
                return new Uri("./Visibilities/SplashWindowVisibility.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// 本ウィンドウが有効とする機能を取得する
        /// </summary>
        /// <returns>本ウィンドウが有効とする機能</returns>
        protected override ResourceUtility.Function getFunction()
        {
            // モータとアクチュエータに対応させて変更
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUIファイルタイプを取得する
        /// </summary>
        /// <returns>GUIファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// DATファイルタイプを取得する
        /// </summary>
        /// <returns>DATファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }
        /// <summary>
        /// VISファイルタイプを取得する
        /// </summary>
        /// <returns>VISファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // This is the only file type here that is not NONE.
            return ResourceUtility.FileType.VIS_Splash;
        }
        /// <summary>
        /// STDファイルタイプを取得する
        /// </summary>
        /// <returns>STDファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// ロード部時に呼び出される事象を処理する
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // タイマを停止
            this.dispatcherTimer.Stop();

            // スプラッシュウィンドウを終了して、次画面へ
            ImportModes? mode = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;

            // 機器共通部へ遷移
            var switchLangVm = new SwitchLanguageViewModel();
            // The language view model is initialized before it is handed to the selection view
            // model.
            switchLangVm.Initialize(null);
            // mode is null when the global key is unset or holds something other than ImportModes.
            // Both comparisons are then false and both import flags stay false. ModelImport
            // (/MODEL_IMPORT) sets both flags, while Import (/IMPORT) sets only RestartImport.
            var vm = new SelectDeviceMotorViewModel()
            { IsModelDataImportMode = mode == ImportModes.ModelImport, RestartImport = mode == ImportModes.ModelImport || mode == ImportModes.Import, SwitchLangVm = switchLangVm };
            var screen = new SelectDeviceMotorWindow() { DataContext = vm };
            
            try
            {
                 // Show runs inside a try whose catch is empty. If Show throws, the exception is
                 // swallowed, this window still closes below, and no selection screen is shown.
                 screen.Show();
            }
            // 誤ってスプラッシュウィンドウを2つ起動してしまう場合があるのでその対策
            catch { }

            // The selection window is shown before the splash closes, so the application always
            // has a window open during the switch.
            this.Close();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        #endregion

    }
}
