/*
 * Gives every application window a common lifecycle on top of the WPF Window. The constructor
 * passes the subclass's function and file-type choices to cm and turns on file drops.
 * OnInitialized then creates the window's own DataSet, lets the subclass fill its controls,
 * subscribes to data changes and applies the visibility XML. Data changes and control changes
 * reach the subclass hooks OnDataChanged and OnControlChanged, and the shared editMode flag stops
 * either one from re-entering the other. The rest of the class provides message boxes with one
 * common title, USB and function-restriction checks, conflict messages between open windows, and a
 * motor-info XML string built from GlobalVariableSet.
 */
namespace ZalroRo.Application.Windows {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;
    using System.Runtime.InteropServices;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Application.Windows.View;
    using ZalroRo.Application.Windows.ViewModel;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Config;
    using ZalroRo.Common.Data;
    using ZalroRo.Common.Xml;
    using ZalroRo.Service;

    /// <summary>
    /// ソフトで使う全ウィンドウの基底クラス
    /// </summary>
    public abstract class WindowBase : Window, IShowMessage {
        #region 定数
        /// <summary>MessageBoxW Const MB_OK.</summary>
        protected const uint MB_OK = 0x00000000;
        /// <summary>MessageBoxW Const MB_OKCANCEL.</summary>
        protected const uint MB_OKCANCEL = 0x00000001;
        /// <summary>MessageBoxW Const MB_YESNO.</summary>
        protected const uint MB_YESNO = 0x00000004;
        /// <summary>MessageBoxW Const MB_ICONERROR.</summary>
        protected const uint MB_ICONERROR = 0x00000010;
        /// <summary>MessageBoxW Const MB_ICONQUESTION.</summary>
        protected const uint MB_ICONQUESTION = 0x00000020;
        /// <summary>MessageBoxW Const MB_ICONWARNING.</summary>
        protected const uint MB_ICONWARNING = 0x00000030;
        /// <summary>MessageBoxW Const MB_ICONINFORMATION.</summary>
        protected const uint MB_ICONINFORMATION = 0x00000040;
        /// <summary>MessageBoxW Const MB_TASKMODAL.</summary>
        protected const uint MB_TASKMODAL = 0x00002000;

        /// <summary>MessageBoxW Const IDOK.</summary>
        protected const int IDOK = 1;
        /// <summary>MessageBoxW Const IDCANCEL.</summary>
        protected const int IDCANCEL = 2;
        /// <summary>MessageBoxW Const IDYES.</summary>
        protected const int IDYES = 6;
        /// <summary>MessageBoxW Const IDNO.</summary>
        protected const int IDNO = 7;
        /// <summary>MessageBoxW Const IDERROR.</summary>
        protected const int IDERROR = 0;

        /// <summary>MessageBoxW Const MB_DEFBUTTON1.</summary>
        protected const int MB_DEFBUTTON1 = 0;
        /// <summary>MessageBoxW Const MB_DEFBUTTON2.</summary>
        protected const int MB_DEFBUTTON2 = 0x00000100;
        /// <summary>MessageBoxW Const MB_DEFBUTTON3.</summary>
        protected const int MB_DEFBUTTON3 = 0x00000200;
        /// <summary>MessageBoxW Const MB_DEFBUTTON4.</summary>
        protected const int MB_DEFBUTTON4 = 0x00000300;

        /// <summary>MessageBoxW タスク別メッセージキー:相違デバイスエラー.</summary>
        protected const string MSG_KEY_DIFF_DEVICE = "commonDifferentSeriesError";
        /// <summary>MessageBoxW タスク別メッセージキー:USBエラー.</summary>
        protected const string MSG_KEY_USB_ERR = "commonUsbAccessError";
        /// <summary>システム共通のダイアログ表題.</summary>
        private static readonly string VPH_COMMON_DIALOGTITLE
                    = LanguageXmlSettings.getValue("softwereNameInfomation");
        #endregion

        #region メンバー変数
        /// <summary>アプリケーションで共通して扱われるデータ。</summary>
        private DataSet data_;

        /// <summary>UI、データの変更を編集モードに変更。</summary>
        private bool editMode;

        /// <summary>ウィンドウ共通処理</summary>
        private CommonMethods cm;

        /// <summary>接続中のデバイス</summary>
        protected ConnectingDevice connection_;

        #endregion

        #region メンバー変数-メソッド-インポート

        //// http://msdn.microsoft.com/ja-jp/library/aa350417.aspx
        /// <summary>
        /// MessageBoxW Win32API.
        /// </summary>
        /// <param name="hWnd">領域ハンドル.</param>
        /// <param name="lpText">メッセージ.</param>
        /// <param name="lpCaption">タイトル.</param>
        /// <param name="uType">MessageBox タイプ.</param>
        /// <returns>取得結果.</returns>
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(
            IntPtr hWnd,
            string lpText,
            string lpCaption,
            uint uType);
        #endregion

        #region 関数
        #region 抽象関数
        /// <summary>
        /// UI表示非表示設定ファイルの参照先
        /// </summary>
        protected abstract Uri CtrlVisibilityFile {
            get;
        }

        /// <summary>
        /// データセットのインスタンス作成をサブクラスが作成するための関数
        /// </summary>
        /// <returns>インスタンス化されたデータセット</returns>
        protected abstract DataSet CreateDataSetInstance();

        /// <summary>
        /// ウィンドウ表示初期化後に一度だけ呼ばれる。<see cref="Data"/>を、データの内容に対応する各UIに反映する。
        /// 操作手順書シートを参照
        /// </summary>
        /// <param name="data">データのインスタンス</param>
        protected abstract void InitializeDataSet(DataSet data);

        /// <summary>
        /// データに変更が生じたときに呼ばれる。操作手順書シートを参照
        /// </summary>
        /// <param name="data">変更が生じたデータのインスタンス。<see cref="Data"/>と同じインスタンス。</param>
        /// <param name="chgVar">変更が生じた変数。
        /// また、データが全体的に書き換わった場合は、nullとする。
        /// となるものが見つからなかった場合はnullを渡す。</param>
        protected abstract void OnDataChanged(DataSet data, object chgVar);

        /// <summary>
        /// UIでの設定が変更されたときに呼ばれる。操作手順書シートを参照
        /// </summary>
        /// <param name="data">変更が生じた<see cref="Data"/>と同じインスタンス。</param>
        /// <param name="chgCtrl">変更が生じたUIコントロール</param>
        protected abstract void OnControlChanged(DataSet data, Control chgCtrl);

        /// <summary>
        /// 拡張ウィンドウ情報用キー値の取得関数
        /// </summary>
        /// <returns>ウィンドウ情報を表すキー値</returns>
        protected abstract string getExtWindowKey();

        #endregion

        #region プロパティ

        /// <summary>
        /// アプリケーションで共通して扱われるデータプロパティです。
        /// </summary>
        public DataSet Data {
            get {
                return data_;
            }
        }
        /// <summary>
        /// ソフト名プロパティ
        /// </summary>
        public string SoftwareName { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// ウィンドウタイプ取得関数（サブクラス用）
        /// </summary>
        /// <returns>ウィンドウタイプ</returns>
        protected virtual WindowManager.Types WindowType() {
            // Windows that do not override this report None, and SetCommunicationToDevice passes
            // that value to the WindowManager lookup.
            return WindowManager.Types.None;
        }
        #endregion
        #endregion

        #region コンストラクタ

        /// <summary>
        ///  ウィンドウの基本クラスです。
        ///  ・リソース文字列の返還後の取得
        ///  ・共通処理
        /// </summary>
        public WindowBase() {
            // cm is created before the Set calls below and before OnInitialized, which reads it
            // for the visibility check, so it has to stay the first step of construction.
            this.cm = new CommonMethods();
            // 共通部分修正対応
            this.cm.SetFunction(this.getFunction());
            // These getters and the getFunction call above are virtual and run from the base
            // constructor. Subclass overrides therefore execute before the subclass constructor
            // body, so they see field initializers but not fields assigned in that body. Each
            // default returns Unknown.
            this.cm.SetFileTypeDAT(this.getFileTypeDAT());
            this.cm.SetFileTypeGUI(this.getFileTypeGUI());
            this.cm.SetFileTypeSTD(this.getFileTypeSTD());
            this.cm.SetFileTypeVIS(this.getFileTypeVIS());
            // The software name is read from the language settings once for each window instance.
            // The common dialog title is read from a different key.
            this.SoftwareName = LanguageXmlSettings.getValue("softwereName");
            // A file dropped on the window goes through WindowBase_Drop to the window's own
            // CheckInputFile and OnDropFile.
            this.AllowDrop = true;
            // WPF raises Drop for this window only when AllowDrop is true, so the two lines work
            // as a pair. The handler is attached once per instance.
            this.Drop += this.WindowBase_Drop;
        }
        #endregion
        #region イベント

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        /// <param name="e">アクティブイベントオブジェクト。</param>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        /// <param name="e">初期化イベントオブジェクト。</param>
        protected override void OnInitialized(EventArgs e) {
            // The base call raises the Initialized event before any of the window-specific setup
            // below.
            base.OnInitialized(e);

            // 使いまわしを防ぐため、ウィンドウごとにインスタンス化された物を作成
            this.data_ = CreateDataSetInstance();

            // 操作手順書シート「（２－１－１）共通部分-画面初期化」に即して実装
            // 上記Dataを、データの内容に対応する各UIに反映する。
            editMode = true;
            // editMode is true across both calls, so a control handler wired to
            // ControlChangedEventHandler ignores the changes the subclass makes while filling its
            // controls. Passing null to OnDataChanged means the whole DataSet is treated as
            // changed.
            InitializeDataSet(this.Data);
            OnDataChanged(Data, null);
            editMode = false;
            // The subscription is added only after the initial fill and after editMode is reset,
            // so DataChanged events raised during InitializeDataSet never reach
            // DataChangedEventHandler.
            data_.DataChanged += this.DataChangedEventHandler;

            //ウィンドウに対する表示非表示設定を取得し、表示の設定を行う
            if (!this.CheckVisibilityFileExistence()) {
                //エラー表示後、ウィンドウを終了する
                MessageBox.Show(this.cm.MESSAGE_VISIBILITY_SETTING_ERROR + "\r\n(" + this.getVisibilityFile()?.ToString() + ")");
                // When the check fails, the window shows the error with the file path and closes
                // itself before SetUIVisibility runs. A null Uri leaves an empty pair of
                // parentheses in the text. The DataSet and its DataChanged subscription are
                // already in place at this point.
                this.Close();
            }
            else {
                // Visibility is applied last, after the subclass has filled its controls, so
                // entries in the file override any Visibility set during InitializeDataSet.
                this.SetUIVisibility();
            }
        }

        #region ソース整理

        /// <summary>
        /// UI表示非表示設定ファイルよりコントロールを表示設定を行う
        /// </summary>
        private void SetUIVisibility() {
            // The Uri comes from cm. OnInitialized calls this method only after
            // CheckVisibilityFileExistence has returned true.
            string visibilityFile = this.getVisibilityFile().ToString();

            try {
                // Every Control element in the document is visited in document order. When two
                // entries name the same element, the later one wins because each entry sets
                // Visibility again.
                foreach (XmlNode node in XmlDocuments.GetXmlDocument(visibilityFile).GetElementsByTagName("Control")) {
                    // The name and visibility attributes both pass through getTranslatedValue
                    // before use. The lookup starts from this window, so names refer to elements
                    // inside it, and a name with no matching element is skipped.
                    FrameworkElement element = this.GetFwElementByName(this, LanguageXmlSettings.getTranslatedValue(node.Attributes["name"]));

                    if (element != null) {
                        // Only the exact strings Hidden, Visible and Collapsed change anything;
                        // any other value leaves the element as it was. For example,
                        // visibility="Collapsed" removes the element from layout, while Hidden
                        // keeps its space.
                        if (LanguageXmlSettings.getTranslatedValue(node.Attributes["visibility"]) == "Hidden") {
                            element.Visibility = Visibility.Hidden;
                        }
                        else if (LanguageXmlSettings.getTranslatedValue(node.Attributes["visibility"]) == "Visible") {
                            element.Visibility = Visibility.Visible;
                        }
                        else if (LanguageXmlSettings.getTranslatedValue(node.Attributes["visibility"]) == "Collapsed") {
                            element.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception, such as one thrown while loading the document, ends the loop.
                // Elements handled before it keep their new visibility, the rest keep their XAML
                // defaults, and the full exception text is shown in an error box.
                MessageBox.Show(ex.ToString(), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// UI表示非表示設定ファイル(表示する要素を記載)の存在をチェックする
        /// </summary>
        /// <returns>ファイルの存在or正当性結果</returns>
        private bool CheckVisibilityFileExistence() {
            // The result comes from cm. A false result makes OnInitialized show an error and close
            // the window.
            return this.cm.CheckVisibilityFileExistence();
        }
        #region ソース整理

        /// <summary>
        /// 各画面の指定のTextBoxにツールチップを追加します。
        /// </summary>
        /// <param name="ctrName">コントロール名</param>
        /// <param name="tooltip">ツールチップ文言</param>
        protected void SetTooltips(string ctrName, string tooltip) {
            // The name is looked up from this window downward. When no element has that name the
            // call does nothing, so a misspelled name goes unnoticed.
            FrameworkElement ctrl = this.GetFwElementByName(this, ctrName);
            if (ctrl != null) {
                ctrl.ToolTip = tooltip;
            }
        }

        /// <summary>
        /// Data変更イベント処理（本クラスで呼び出し）
        /// </summary>
        /// <param name="sender">Dataインスタンス</param>
        /// <param name="e">変更が生じた変数情報</param>
        private void DataChangedEventHandler(object sender, DataChangedEventArgs e) {
            // 操作手順書シート「（２－１－２）共通部分-変数設定」に即して実装

            if (sender != data_ || editMode) {
                // Events from any object other than this window's own DataSet are ignored. So are
                // events raised while editMode is set, which covers changes made inside
                // OnControlChanged; this stops a control change from being echoed back to the
                // controls.
                return;
            }
            // e.Data is passed through as it arrives; the abstract contract describes it as the
            // same instance as Data.
            OnDataChanged(e.Data, e.ChangedVariable);
        }

        /// <summary>
        /// UIでの設定が変更されたときに呼ばれる。操作手順書シートを参照
        /// 本クラス(WindowBase)からOnControlChanged(サブクラスOnイベント)へ流れる
        /// </summary>
        /// <param name="sender">変更が生じたUIコントロール</param>
        /// <param name="e">デリゲートオブジェクト 今回は未使用</param>
        protected void ControlChangedEventHandler(object sender, EventArgs e) {
            // 操作手順書シート「（２－１－３）共通部分-変数設定（ユーザ操作により変数が変化）」に即して実装
            if (sender is Control == false || editMode) {
                // Senders that are not a Control are dropped. So is any event raised while
                // editMode is already true, including one caused by the subclass updating controls
                // inside OnControlChanged or during initialization.
                return;
            }

            // editMode stays true while the subclass copies the control's value into Data. The
            // DataChanged event that results therefore does not call OnDataChanged again for the
            // same change.
            editMode = true;
            OnControlChanged(this.Data, sender as Control);
            editMode = false;
        }

        /// <summary>
        /// 引数で指定された型と一致するウィンドウを返します。
        /// </summary>
        /// <param name="types">指定型</param>
        /// <param name="offWin"></param>
        /// <returns>指定型かnull</returns>
        public static Type GetDisplayedWindowType(List<Type> types, Window offWin)
        {
            // This is a static forwarder to CommonMethods, with offWin passed through unchanged.
            return CommonMethods.GetDisplayedWindowType(types, offWin);
        }
        #endregion
        #region ソース整理−ここから

        /// <summary>
        /// 共通部分修正対応後
        /// 引数で指定された型と一致するウィンドウを返す
        /// </summary>
        /// <param name="types">指定型</param>
        /// <returns>指定型がnull</returns>
        protected Type IsWindowDisplayed(List<Type> types) {
            // This overload goes through the cm instance, while the Type and Window overload below
            // calls the static CommonMethods member directly.
            return cm.IsWindowDisplayed(types);
        }

        /// <summary>
        /// 共通部分修正対応後
        /// 引数で指定されたウィンドウの型を返す
        /// </summary>
        /// <param name="type">指定型</param>
        /// <param name="offWin"></param>
        /// <returns>指定型がnull</returns>
        protected Type IsWindowDisplayed(Type type, Window offWin) {
            return CommonMethods.IsWindowDisplayed(type, offWin);
        }

        /// <summary>
        /// 共通部分修正対応後
        /// 引数で指定されたウィンドウの型を返す
        /// </summary>
        /// <param name="type">指定型</param>
        /// <returns>指定型がnull</returns>
        protected Type IsWindowDisplayed(Type type) {
            // Passes null for offWin to the overload above.
            return IsWindowDisplayed(type, null);
        }

        /// <summary>
        /// 引数で指定された型と一致するウィンドウを返します。
        /// </summary>
        /// <param name="type">指定型</param>
        /// <returns>指定型かnull</returns>
        protected WindowBase GetWindowByType(Type type) {
            // Forwards to cm, as does the overload below that also takes offWin.
            return cm.GetWindowByType(type);
        }

        /// <summary>
        /// 引数で指定された型と一致するウィンドウを返します。
        /// </summary>
        /// <param name="type">指定型</param>
        /// <param name="offWin"></param>
        /// <returns>指定型かnull</returns>
        protected WindowBase GetWindowByType(Type type, Window offWin) {
            return cm.GetWindowByType(type, offWin);
        }

        /// <summary>  
        /// 指定したUiElement内にあるContentControlのリストを返す   
        /// </summary>  
        /// <param name="element">探し始める場所のUiElement</param>  
        /// <returns>ContentControlのリスト</returns>  
        protected List<ContentControl> GetContentControl(System.Windows.FrameworkElement element) {
            // Walks the logical content tree depth-first and returns each ContentControl it finds,
            // with a parent before its descendants. For example, a Button whose Content is a
            // StackPanel holding a Label yields [Button, Label]. When started from this window,
            // the window itself comes first, since Window is a ContentControl.
            List<ContentControl> list = new List<ContentControl>();

            // ContentControl is tested before ItemsControl, Page and Panel. Because this is an
            // else-if chain, an element takes only the first branch it matches, and any other
            // element, including null, adds nothing.
            if (element is ContentControl) {
                ContentControl c = element as ContentControl;
                list.Add(c);
                List<ContentControl> l2 = this.GetContentControl(c.Content as FrameworkElement);
                list.AddRange(l2);
            }
            else if (element is ItemsControl) {
                // Items that are plain data objects rather than FrameworkElement are skipped, so
                // only elements placed directly in Items are visited.
                foreach (var item in ((ItemsControl)element).Items) {
                    if (item is FrameworkElement) {
                        List<ContentControl> l2 = this.GetContentControl(item as FrameworkElement);
                        list.AddRange(l2);
                    }
                }
            }
            else if (element is Page) {
                // Page is not a ContentControl, so its Content is walked through this separate
                // branch.
                Page p = element as Page;
                if (p.Content is FrameworkElement) {
                    List<ContentControl> l2 = this.GetContentControl(p.Content as FrameworkElement);
                    list.AddRange(l2);
                }
            }
            else if (element is Panel) {
                // Each child of a Panel is walked as a FrameworkElement, so nested panels are
                // covered at any depth.
                foreach (FrameworkElement e in ((Panel)element).Children) {
                    List<ContentControl> l2 = this.GetContentControl(e);
                    list.AddRange(l2);
                }
            }
            else if (element is ToolBarTray) {
                // ToolBar is an ItemsControl, so each toolbar goes through the ItemsControl branch
                // and its element items are collected there.
                foreach (ToolBar e in ((ToolBarTray)element).ToolBars) {
                    List<ContentControl> l2 = this.GetContentControl(e);
                    list.AddRange(l2);
                }
            }

            // A new list is built on every call and merged upward, so the caller owns the result.
            return list;
        }

        /// <summary>
        /// フレームワークエレメントから引数の名前を検索
        /// </summary>
        /// <param name="ctrl">フレームワークエレメント</param>
        /// <param name="name">引数の名前</param>
        /// <returns>フレームワークエレメント</returns>
        protected FrameworkElement GetFwElementByName(FrameworkElement ctrl, string name) {
            // Forwards to cm. SetTooltips and SetUIVisibility both depend on this lookup for
            // names.
            return cm.GetFwElementByName(ctrl, name);
        }

        /// <summary>
        /// ファイルダイアログ起動処理
        /// </summary>
        /// <param name="fd">ファイルダイアログ</param>
        /// <returns>DialogResult</returns>
        protected System.Windows.Forms.DialogResult showFileDialog(System.Windows.Forms.FileDialog fd) {
            // Reads the currentdirectory setting to use as the dialog's starting folder.
            string directory = Settings.GetValue("currentdirectory").ToString();
            if (directory != null) {
                fd.InitialDirectory = directory;

                // RestoreDirectory makes the WinForms dialog put the process current directory
                // back after it closes, so browsing does not shift relative paths.
                fd.RestoreDirectory = true;
            }
            // ShowDialog blocks until the dialog closes, and its DialogResult is returned
            // unchanged; the chosen path stays on fd.
            return fd.ShowDialog();
        }

        /// <summary>
        /// UI表示非表示設定ファイルの参照先取得
        /// </summary>
        /// <returns></returns>
        private Uri getVisibilityFile() {
            // The Uri comes from cm. Both the existence check message and SetUIVisibility use this
            // same value.
            return this.cm.getVisibilityFile();
        }

        /// <summary>
        /// UI表示非表示設定ファイルの記述に必要なキー
        /// </summary>
        /// <returns>キー文字列</returns>
        protected virtual string getVisibilityFileNameKey() {
            return "fileNameVisibility";
        }

        /// <summary>
        /// ソフトのグローバル設定ファイルへのパスを生成して取得
        /// </summary>
        /// <returns>ソフトのグローバル設定ファイルへのパスの文字列</returns>
        protected string getSettingsFile() {
            // The path is produced by cm and returned as is.
            return this.cm.getSettingsFile();
        }
        #endregion
        #region ソース整理-ここまで
        /// <summary>
        /// 機種区分を設定する
        /// </summary>
        /// <param name="value">設定値</param>
        public void SetFileTypeMotorClassification(string value) {
            // The machine classification is handed to cm after construction, whereas the file
            // types are set in the constructor.
            cm.SetFileTypeMotorClassification(value);
        }

        #region ソース整理
        /// <summary>
        /// グローバルデータよりTypeAで拡張文字を取得する
        /// </summary>
        /// <returns>拡張文字列</returns>
        private string getExtDeviceKey() {
            string key = "";
            // D系列はソフトの起動時の情報から取得する
            string allChar = "extCharForDeviceALL";

            var settings = GlobalVariableSet.Instance;
            if (settings.Contains(GlobalVariableSet.GlobalKeys.FUNCTION)) {
                if (settings.GetValueType(GlobalVariableSet.GlobalKeys.FUNCTION) == typeof(string)) {
                    string valueChar = "";
                    valueChar = settings.GetValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;

                    // デシジョンテーブルによりソースのシンプル化　020206
                    if (valueChar.Equals("D")) {
                        key = "extCharForDeviceD";
                    }
                    else if (valueChar.Equals("C1")) {
                        key = "extCharForDeviceC1";
                    }
                    else if (valueChar.Equals("C3")) {
                        key = "extCharForDeviceC3";
                    }
                    else if (valueChar.Equals("C6")) {
                        //取得できたら取得した文字列
                        key = "extCharForDeviceC6";
                    }
                    else {
                        key = allChar;
                    }
                }
            }
            else {
                //取得できなければ全て
                key = allChar;
            }

            return key;
        }

        /// <summary>
        /// 機能区分を取得する
        /// 共通部分修正対応
        /// </summary>
        /// <returns>サブクラスで上記Function名</returns>
        protected virtual ResourceUtility.Function getFunction() {
            // This Unknown default is what the constructor passes to cm.SetFunction for windows
            // that do not override it. SetFunction below can replace it later.
            return ResourceUtility.Function.Unknown;
        }

        /// <summary>
        /// 拡張子識別用ファイルタイプのGUI
        /// 共通部分修正対応
        /// </summary>
        /// <returns></returns>
        protected virtual ResourceUtility.FileType getFileTypeGUI() {
            // As with the other file-type getters, the Unknown default is what the constructor
            // hands to cm when a subclass does not override it.
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 拡張子識別用ファイルタイプのSTD
        /// 共通部分修正対応
        ///  </summary>
        /// <returns></returns>
        protected virtual ResourceUtility.FileType getFileTypeSTD() {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 拡張子識別用ファイルタイプのDAT
        /// 共通部分修正対応
        /// </summary>
        /// <returns></returns>
        protected virtual ResourceUtility.FileType getFileTypeDAT() {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 拡張子識別用ファイルタイプのVIS
        /// 共通部分修正対応
        /// </summary>
        /// <returns></returns>
        protected virtual ResourceUtility.FileType getFileTypeVIS() {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 機種区分を取得（サブクラスではstaticなメンバ変数にすること）
        /// </summary>
        /// <returns>機種区分</returns>
        protected virtual string getMotorClassification() {
            return ResourceUtility.MOTORCLS_ALL;
        }

        /// <summary>
        /// 指定したUiElement内にあるControlのHeaderのダブルクォーテーションを除去する
        /// </summary>
        /// <param name="ctrl">UiElement</param>
        public static void UnQuoteControlHeader(FrameworkElement ctrl) {

            // First replaces this element's own caption when it is an XmlAttribute, then recurses
            // into its children. For example, a MenuItem whose Header is an XmlAttribute with
            // Value Open gets the string Open as its Header. Its submenu items are then handled by
            // the ItemsControl branch, since MenuItem is an ItemsControl.
            if (ctrl is MenuItem) {
                // メニュー アイテム
                MenuItem mItem = ctrl as MenuItem;
                if (mItem.Header is XmlAttribute) {
                    XmlAttribute attr = mItem.Header as XmlAttribute;
                    mItem.Header = attr.Value;
                }
            }
            else if (ctrl is TabItem) {
                // タブ アイテム
                TabItem tItem = ctrl as TabItem;
                // TabItem is a ContentControl, so after its Header is replaced, its Content is
                // walked by the ContentControl branch below.
                if (tItem.Header is XmlAttribute) {
                    XmlAttribute attr = tItem.Header as XmlAttribute;
                    tItem.Header = attr.Value;
                }
            }
            else if (ctrl is Button) {
                // ボタンコントロール
                Button btn = ctrl as Button;
                // For a Button, the XmlAttribute sits in Content rather than a header. Once
                // Content is replaced by a string it is no longer a FrameworkElement, so the
                // recursion below stops there.
                if (btn.Content is XmlAttribute) {
                    XmlAttribute attr = btn.Content as XmlAttribute;
                    btn.Content = attr.Value;
                }
            }

            //入れ子になっているすべてのFrameworkElementを検索する
            if (ctrl is ContentControl) {
                // contentの属性をもつ要素
                ContentControl content = ctrl as ContentControl;
                // The second if chain runs for every element, including those handled above. Only
                // FrameworkElement content is descended into, so text or data content ends the
                // walk.
                if (content.Content is FrameworkElement) {
                    UnQuoteControlHeader(content.Content as FrameworkElement);
                }
            }
            else if (ctrl is ItemsControl) {
                // Itemsの属性を持つ要素(ListViewなどが該当)
                ItemsControl itemsControl = ctrl as ItemsControl;
                // Items that are not FrameworkElement, such as bound data objects, are skipped.
                foreach (object value in itemsControl.Items) {
                    if (value is FrameworkElement) {
                        UnQuoteControlHeader(value as FrameworkElement);
                    }
                }
            }
            else if (ctrl is Page) {
                // ページ
                Page page = ctrl as Page;
                if (page.Content is FrameworkElement) {
                    UnQuoteControlHeader(page.Content as FrameworkElement);
                }
            }
            else if (ctrl is Panel) {
                // パネル
                foreach (FrameworkElement fe in ((Panel)ctrl).Children) {
                    // Each Panel child is handled recursively, so nested grids and stack panels
                    // are covered at any depth.
                    UnQuoteControlHeader(fe);
                }
            }
        }

        /// <summary>
        /// 指定されたウィンドウに発生する、別のウィンドウが起動しているメッセージを取得する
        /// </summary>
        /// <param name="types">別起動型リスト</param>
        /// <param name="offWin"></param>
        /// <returns></returns>
        public static string GetMessageAlreadyOpend(List<Type> types, Window offWin) {
            string message = "";

            // The current window is passed as offWin to the lookup. The result is an empty string
            // unless the lookup returns a type, in which case it is that type's already-open
            // message.
            Type displayedWindowType = GetDisplayedWindowType(types, offWin);
            if (displayedWindowType != null) {
                message = GetMessageAlreadyOpend(displayedWindowType);
            }

            return message;
        }
        /// <summary>
        /// 指定されたウィンドウいに発生する、別のウィンドが起動しているメッセージを取得する
        /// </summary>
        /// <param name="currentWindow">現在のウィンドウ</param>
        /// <param name="deviceSeries">指定する型</param>
        /// <returns></returns>
        public static string GetMessageAlreadyOpend(Window currentWindow, string deviceSeries) {
            // 機能同時起動制限
            var message = "";
            // Types are compared with == on GetType(), so a subclass of a listed window does not
            // match its parent's branch. Only the oscilloscope test goes through
            // CommonMethods.IsOscilloscopeWindow instead.
            Type currentWindowType = currentWindow.GetType();

            // These window types keep the empty message. Because the chain stops at the first
            // matching branch, listing them here also keeps any later test from applying to them.
            if (currentWindowType == typeof(ParameterSettingWindow) ||
                currentWindowType == typeof(ProgramSettingWindow) ||
                currentWindowType == typeof(IndirectDataSettingWindow) ||
                currentWindowType == typeof(IStatusDisplayWindow) ||
                currentWindowType == typeof(IOStatusViewWindowVPH) ||
                currentWindowType == typeof(DeviceMonitorWindow)) {
            }
            else if (CommonMethods.IsOscilloscopeWindow(currentWindow)) {
                // An oscilloscope window is held back only by FrequencyResponseMeasurementWindow
                // and IObdeLorTopWindow.
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(FrequencyResponseMeasurementWindow),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(FrequencySpectrumWindow)) {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(FrequencyResponseMeasurementWindow),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(FrequencyResponseMeasurementWindow)) {
                // The check is made only for the window being opened, so a pair blocks each other
                // both ways only when each lists the other. FrequencyResponseMeasurementWindow and
                // SelfDiagWindow do list each other, for example.
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(IOscilloscopeWindow),
                        typeof(FrequencySpectrumWindow),
                        typeof(SelfDiagWindow),
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                        typeof(PositioningTestOperationWindow),
                        typeof(SwitchBoxWindowVPH),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(SelfDiagWindow)) {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(FrequencyResponseMeasurementWindow),
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                        typeof(PositioningTestOperationWindow),
                        typeof(SwitchBoxWindowVPH),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(AutoTuningLevelSettingWindow)) {
                // AutoTuningLevelSettingWindow is held back only by the two automatic tuning
                // windows, while AutoRealTimeGainAdjustmentWindow below checks AutoTuningWindow
                // alone.
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(RealTimeGainAdjustmentWindow))
            {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                        typeof(IObdeLorTopWindow)
                    },
                   currentWindow);
            }
            else if (currentWindowType == typeof(AutoRealTimeGainAdjustmentWindow)) {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(AutoTuningWindow),
                    }, currentWindow);
            }
            else if (currentWindowType == typeof(PositioningTestOperationWindow)) {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(FrequencyResponseMeasurementWindow),
                        typeof(SelfDiagWindow),
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                        typeof(SwitchBoxWindowVPH),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }

            else if (currentWindowType == typeof(SwitchBoxWindowVPH)) {
                message = GetMessageAlreadyOpend(new List<Type> {
                        typeof(FrequencyResponseMeasurementWindow),
                        typeof(SelfDiagWindow),
                        typeof(AutoTuningWindow),
                        typeof(AutoAdjustmentWindow),
                        typeof(PositioningTestOperationWindow),
                        typeof(IObdeLorTopWindow)
                    }, currentWindow);
            }
            // Window types in no branch fall through with the empty string, which here means no
            // conflict was found.
            return message;
        }

        /// <summary>
        /// 指定タイプと一致するウィンドウを探し、ウィンドウが開いた際のメッセージを返す
        /// </summary>
        /// <param name="windowType">ウィンドウタイプ</param>
        /// <returns>起動中のウィンドウが起動する際のメッセージ</returns>
        public static string GetMessageAlreadyOpend(Type windowType) {
            // The message text comes from the static CommonMethods member for the given type.
            return CommonMethods.GetMessageAlreadyOpend(windowType);
        }

        /// <summary>
        /// ソフト強制終了
        /// </summary>
        /// <returns>true時成功</returns>
        public virtual bool ForcedQuit() {
            // Clearing IsInModal stops OnClosing from cancelling, so a forced quit can close a
            // window that is still marked modal. The base version always reports success.
            this.cm.IsInModal = false;
            return true;
        }

        /// <summary>
        /// Levenshtein距離を測定し、最も近い文字の添字を査定する
        /// </summary>
        /// <param name="candidate">文字候補</param>
        /// <param name="input">入力文字列</param>
        /// <returns></returns>
        protected virtual int GetTargetIndex(string candidate, string input) {
            // The index calculation is done by cm.
            return cm.GetTargetIndex(candidate, input);
        }

        /// <summary>
        /// キーの取得
        /// </summary>
        /// <param name="key">キー入力された文字</param>
        /// <returns>変換後の文字</returns>
        protected char KeyToChar(Key key) {
            // The key-to-character conversion is done by cm.
            return cm.KeyToChar(key);
        }

        /// <summary>
        /// ComboBoxのIndexチェック処理
        /// </summary>
        /// <param name="cmb">チェック対象のComboBox</param>
        /// <param name="index">チェック対象のIndex</param>
        /// <returns>
        /// true  IndexがComboBoxBox内のItemの場合
        /// false IndexがComboBoxBox内のItemではない場合
        /// </returns>
        public static bool CheckComboBoxIndex(ComboBox cmb, int index) {
            var result = false;
            // The index is valid when it is not -1 and is below the item count. For example, with
            // 3 items, 2 gives true, 3 gives false and -1 (no selection) gives false.
            if (index != -1 && cmb.Items.Count > index) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Function情報を設定
        /// 呼び出し元はwindowManagerクラスのシリアルナンバー
        /// </summary>
        /// <param name="value"></param>
        protected void SetFunction(ResourceUtility.Function value) {
            // Replaces the value the constructor passed from getFunction.
            cm.SetFunction(value);

        }
        #endregion
        #endregion
        #region Drag&Drop
        /// <summary>
        /// ファイルドロップイベント処理
        /// </summary>
        /// <param name="sender">WindowBase(継承無し)</param>
        /// <param name="e"></param>
        protected void WindowBase_Drop(object sender, System.Windows.DragEventArgs e) {
            // GetData with FileDrop returns the dropped paths as a string array. Any other kind of
            // drag, such as dragged text, gives null and is ignored.
            string[] files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];

            if (files == null) {
                return;
            }

            // Only a single file is accepted. Dropping two or more shows a warning and opens none
            // of them.
            if (files.Length > 1) {
                MessageBox.Show(LanguageXmlSettings.getValue("commonMultiFilesSelectingErrorMessage"), LanguageXmlSettings.getValue("softwereNameInfomation"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // ファイルのチェック
            if (!this.CheckInputFile(files[0])) {
                // CheckInputFile is virtual and returns false by default, so a window that does
                // not override it ignores every drop. Any message shown on rejection is the
                // override's own.
                return;
            }

            // 子クラスでの対応処理を実行
            this.OnDropFile(files[0]);
        }

        /// <summary>
        /// [D&D]のファイルドロップイベント処理
        /// </summary>
        /// <param name="file">ファイル名</param>
        protected virtual void OnDropFile(string file) {
        }

        /// <summary>
        /// ドロップされたファイルのチェック
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>OKならtrue</returns>
        public virtual bool CheckInputFile(string filePath) {
            // デフォルトは指定されたファイルを使用しない
            return false;
        }

        /// <summary>
        /// ファイルのチェック
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="modelType">機種区分</param>
        /// <param name="function">機能設定</param>
        /// <param name="fileTypes">許容できるファイル種別のリスト</param>
        /// <param name="title">ダイアログタイトル</param>
        /// <param name="fileErrorMessage">ファイル種別チェックエラー時のメッセージ</param>
        /// <param name="hasPlaceHolder">メッセージに{0}が含まれている場合にTrueとする（def.904対応で追加）</param>
        /// <returns>OKならtrue</returns>
        protected bool CheckInputFile(string filePath, string modelType, string function, List<ResourceUtility.FileType> fileTypes, string title, string fileErrorMessage, bool hasPlaceHolder = false) {
            ResourceUtility.ExtCheckReason reason;
            var fileName = Path.GetFileName(filePath);
            // Path.GetExtension keeps the leading dot, so data.dat gives .dat. fileName is used
            // only in messages.
            string ext = Path.GetExtension(filePath);// 拡張子を取得
            // The extension is first looked up on its own. An unknown extension fails at once with
            // the file-select error, before the model type is considered.
            ExtensionTableData extData = ResourceUtility.GetExtensionTableData(ext);
            if (extData != null) {
                // A second lookup narrows the match to modelType. A known extension that is not
                // valid for this model gets the motor-setting message instead.
                extData = ResourceUtility.GetExtensionTableData(modelType, ext);
                if (extData != null) {
                    // For the five data kinds listed, the function restriction is lifted by
                    // passing ALL, so these files pass the function check whatever function the
                    // caller gave.
                    if (extData.Type == ResourceUtility.FileType.DAT_FrequencyResponse.ToString()
                                    || extData.Type == ResourceUtility.FileType.DAT_FrequencySpectrum.ToString()
                                    || extData.Type == ResourceUtility.FileType.DAT_Oscilloscope.ToString()
                                    || extData.Type == ResourceUtility.FileType.DAT_OscilloscopeLog.ToString()
                                    || extData.Type == ResourceUtility.FileType.DAT_Parameter_Special.ToString()) {
                        function = "ALL";
                    }

                    // CheckExtension receives the DAT category and the caller's list of accepted
                    // file types, and reports through reason why it failed.
                    if (!ResourceUtility.CheckExtension(ext, ResourceUtility.TYPE_DAT, modelType, function, fileTypes, out reason)) {
                        // Model, function and other failures share the motor-setting message, with
                        // the file name appended.
                        if (reason == ResourceUtility.ExtCheckReason.ERR_ModelType
                                        || reason == ResourceUtility.ExtCheckReason.ERR_Function
                                        || reason == ResourceUtility.ExtCheckReason.ERR_Other) {
                            // 選択されたファイルは現在の設定では開けません。{Env}設定シートで、全て値が入力されているか確認して下さい。
                            MessageBox.Show(LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage") + fileName, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (reason == ResourceUtility.ExtCheckReason.ERR_FileType) {
                            // fileErrorMessage is a language key, not text. With hasPlaceHolder
                            // the file name replaces {0}; otherwise it is appended. For example, a
                            // template "Cannot open {0}." with a.dat gives "Cannot open a.dat.".
                            var message = LanguageXmlSettings.getValue(fileErrorMessage);
                            if (hasPlaceHolder) {
                                message = string.Format(message, fileName);
                            }
                            else {
                                message += fileName;
                            }
                            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        // Every failure returns false. A reason not covered above returns false
                        // without showing any message.
                        return false;
                    }
                    else {
                        // Success shows no message.
                        return true;
                    }
                }
                else {
                    // 選択されたファイルは現在の設定では開けません。{Env}設定シートで、全て値が入力されているか確認して下さい。

                    MessageBox.Show(LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage") + fileName, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            else {
                // この拡張子ファイルを扱えません。
                MessageBox.Show(LanguageXmlSettings.getValue("commonFileSelectErrorMessage") + fileName, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }
        #endregion
        #region 関数
        /// <summary>
        /// グローバルデータより機種情報モーター情報を取得する
        /// </summary>
        /// <returns>機種情報モーター</returns>
        public string GetMotorSettingInfo() {
            // 機種情報モーターの設定
            var globalData = GlobalVariableSet.Instance;
            // Each global value is read with as string, so a missing or non-string entry becomes
            // null and its attribute is omitted later.
            var series_en = globalData.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            var sub_series_en = globalData.GetValue(GlobalVariableSet.GlobalKeys.DeviceSubSeriesEng) as string;
            var function = globalData.GetValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
            var series_version = globalData.GetValue(GlobalVariableSet.GlobalKeys.DeviceVersion) as string;
            var capacity = globalData.GetValue(GlobalVariableSet.GlobalKeys.DeviceOutputCapasity) as string;
            var voltage = globalData.GetValue(GlobalVariableSet.GlobalKeys.DeviceInputV) as string;
            var powerType = globalData.GetValue(GlobalVariableSet.GlobalKeys.MainPowerType) as string;
            var motor_no = globalData.GetValue(GlobalVariableSet.GlobalKeys.MotorNumber) as string;
            // When the special motor flag is exactly the string 1, the motor number is replaced by
            // the fixed value 19999, whatever number is stored.
            if ("1" == globalData.GetValue(GlobalVariableSet.GlobalKeys.GlobalMotorSpecialFlag) as string) {
                motor_no = "19999";
            }
            var classification = globalData.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            var sj_no = globalData.GetValue(GlobalVariableSet.GlobalKeys.SJ_No) as string;
            var motor_type = globalData.GetValue(GlobalVariableSet.GlobalKeys.MotorType) as string;

            // NEWDATAMODELから機種情報モーター情報の取得
            //ParameterDataSet → GlobalVariableSetクラスに置換
            var encoder_val = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P001);
            // These parameter readings come from ParameterValuesInstance rather than the global
            // keys, but they follow the same rule: an empty result drops the attribute.
            var encoder_resolution = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P061);
            var encoder_input_direction = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P066);
            var scale_resolution = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P062);
            var scale_pitch = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P063);
            var scale_pitch_per_pulse = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P064);
            var scale_set_radius = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P065);
            var motor_max_speed = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P013);
            var pole_sensor = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P002);
            var pole_sensor_offset = globalData.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P069);

            //値が取れない場合は文字ナシを戻す
            if (!string.IsNullOrEmpty(series_en))
            {
                // Each non-empty value becomes name="value" followed by a space. Null or empty
                // values stay as they are and concatenate as nothing.
                series_en = string.Format("series_en=\"{0}\" ", series_en);
            }
            if (!string.IsNullOrEmpty(sub_series_en))
            {
                sub_series_en = string.Format("sub_series_en=\"{0}\" ", sub_series_en);
            }
            if (!string.IsNullOrEmpty(function))
            {
                function = string.Format("function=\"{0}\" ", function);
            }
            if (!string.IsNullOrEmpty(series_version))
            {
                series_version = string.Format("series_version=\"{0}\" ", series_version);
            }
            if (!string.IsNullOrEmpty(capacity))
            {
                capacity = string.Format("capacity=\"{0}\" ", capacity);
            }
            if (!string.IsNullOrEmpty(voltage))
            {
                voltage = string.Format("voltage=\"{0}\" ", voltage);
            }
            if (!string.IsNullOrEmpty(powerType))
            {
                powerType = string.Format("power_type=\"{0}\" ", powerType);
            }
            if (!string.IsNullOrEmpty(motor_no))
            {
                motor_no = string.Format("motor_no=\"{0}\" ", motor_no);
            }
            if (!string.IsNullOrEmpty(classification))
            {
                classification = string.Format("classification=\"{0}\" ", classification);
            }
            if (!string.IsNullOrEmpty(sj_no))
            {
                sj_no = string.Format("sj_no=\"{0}\" ", sj_no);
            }
            if (!string.IsNullOrEmpty(motor_type))
            {
                // Only motor_type is passed through XmlDocuments.ReplaceXmlString before quoting;
                // every other value is inserted as read.
                motor_type = string.Format("motor_type=\"{0}\" ", XmlDocuments.ReplaceXmlString(motor_type));
            }
            if (!string.IsNullOrEmpty(encoder_val))
            {
                encoder_val = string.Format("encoder_val=\"{0}\" ", encoder_val);
            }
            if (!string.IsNullOrEmpty(encoder_resolution))
            {
                encoder_resolution = string.Format("encoder_resolution=\"{0}\" ", encoder_resolution);
            }
            if (!string.IsNullOrEmpty(encoder_input_direction))
            {
                encoder_input_direction = string.Format("encoder_input_direction=\"{0}\" ", encoder_input_direction);
            }
            if (!string.IsNullOrEmpty(scale_resolution))
            {
                scale_resolution = string.Format("scale_resolution=\"{0}\" ", scale_resolution);
            }
            if (!string.IsNullOrEmpty(scale_pitch))
            {
                scale_pitch = string.Format("scale_pitch=\"{0}\" ", scale_pitch);
            }
            if (!string.IsNullOrEmpty(scale_pitch_per_pulse))
            {
                scale_pitch_per_pulse = string.Format("scale_pitch_per_pulse=\"{0}\" ", scale_pitch_per_pulse);
            }
            if (!string.IsNullOrEmpty(scale_set_radius))
            {
                scale_set_radius = string.Format("scale_set_radius=\"{0}\" ", scale_set_radius);
            }
            if (!string.IsNullOrEmpty(motor_max_speed))
            {
                motor_max_speed = string.Format("motor_max_speed=\"{0}\" ", motor_max_speed);
            }
            if (!string.IsNullOrEmpty(pole_sensor))
            {
                pole_sensor = string.Format("pole_sensor=\"{0}\" ", pole_sensor);
            }
            if (!string.IsNullOrEmpty(pole_sensor_offset))
            {
                pole_sensor_offset = string.Format("pole_sensor_offset=\"{0}\" ", pole_sensor_offset);
            }
            // Attributes appear in a fixed order. For example, with only series_en ABC and
            // function D set, the result is <device_motor_info series_en="ABC" function="D" />.
            // With nothing set, it is <device_motor_info />.
            return "<device_motor_info " + series_en + sub_series_en + function + series_version + capacity + voltage +
                powerType + motor_no + classification + sj_no + motor_type + encoder_val + encoder_resolution + encoder_input_direction +
                scale_resolution + scale_pitch + scale_pitch_per_pulse + scale_set_radius + motor_max_speed + pole_sensor + pole_sensor_offset +
                "/>";
        }

        /// <summary>
        /// モーダルダイアログを表示中に表示したウィンドウが親ウィンドウを操作できる事を防止する。
        /// モーダルダイアログを閉じるまで表示したウィンドウは閉じることができない
        /// </summary>
        /// <param name="dialog"> モーダルダイアログ</param>
        /// <param name="closedAction"> ダイアログを閉じた時に呼ばれるコールバック</param>
        public void ShowWinModalDialog(Window dialog, Action<Window> closedAction) {
            // Passes this window to cm along with the dialog and callback. OnClosing refuses to
            // close this window while cm.IsInModal is true.
            cm.ShowWinModalDialog(this, dialog, closedAction);
        }


        #region 共通部分修正主対応
        /// <summary>
        /// [共通部分修正対応]
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e) {
            // The base call runs first, so Closing handlers have already run when the close is
            // cancelled for as long as cm.IsInModal is set. ForcedQuit clears that flag.
            base.OnClosing(e);
            if (cm.IsInModal) {
                e.Cancel = true;
            }
        }
        #endregion
        /// <summary>
        /// 機能制限対象設定判定(USB接続が無くても判定が行われる)
        /// </summary>
        /// <param name="usb">Usb</param>
        /// <param name="title">メッセージのタイトル名</param>
        /// <returns>制限対象=false,制限対象ではない=true</returns>
        public bool CheckFunctionRestrictionVPH(Usb usb, string title) {
            var returnValue = true;

            // flag starts at Normal and matters only when IsFunctionRestrictionVPH returns true.
            var flag = Usb.NetworkModes.Normal;
            if (usb.IsFunctionRestrictionVPH(out flag)) {
                var message = "";
                // Normal gives the device-restriction message and Busy the communication message.
                // Any other mode leaves the text empty, but the error box is still shown and the
                // method returns false.
                if (flag == Usb.NetworkModes.Normal) {
                    message = LanguageXmlSettings.getValue("commonDeviceFunctionRestrictionMessage");
                }
                else if (Usb.NetworkModes.Busy == flag) {
                    //"0101-T120 通信機能を操作中のため、機能を使用することができません。"
                    message = LanguageXmlSettings.getValue("commonCommunicationFunctionRestrictionMessage");
                }
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// 機能制限対象設定判定（USB接続チェック付き）
        /// </summary>
        /// <param name="usb">Usb</param>
        /// <param name="title">メッセージのタイトル名</param>
        /// <param name="isUsbOpen">USB接続中であるか</param>
        /// <returns>制限対象=false,制限対象ではない=true</returns>
        public bool CheckFunctionRestrictionVPH(Usb usb, string title, out bool isUsbOpen) {
            // USB接続されていないなら処理する必要が無い
            isUsbOpen = usb.IsOpen;
            // With no open USB connection, the restriction check is skipped and the function
            // counts as allowed.
            if (!isUsbOpen) {
                return true;
            }
            try {
                return CheckFunctionRestrictionVPH(usb, title);
            }
            catch (UsbException) {
                // A UsbException during the check shows the USB error, or the different-device
                // message, as a task-modal box, and sets isUsbOpen to false. The method still
                // returns true, so callers must check isUsbOpen to tell this case apart.
                ShowUsbErrorMessage(usb, isTaskModal: true);
                isUsbOpen = false;
                return true;
            }
        }

        #region IShowMessage の実装

        /// <summary>
        /// UI 機能側で画面が uninit の場合のメッセージごとに Okなどのボタンを
        /// 変更できるメッセージダイアログ処理
        /// (現在の使用目的は、commonFile*** のメッセージに対して異なるボタンの
        /// 表示を行うため。解析は修正を免れないロジックなので別途検討とする)
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="button">OK/OKキャンセルなど読み分けげ用 </param>
        /// <param name="icon">アイコンによる読み分け用 </param>
        MessageBoxResult IShowMessage.ShowMessage(
            string message,
            MessageBoxButton button,
            MessageBoxImage icon){
            // Explicit interface members can be reached only through an IShowMessage reference.
            // Each one routes to the protected helpers, so the owner window and common title match
            // those of direct calls.
            return this.ShowMessage(message, button, icon);
        }


        /// <summary>
        /// UI 機能側で画面が uninit の場合のメッセージごとに Okなどのボタンを
        /// 変更できるメッセージダイアログ処理
        /// </summary>
        /// <param name="button">OK/OKキャンセルなど読み分けげ用 </param>
        /// <param name="icon">アイコンによる読み分け用 </param>
        /// <param name="messageKey">and 外部解放メッセージキー</param>
        /// <param name="messageArgs">メッセージ</param>
        MessageBoxResult IShowMessage.ShowMessage(
            MessageBoxButton button,
            MessageBoxImage icon,
            string messageKey,
            params object[] messageArgs){
            //↑ params (パラムズ記述)を使うとパラムズ前の引数ありでも記述省略できる
            string message = string.Format(LanguageXmlSettings.getValue(messageKey), messageArgs);
            // The text for messageKey is filled with messageArgs through string.Format. A text
            // with more placeholders than arguments makes Format throw.
            return this.ShowMessage(message, button, icon);
        }

        /// <summary>
        /// メッセージキーから取得したエラーメッセージを表示
        /// </summary>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="messageArgs">メッセージ引数</param>
        void IShowMessage.ShowErrorMessage(
            string messageKey,
            params object[] messageArgs){
            string message = string.Format(LanguageXmlSettings.getValue(messageKey), messageArgs);
            // Uses the same formatting as the overload above, then shows the result as an OK-only
            // error box.
            this.ShowErrorMessage(message);
        }

        /// <summary>
        /// 指定した文言のエラーメッセージを表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        void IShowMessage.ShowErrorMessageText(string message){
            // The text is shown as given, with no key lookup or formatting.
            this.ShowErrorMessage(message);
        }

        #endregion


        /// <summary>
        ///[注意]USBを使った処理では使用しない事
        ///UI 機能側で画面が uninit の場合のメッセージごとに Okなどのボタンを
        /// 変更できるメッセージダイアログ処理
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="status">メッセージボタン+メッセージの種類</param>
        protected int ShowTaskModalMessage(string message, string title, uint status) {
            // hWnd is IntPtr.Zero, so the box has no owner window; MB_TASKMODAL makes it modal for
            // the thread's top-level windows instead. For example, MB_YESNO | MB_ICONQUESTION is
            // 0x24, the call passes 0x2024, and the result is IDYES (6) or IDNO (7).
            return MessageBoxW(IntPtr.Zero,
                message,
                title,
                // uint CaptionFlags: メッセージ ボックスのタイプを指定
                // Modal は Task/System/Applocation がある
                // task は MessageBoxが起動しているタスク内でモーダル状態
                MB_TASKMODAL | status);
        }

        /// <summary>
        /// 指定したメッセージUIダイアログを表示
        /// </summary>
        /// <param name="window">ダイアログが属する親ウィンドウ</param>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="status">メッセージボタン+メッセージの種類</param>
        /// <returns>選択されたメッセージボタンに応じた結果値</returns>
        protected static int ShowTaskModalMessage(Window window, string messageKey, uint status) {
            // messageキーからメッセージ文言を取得
            string message = LanguageXmlSettings.getValue(messageKey);

            // 指定されたボタンと一致した結果値を返す（Noを押しても1が返る事態の回避）
            // [icon] MB_ICONERROR
            // [MB_TASKMODAL] タスクがモーダル状態
            return MessageBoxW(IntPtr.Zero,
                message,
                VPH_COMMON_DIALOGTITLE,
                MB_TASKMODAL | status);
        }


        /// <summary>
        /// USB使用しないメッセージUIダイアログ処理
        /// </summary>
        protected void ShowTaskModalErrorMessage(string messageKey) {
            // MB_ICONERROR with no button flag gives an OK-only box, since MB_OK is 0. The status
            // passed is 0x10 and the call uses 0x2010.
            ShowTaskModalMessage(this, messageKey, MB_ICONERROR);
        }



        /// <summary>
        /// USBアクセスエラーを表示
        /// </summary>
        /// <param name="window">ダイアログが属する親ウィンドウ</param>
        protected static void ShowCommonUsbAccessErrorMessage(Window window) {
            // Shows MSG_KEY_USB_ERR with the common title through MessageBoxW rather than a WPF
            // MessageBox.
            ShowTaskModalMessage(window, MSG_KEY_USB_ERR, MB_ICONERROR);
        }


        /// <summary>
        /// 指定したメッセージダイアログを表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        protected MessageBoxResult ShowMessage(string message, MessageBoxButton button, MessageBoxImage icon) {
            // The box is owned by this window and titled with VPH_COMMON_DIALOGTITLE, and the WPF
            // MessageBoxResult is returned unchanged.
            return MessageBox.Show(
                this,
                message,
                VPH_COMMON_DIALOGTITLE,
                button,
                icon);
        }
        /// <summary>
        /// エラーメッセージを表示
        /// </summary>
        /// <param name="message"></param>
        protected void ShowErrorMessage(string message) {
            // Shows an OK-only box with the error icon and returns nothing.
            this.ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Usbアクセスで用いるエラー情報をダイアログに表示する
        /// </summary>
        /// <param name="usb">Usb</param>
        /// <param name="isTaskModal">ダイアログのモーダル設定をタスクモーダルにするか</param>
        protected void ShowUsbErrorMessage(Usb usb, bool isTaskModal = true) {
            var messagekey = MSG_KEY_USB_ERR;
            // The different-device key replaces the generic USB key only when the connection's
            // close reason is DifferentDevice.
            if (usb.IsOpenReason == Usb.USBCloseReason.DifferentDevice) {
                messagekey = MSG_KEY_DIFF_DEVICE;
            }
            if (isTaskModal) {
                // The task-modal path shows the key's text through MessageBoxW with no owner. The
                // other path shows the same text and title through a WPF MessageBox, also with no
                // owner window.
                this.ShowTaskModalErrorMessage(messagekey);
            }
            else {
                MessageBox.Show(
                    LanguageXmlSettings.getValue(messagekey),
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// USBアクセスエラーを表示
        /// </summary>
        protected void ShowCommonUsbAccessErrorMessage() {
            // MessageBoxW用のMessageBox表示メソッドを呼び出し
            ShowCommonUsbAccessErrorMessage(this);
        }

        #region CMD_MODE_TYPE_RESET_RECEIVED_POS_LOWPULSE/101対応
        /// <summary>
        /// デバイス再起動の確認をして結果を返却する。
        /// </summary>
        /// <param name="status">Usber.GetStatus関数で取得したステータスの値</param>
        /// <returns> false ダイアログで「NO」を選択 true ダイアログで「YES」を選択もしくは再起動が必要ない場合</returns>
        protected bool CheckDeviceRestart(Usb.ParameterStatus status) {

            // 再起動の必要がない場合、問答無用でtrueを返却
            if (status != Usb.ParameterStatus.NG) {
                // Any status other than NG means no restart question is needed.
                return true;
            }

            var windowManager = WindowManager.Instance;

            // 調整GUIを起動していない場合はダイアログを表示させる必要がないので、trueを返却
            if (!windowManager.HasManagedWindow(WindowManager.Types.RealTimeServoAdjustment)) {
                // Without a managed RealTimeServoAdjustment window there are no values to compare,
                // so no question is asked.
                return true;
            }

            // 全て一致している場合はダイアログを表示させる必要がないので、trueを返却
            if (((RealTimeGainAdjustmentWindow)windowManager.GetManagedWindow(WindowManager.Types.RealTimeServoAdjustment).ManagedWindow).IsAllSameRAMAndEEPROM()) {
                // The window registered for RealTimeServoAdjustment is cast to
                // RealTimeGainAdjustmentWindow. When all its RAM and EEPROM values agree, no
                // restart prompt is shown.
                return true;
            }

            // Only OK returns true; Cancel or closing the box returns false.
            if (MessageBoxResult.OK == MessageBox.Show(DEVICE_RESTART_CHECK_MESSAGE, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This instance field is initialized for each window before the constructor body runs, so
        /// the text is fixed for that window's lifetime.
        /// </summary>
        private readonly string DEVICE_RESTART_CHECK_MESSAGE = LanguageXmlSettings.getValue("commonHasNotUpdateDataDeviceRestartCheckMessage");
        #endregion
        /// <summary>
        /// Stays -1 unless it is assigned. SetCommunicationToDevice uses it together with
        /// WindowType() to find this window's managed entry.
        /// </summary>
        protected int serialNumber_ = -1;
        #region デバイスと通信中のウィンドウリストの取扱い

        /// <summary>
        /// デバイスと通信中と設定する
        /// </summary>
        protected void CommunicationToDeviceOn() {
            // Both wrappers funnel into SetCommunicationToDevice, so a window with no managed
            // entry is left unchanged.
            this.SetCommunicationToDevice(true);
        }

        /// <summary>
        ///  デバイスと通信中でないと設定する
        /// </summary>
        protected void CommunicationToDeviceOff() {
            this.SetCommunicationToDevice(false);
        }

        /// <summary>
        /// デバイスと通信中であるか設定する。
        /// </summary>
        /// <param name="isDuringCommunication">通信中であるか</param>
        private void SetCommunicationToDevice(bool isDuringCommunication) {
            // The entry is looked up by WindowType() and serialNumber_. When the lookup returns
            // null, the communication flag is not recorded anywhere.
            var status = WindowManager.Instance.GetManagedWindow(this.WindowType(), serialNumber_);
            if (status != null) {
                status.IsDuringCommunication = isDuringCommunication;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
