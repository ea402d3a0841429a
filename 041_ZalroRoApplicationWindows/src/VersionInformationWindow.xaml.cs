/*
 * Shows the version dialog: software name, encoder name, application version, release date and
 * data versions. The constructor fills the text blocks and adds the latest data version to the
 * list, and the Loaded handler appends every detailed version after it. Only one instance is kept:
 * the constructor activates an existing one and closes the new one, and Show does nothing while
 * another exists. The overrides supply the dataset, extension key, visibility file and resource
 * file types that WindowBase declares.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Merge;
using ResourceUtility = ZalroRo.Application.Windows.ResourceUtility;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// VersionInformationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionInformationWindow : WindowBase
    {
        /// <summary>
        /// IPU仕様標準
        /// </summary>
        private readonly string IPU_SPECIFICATION = LanguageXmlSettings.getValue("ipuSpecification");

        /// <summary>
        /// IPU標準
        /// </summary>
        private readonly string IPU_SERIAL_INCREMENTAL = LanguageXmlSettings.getValue("ipuSerialIncremental");

        /// <summary>
        /// IPU(アブソ通信) 2回転
        /// </summary>
        private readonly string IPU_SERIAL_ABSOLUTE_2 = LanguageXmlSettings.getValue("ipuSerialAbsolute_2");

        /// <summary>
        /// IPU(アブソ通信) 32回転
        /// </summary>
        private readonly string IPU_SERIAL_ABSOLUTE_3 = LanguageXmlSettings.getValue("ipuSerialAbsolute_3");

        /// <summary>
        /// IPU(直動) 100回転
        /// </summary>
        private readonly string IPU_SERIAL_STRAIGHT_ACTUATOR = LanguageXmlSettings.getValue("ipuSerialStraightActuator");

        /// <summary>
        /// バージョン情報
        /// </summary>
        private readonly string VERSION_INFO = LanguageXmlSettings.getValue("versionInfomation");

        /// <summary>
        /// バージョン情報ウィンドウのコンストラクタ
        /// </summary>
        public VersionInformationWindow()
        {
            // When another instance already exists, it is brought to the front and this one closes
            // itself without InitializeComponent, so none of the controls below are filled.
            WindowBase window = GetWindowByType(typeof(VersionInformationWindow), this);
            if (window != null)
            {
                window.Activate();
                this.Close();
            }
            else
            {
                this.InitializeComponent();

                // データセットを取得
                GlobalVariableSet gvSet = GlobalVariableSet.Instance;

                this.softwareNameTextBlock.Text = this.SoftwareName;
                // Three outcomes: key absent shows the "encoderName" text; key present with a
                // string equal to any of the four serial names shows IPU_SPECIFICATION; any other
                // value, or a non-string value, leaves the text block as InitializeComponent set
                // it.
                if (gvSet.Contains(GlobalVariableSet.GlobalKeys.ENCODER_SPECIFICATION))
                {
                    if (gvSet.GetValueType(GlobalVariableSet.GlobalKeys.ENCODER_SPECIFICATION) == typeof(string))
                    {
                        string name = gvSet.GetValue(GlobalVariableSet.GlobalKeys.ENCODER_SPECIFICATION) as string;
                        // Comparison is ordinary string equality against the localized names, so
                        // case or spacing differences do not match.
                        if (name == IPU_SERIAL_INCREMENTAL
                         || name == IPU_SERIAL_ABSOLUTE_2
                         || name == IPU_SERIAL_ABSOLUTE_3
                         || name == IPU_SERIAL_STRAIGHT_ACTUATOR)
                        {
                            this.encoderNameTextBlock.Text = IPU_SPECIFICATION;
                        }
                    }
                }
                else
                {
                    this.encoderNameTextBlock.Text = LanguageXmlSettings.getValue("encoderName");
                }

                var ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                this.versionInfomationTextBlock.Text = String.Format(this.VERSION_INFO, ver.Major, ver.Minor, ver.Build);

                // The release date text comes from the project resources, not from the assembly.
                this.dataInfomationTextBlock.Text = Windows.Properties.Resources.ReleaseDate;

                // データバージョンを取得
                string sv = ManageXml.getLatestVersion();
                // This latest-version entry is the first list item; Loaded adds the detailed
                // versions after it.
                dataVersionInfomationListBox.Items.Add(sv);
            }
        }

        /// <summary>
        /// 画面データセットを生成
        /// </summary>
        protected override DataSet CreateDataSetInstance()
        {
            // Each window supplies its own dataset type; this one has no data to initialize or
            // react to, so the other dataset overrides do nothing.
            return new VersionInformationDataSet();
        }

        /// <summary>
        /// 画面データセットの初期化
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            // なし
        }

        /// <summary>
        /// データ変更時の処理
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgVar">変更された変数</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // なし
        }

        /// <summary>
        /// コントロール変更時の処理
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgCtrl">変更されたコントロール</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
            // なし
        }

        /// <summary>
        /// 拡張ウィンドウのキーを取得
        /// </summary>
        /// <returns>拡張ウィンドウのキー</returns>
        protected override string getExtWindowKey()
        {
            return "extCharForVersion";
        }


        /// <summary>
        /// サブウィンドウ情報のファイルパス
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                // Relative path to the visibility definition for this window's controls.
                return new Uri("./Visibilities/VersionInfomationWindowVisibility.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// リソースファイルオープンの切り替えキーを取得
        /// </summary>
        /// <returns>ファイルオープンの切り替えキー</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUIリソースファイルの種類を取得
        /// </summary>
        /// <returns>GUIリソースファイルの種類</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// DATリソースファイルの種類を取得
        /// </summary>
        /// <returns>DATリソースファイルの種類</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// VISリソースファイルの種類を取得
        /// </summary>
        /// <returns>VISリソースファイルの種類</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // VIS is the only resource type with a specific value; GUI, DAT and STD all return
            // Unknown.
            return ResourceUtility.FileType.VIS_Version;
        }

        /// <summary>
        /// STDリソースファイルの種類を取得
        /// </summary>
        /// <returns>STDリソースファイルの種類</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// Declared with new, so this check runs only when Show is called through a
        /// VersionInformationWindow reference; a call through a WindowBase or Window reference goes
        /// straight to the base Show.
        /// </summary>
        public new void Show()
        {
            // 他のサブウィンドウが情報表示していないことを確認
            if (GetWindowByType(typeof(VersionInformationWindow), this) == null)
            {
                base.Show();
            }
        }

        /// <summary>
        /// The dialog's button only closes the window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Windowのロードイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // 詳細バージョン情報の読み込み
            List<string> sv = ManageXml.GetAllVersionsSP();
            // An empty list leaves only the latest-version entry from the constructor.
            if (sv.Count != 0)
            {
                string re;

                foreach (string each in sv)
                {
                        // Each detailed version is shown in brackets; for example "1.2" becomes
                        // "[1.2]".
                        re = "[" + each + "]";
                        dataVersionInfomationListBox.Items.Add(re);

                        // With the constructor's entry first, the count reaches 2 on the first
                        // detailed version; the list is laid out then and its height fixed as
                        // MaxHeight, so later items do not make it taller.
                        if (dataVersionInfomationListBox.Items.Count == 2)
                        {
                            dataVersionInfomationListBox.UpdateLayout();
                            double height = dataVersionInfomationListBox.ActualHeight;
                            dataVersionInfomationListBox.MaxHeight = height;
                        }
                    }
                }
            }
    }


}
