/*
 * Shows a splash screen with the software name, the entry assembly's version and a release-date
 * resource, then hands over to the main toolbar window. The constructor fills the text blocks and
 * starts a three-second timer; its single tick builds the toolbar window, its model instance and
 * view model, makes it the application's main window, shows it and closes the splash. The
 * base-class hooks only return this window's fixed resource keys and file types, and its data-set
 * hooks do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Application.Windows.View;
using System.Windows.Threading;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : WindowBase
    {
        /// <summary>
        /// Created and started in the constructor; it is stopped in its own first tick, so the
        /// switch to the toolbar happens once.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        private GlobalVariableSet global = GlobalVariableSet.Instance;

        // version info            
        private readonly string VERSION_INFO = LanguageXmlSettings.getValue("version");

        public SplashWindow()
        {
            // 初期化
            InitializeComponent();

            // ソフト名
            softwareNameTextBlock.Text = SoftwareName;

            // バージョン番号
            System.Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

            versionInfomationTextBlock.Text = String.Format(VERSION_INFO, ver.Major, ver.Minor, ver.Build);

            dataInfomationTextBlock.Text = Properties.Resources.ReleaseDate;

            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            // Three seconds is the time the splash stays up before the tick handler replaces it.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();

        }

        /// <summary>
        /// データセットを新規作成する
        /// </summary>
        /// <returns>設定すべきデータセット．＜br＞数値型は既定値０が設定される</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // The splash holds no editable values, so it uses its own data-set type, and
            // InitializeDataSet, OnDataChanged and OnControlChanged stay empty.
            return new SplashWindowDataSet();
        }

        // @Override
        /// <summary>
        /// データセットを初期化する
        /// </summary>
        /// <param name="data">データセット</param>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>
        /// コントロール（プログラム変更済み）の更新時の処理を実装する
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgVar">変更のあった変数</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// コントロール（ユーザー変更済み）の更新時の処理を実装する
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgCtrl">変更のあったコントロール</param>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
        {

        }

        // @Override
        /// <summary>
        /// 拡張コントロールの設定を記述したファイルを取得する
        /// </summary>
        /// <returns>ウィンドウに応じた拡張ウィンドウの設定キー</returns>
        protected override string getExtWindowKey()
        {
            // The key for this window's extended-control settings.
            return "extCharForSplash";
        }

        /// <summary>
        /// コントロール表示制御用のパス
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            // Relative path, resolved against the application's base location, of the XML that
            // controls which controls are visible.
            get { return new Uri("./Visibilities/SplashWindowVisibility.xml", UriKind.Relative); }
        }

        // @Override
        /// <summary>
        /// 言語設定ファイルからのウインドウ内の値設定のパスを取得する
        /// </summary>
        protected Uri LanguageFile
        {
            get
            {
                return new Uri(ResourceUtility.LANGUAGE_FILE, UriKind.Relative);
            }
        }

        // @Override
        /// <summary>
        /// ウインドウ名を取得する
        /// </summary>
        /// <returns>ウインドウ名</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        // @Override
        /// <summary>
        /// GUIファイルタイプを取得する。
        /// </summary>
        /// <returns>GUIファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.Unknown;
        }

        // @Override
        /// <summary>
        /// DATファイルタイプを取得する。
        /// </summary>
        /// <returns>DATファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// Visibilityファイルタイプを取得する。
        /// </summary>
        /// <returns>Visibilityファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Visibility is the only file type this window names; GUI, DAT and STD return Unknown.
            return ResourceUtility.FileType.VIS_Splash;
        }

        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping before anything else keeps a second tick from creating a second toolbar
            // window while this one is still being built.
            dispatcherTimer.Stop();

            var window = new MainToolBarWindow();
            // The model instance is created before the view model, which is built on the next
            // line.
            MainToolBarModel.CreateInstance();
            window.DataContext = new ViewModel.MainToolBarViewModel();

            // メインカレントを設定
            System.Windows.Application.Current.MainWindow = window;
            // If Show throws, the exception is discarded and the splash still closes on the
            // following line.
            try
            {
                window.Show();
            }
            catch
            {
            };
            // The toolbar window is already shown and set as MainWindow when the splash closes.
            this.Close();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
    }
}
