/*
 * Base for this application's windows. During initialization it finds a per-window visibility XML
 * file through a CommonMethods helper, applies the Hidden or Collapsed settings in it to the named
 * controls, and records each applied setting in a dictionary that is public to callers. The same
 * class shows task-modal message boxes through the Win32 MessageBoxW call, for USB errors among
 * others. GetMotorSettingInfo reads the motor selection and parameter values held in
 * GlobalVariableSet and turns them into a single device_motor_info XML element. Visibility is
 * applied once, from OnInitialized, after the base class has initialized.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// 内製ウィンドウの基本クラス
    /// </summary>
    public class WindowBase : Common.Mvvm.View.WindowBase
    {
        #region MessageBoxW 定数定義 

        // 参考：http://msdn.microsoft.com/ja-jp/library/cc410952.aspx

        // ボタンの種類、個数を指定
        protected const uint MB_OK = 0x00000000;        // 「OK」ボタン）
        /// <summary>
        /// Button flags occupy the low bits, so a button set can be ORed with one icon value and
        /// MB_TASKMODAL without the bits overlapping.
        /// </summary>
        protected const uint MB_OKCANCEL = 0x00000001;  // 「OK」と「CANCEL」ボタン
        /// <summary>
        /// MB_YESNO with MB_ICONQUESTION and MB_TASKMODAL ORed together gives 0x2024.
        /// </summary>
        protected const uint MB_YESNO = 0x00000004;     // 「はい」と「いいえ」

        // 表示アイコンを指定
        protected const uint MB_ICONERROR = 0x00000010;   // エラーマーク
        /// <summary>
        /// Icon values are codes, not separate bits: MB_ICONWARNING (0x30) is the two bits of
        /// MB_ICONERROR and MB_ICONQUESTION together, so pass only one icon per call.
        /// </summary>
        protected const uint MB_ICONQUESTION = 0x00000020;// 疑問符マーク
        protected const uint MB_ICONWARNING = 0x00000030; // 感嘆符マーク
        /// <summary>
        /// The 0x40 bit does not overlap any of the other icon values above.
        /// </summary>
        protected const uint MB_ICONINFORMATION = 0x00000040; //  i マーク

        // フラグ
        protected const uint MB_TASKMODAL = 0x00002000; // モーダルダイアログを表示（親ウインドウを非アクティブ化）

        // ユーザーボタンの戻り値を指定
        protected const int IDOK = 1;            // 「OK」がクリックされた場合の戻り値
        /// <summary>
        /// These are the values MessageBoxW returns, and ShowTaskModalMessage passes them to its
        /// caller unchanged.
        /// </summary>
        protected const int IDCANCEL = 2;        // 「CANCEL」がクリックされた場合の戻り値
        protected const int IDYES = 6;           // 「はい」がクリックされた場合の戻り値 
        protected const int IDNO = 7;            // 「いいえ」がクリックされた場合の戻り値 
        /// <summary>
        /// MessageBoxW returns 0 when the box cannot be shown, so a caller that tests only for IDOK
        /// or IDYES treats a failure as a refusal.
        /// </summary>
        protected const int IDERROR = 0;         // アプリケーション内でエラーが発生した場合の戻り値

        // デフォルトボタンを指定(1つ目のボタンがデフォルト）
        protected const int MB_DEFBUTTON1 = 0x000;
        /// <summary>
        /// The default-button value sits in bits 8–9, clear of the button, icon and task-modal
        /// bits.
        /// </summary>
        protected const int MB_DEFBUTTON2 = 0x100;
        protected const int MB_DEFBUTTON3 = 0x200;
        protected const int MB_DEFBUTTON4 = 0x300;

        #endregion

        #region Windowsメッセージボックス定義

        /// <summary>
        /// メッセージボックスを表示するAPI
        /// </summary>
        /// <remarks>
        /// .NET FrameworkのMessageBoxクラスは円滑な日本語表示が行うことができない。
        /// したがって、WindowsAPIのメッセージボックスを使う。
        /// </remarks>
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

        /// <summary>
        /// アプリケーション表示タイトル用文字列
        /// </summary>
        private static readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// USB使用状態異常用文字列
        /// </summary>
        private static readonly string USB_ACCESS_ERR = LanguageXmlSettings.getValue("commonUsbAccessError");
        #endregion

        /// <summary>
        /// コントロール可視管理用変数
        /// </summary>
        protected CommonMethods cm_ = new CommonMethods();

        /// <summary>
        /// Exposes the same dictionary that ReflectControlVisibility fills. Keys are the translated
        /// control names; values are the visibility read from the file, not the control's resulting
        /// visibility. It stays empty when the window's VIS type is Unknown or when the file is
        /// missing.
        /// </summary>
        public IDictionary<string, Visibility> NameToVisibility { get { return nameToVisibility_; } }

        /// <summary>
        /// コントロール可視設定管理用データ
        /// </summary>
        private Dictionary<string, Visibility> nameToVisibility_ = new Dictionary<string, Visibility>();

        #region メソッド
        /// <summary>
        /// 初期化時イベント
        /// </summary>
        /// <param name="e">イベント情報</param>
        protected override void OnInitialized(EventArgs e)
        {
            // The base initialization runs first, so the controls from XAML exist before they are
            // looked up by name below.
            base.OnInitialized(e);

            // Visibility settings are read only when the VIS file type is not NONE. A missing file
            // shows a message, closes the window once it has loaded and returns before any visibility is applied.
            if (cm_.getFileTypeVIS() != ResourceUtility.FileType.Unknown)
            {
                // This branch runs only when the type is not Unknown, so GetVisibilityFilePath
                // takes its else branch here.
                string filePath = GetVisibilityFilePath();
                if (!File.Exists(filePath))
                {
                    // The message is the localized error text, a line break, then the path, e.g.
                    // "<error text>\r\n./Visibilities/x.xml" on Windows.
                    string msg = string.Format("{0}{1}{2}", LanguageXmlSettings.getValue("visibilitySettingFileError"), Environment.NewLine, filePath);
                    System.Windows.MessageBox.Show(this, msg);
                    // The handler closes the window the first time Loaded is raised.
                    Loaded += (sender, args) => Close();
                    return;
                }
                // A file that exists is still read inside a catch-all, so bad content never stops
                // initialization.
                ReflectControlVisibility(filePath);
            }
        }

        /// <summary>
        /// Visibility設定ファイルパスを取得する
        /// </summary>
        /// <returns>呼び出しクラス名に紐づいたVisibility設定ファイルパス</returns>
        private string GetVisibilityFilePath()
        {
            // The helper returns a Uri, and ToString turns it into the path string that is checked
            // with File.Exists.
            string filePath;
            // ファイル種別が"EXE_V2"（汎用エディタ）の場合
            if (cm_.getFileTypeVIS() == ResourceUtility.FileType.Unknown)
            {
                // それに対応するVisibilityファイルを渡す
                filePath = cm_.getVisibilityFile("DUMMY", cm_.getFunction(), ResourceUtility.FileType.Unknown).ToString();
            }
            else
            {
                // This overload takes no arguments and leaves it to cm_ to work out the file for
                // this window.
                filePath = cm_.getVisibilityFile().ToString();
            }

            return filePath;
        }

        /// <summary>
        /// コントロール可視設定ファイルパスに記載の表示形式に
        /// 紐づくコントロールに指定の表示形式を反映する
        /// </summary>
        /// <param name="filePath">コントロール可視設定ファイルパス</param>
        private void ReflectControlVisibility(string filePath)
        {
            // Any failure (unreadable XML, a duplicate control name in the file) ends the loop
            // silently, and the nodes already handled keep their settings.
            try
            {
                // GetElementsByTagName returns every Control element at any depth, in document
                // order.
                XmlNodeList nodes = XmlDocuments.GetXmlDocument(filePath).GetElementsByTagName("Control");

                foreach (XmlNode node in nodes)
                {
                    // The translated name is used both to find the control and as the dictionary
                    // key.
                    string wpfFormElementName = LanguageXmlSettings.getTranslatedValue(node.Attributes["name"]);

                    FrameworkElement control = cm_.GetFwElementByName(this, wpfFormElementName);
                    // Nodes that name no control on this window are skipped and not recorded.
                    if (control != null)
                    {
                        // Visible is the fallback, so an unrecognized visibility text never
                        // changes the control, although it is still recorded as Visible.
                        Visibility visibility = System.Windows.Visibility.Visible;

                        // The match is exact and case-sensitive; "hidden" falls through to the
                        // Visible fallback.
                        switch (LanguageXmlSettings.getTranslatedValue(node.Attributes["visibility"]))
                        {
                            case "Hidden":
                                visibility = System.Windows.Visibility.Hidden;
                                break;
                            case "Visible":
                                visibility = System.Windows.Visibility.Visible;
                                break;
                            case "Collapsed":
                                visibility = System.Windows.Visibility.Collapsed;
                                break;
                        }

                        // コントロールのVisibilityが最大値ではない場合
                        if (control.Visibility < visibility)
                        {
                            // WPF orders Visible=0, Hidden=1, Collapsed=2, so the file can only
                            // hide more. A Hidden control set to Collapsed becomes Collapsed,
                            // while a Collapsed control set to Visible stays Collapsed.
                            control.Visibility = visibility;
                        }
                        //　コントロール名が英語の画面可視設定をディクショナリに追加
                        nameToVisibility_.Add(wpfFormElementName, visibility);
                    }
                }
            }
            catch (Exception)
            {
                // 本例外は開発者が正しく画面可視設定を行っていれば発生しないため、外に見せない。
                // 例外を投げるとアクチュエータモータ選択画面→アクチャエータかモータメイン画面のビルド遅延が起こるため、スルー。
            }
        }

        /// <summary>
        /// メッセージを表示して、ユーザー操作（ボタン等が押されるなど）を待つ。
        /// （WindowsのMessageBox.Showは日本語の文字列を指定すると、不完全な状態で表示する。よって、WindowsAPIのメッセージボックスを使う。）
        /// </summary>
        /// <param name="message">メッセージボックスに表示する文字列</param>
        /// <param name="title">メッセージボックスのタイトル</param>
        /// <param name="button">ボタンの種類。MessageBoxW 定数定義参照。「＋」で指定できます。（「MB_TASKMODAL」は常に付加されます）</param>
        /// <param name="icon">アイコン MessageBoxW 定数定義参照。「＋」で指定できます。</param>
        /// <returns>押されたボタン</returns>
        protected int ShowTaskModalMessage(string message, string title, uint button, uint icon)
        {
            // Handle is zero if the native window has not been created yet, and the box then has
            // no owner.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // With an owner handle the box is placed over this window; task-modal mode disables
            // the thread's other top-level windows while it is open.
            IntPtr hWnd = helper.Handle;

            // MB_TASKMODAL is always ORed in, so callers pass only buttons and one icon, and the
            // result is one of the ID constants above.
            return MessageBoxW(hWnd, message, title, MB_TASKMODAL | button | icon);
        }


        /// <summary>
        /// USBアクセスエラーメッセージを表示する
        /// </summary>
        protected void ShowUsbAccessErrorMessage()
        {
            // ModalなメッセージボックスでOKボタンのみ
            ShowTaskModalMessage(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MB_OK, MB_ICONERROR);
        }

        /// <summary>
        /// USBからの切断エラーメッセージを表示する
        /// </summary>
        protected void ShowUsbCloseReasonMessage(Usb.USBCloseReason reason)
        {
            // 通信確立系から切り替えた場合
            string caption = USB_ACCESS_ERR;
            // DifferentSeries is the only reason with its own text; every other reason shows the
            // general USB access error.
            if (reason == Usb.USBCloseReason.DifferentSeries)
            {
                // Modelが異なる場合
                caption = LanguageXmlSettings.getValue("commonDifferentSeriesError");
            }

            // ModalなメッセージボックスでOKボタンのみ
            ShowTaskModalMessage(caption, COMMON_DIALOGTITLE, MB_OK, MB_ICONERROR);
        }

        /// <summary>
        /// モータ選択画面及び制御画面で選択したモータ種別情報をXML形式にて返却する。
        /// </summary>
        /// <returns>XML形式のモータ種別情報</returns>
        public string GetMotorSettingInfo()
        {
            // グローバル変数を格納する辞書
            GlobalVariableSet global = GlobalVariableSet.Instance;

            #region モータ選択時に選択される項目値
            // シリーズ選択値
            string series = global.GetValue(GlobalVariableSet.GlobalKeys.CSeries) as string;
            // サブシリーズ選択値
            string subSeries = global.GetValue(GlobalVariableSet.GlobalKeys.CSubSeries) as string;
            // 機能選択値
            string function = global.GetValue(GlobalVariableSet.GlobalKeys.CFunction) as string;
            // シリーズVer選択値
            string seriesVer = global.GetValue(GlobalVariableSet.GlobalKeys.CSeriesVersion) as string;
            // 定格容量選択値
            string capacity = global.GetValue(GlobalVariableSet.GlobalKeys.RatingCapacity) as string;
            // 定格電圧選択値
            string voltage = global.GetValue(GlobalVariableSet.GlobalKeys.RatingVoltage) as string;
            // 定格種別値
            string powerType = global.GetValue(GlobalVariableSet.GlobalKeys.RatingPowerType) as string;
            // モータ番号
            string motorId = global.GetValue(GlobalVariableSet.GlobalKeys.MotorID) as string;
            // The `as string` cast gives null for any non-string value, so only the exact string
            // "1" marks a special motor.
            if ("1" == global.GetValue(GlobalVariableSet.GlobalKeys.IsSpecialMotor) as string)
            {
                // A special motor always reports motor_no 19999, whatever MotorID holds.
                motorId = "19999";
            }
            // モータ機器区分
            string classification = global.GetValue(GlobalVariableSet.GlobalKeys.MotorDetails) as string;
            // SJ NO(新規シリーズのみ存在)
            string sjNo = global.GetValue(GlobalVariableSet.GlobalKeys.SJno) as string;
            // モータ形式通称
            string motorType = global.GetValue(GlobalVariableSet.GlobalKeys.MotorType) as string;
            #endregion

            #region モータ制御画面上でのみ選択可能な項目値
            // エンコーダ数値
            string encoderVal = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P001);
            // エンコーダ分解能値
            string encoderResolution = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P061);
            // エンコーダ入力方向
            string encoderInputDirection = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P066);
            // スケール分解能
            string scaleResolution = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P062);
            // スケールピッチ
            string scalePitch = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P063);
            // スケールピッチ/パルス
            string scalePitchPerPulse = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P064);
            // 磁極センサ設置半径
            string scaleSetRadius = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P065);
            // モータ最高回転速度
            string motorMaxSpeed = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P013);
            // 磁極センサタイプ
            string poleSensor = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P002);
            // 磁極センサ相対角度
            string poleSensorOffset = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P069);
            #endregion

            // シリーズ選択値
            if (!string.IsNullOrEmpty(series)) { series = string.Format("series_en=\"{0}\" ", series); }
            // サブシリーズ選択値
            if (!string.IsNullOrEmpty(subSeries)) { subSeries = string.Format("sub_series_en=\"{0}\" ", subSeries); }
            // 機能選択値
            if (!string.IsNullOrEmpty(function)) { function = string.Format("function=\"{0}\" ", function); }
            // シリーズVer選択値
            if (!string.IsNullOrEmpty(seriesVer)) { seriesVer = string.Format("series_version=\"{0}\" ", seriesVer); }
            // 定格容量選択値
            if (!string.IsNullOrEmpty(capacity)) { capacity = string.Format("capacity=\"{0}\" ", capacity); }
            // 定格電圧選択値
            if (!string.IsNullOrEmpty(voltage)) { voltage = string.Format("voltage=\"{0}\" ", voltage); }
            // 定格種別値
            if (!string.IsNullOrEmpty(powerType)) { powerType = string.Format("power_type=\"{0}\" ", powerType); }
            // モータ番号
            if (!string.IsNullOrEmpty(motorId)) { motorId = string.Format("motor_no=\"{0}\" ", motorId); }
            // モータ機器区分
            if (!string.IsNullOrEmpty(classification)) { classification = string.Format("classification=\"{0}\" ", classification); }
            // SJ NO(新規シリーズのみ存在)
            if (!string.IsNullOrEmpty(sjNo)) { sjNo = string.Format("sj_no=\"{0}\" ", sjNo); }
            // モータ形式通称
            if (!string.IsNullOrEmpty(motorType)) { motorType = string.Format("motor_type=\"{0}\" ", XmlDocuments.ReplaceXmlString(motorType)); }
            // エンコーダ数値
            if (!string.IsNullOrEmpty(encoderVal)) { encoderVal = string.Format("encoder_val=\"{0}\" ", encoderVal); }
            // エンコーダ分解能値
            if (!string.IsNullOrEmpty(encoderResolution)) { encoderResolution = string.Format("encoder_resolution=\"{0}\" ", encoderResolution); }
            // エンコーダ入力方向
            if (!string.IsNullOrEmpty(encoderInputDirection)) { encoderInputDirection = string.Format("encoder_input_direction=\"{0}\" ", encoderInputDirection); }
            // スケール分解能
            if (!string.IsNullOrEmpty(scaleResolution)) { scaleResolution = string.Format("scale_resolution=\"{0}\" ", scaleResolution); }
            // スケールピッチ
            if (!string.IsNullOrEmpty(scalePitch)) { scalePitch = string.Format("scale_pitch=\"{0}\" ", scalePitch); }
            // スケールピッチ/パルス
            if (!string.IsNullOrEmpty(scalePitchPerPulse)) { scalePitchPerPulse = string.Format("scale_pitch_per_pulse=\"{0}\" ", scalePitchPerPulse); }
            // 磁極センサ設置半径
            if (!string.IsNullOrEmpty(scaleSetRadius)) { scaleSetRadius = string.Format("scale_set_radius=\"{0}\" ", scaleSetRadius); }
            // モータ最高回転速度
            if (!string.IsNullOrEmpty(motorMaxSpeed)) { motorMaxSpeed = string.Format("motor_max_speed=\"{0}\" ", motorMaxSpeed); }
            // 磁極センサタイプ
            if (!string.IsNullOrEmpty(poleSensor)) { poleSensor = string.Format("pole_sensor=\"{0}\" ", poleSensor); }
            // 磁極センサ相対角度
            if (!string.IsNullOrEmpty(poleSensorOffset)) { poleSensorOffset = string.Format("pole_sensor_offset=\"{0}\" ", poleSensorOffset); }

            // Null or empty values add nothing, because string concatenation treats null as empty,
            // and every other value ends in a space. With only series "A" set the result is
            // <device_motor_info series_en="A" />. Attribute order is fixed by this expression.
            return "<device_motor_info " + series + subSeries + function + seriesVer + capacity + voltage + powerType + motorId + classification + sjNo + motorType +
                   encoderVal + encoderResolution + encoderInputDirection + scaleResolution + scalePitch + scalePitchPerPulse + scaleSetRadius + motorMaxSpeed + poleSensor + poleSensorOffset + "/>";
        }
        #endregion
    }
}
