/*
 * Backs the motor/encoder selection screen as a single shared instance. ReadSettingFile loads a
 * settings file and fills three fixed motor slots (caption, tooltip, image) plus an encoder list,
 * with text passed through LanguageXmlSettings.getTranslatedValue. The setters allow at most one
 * of the three motor flags to be true. LoadAppconfig and SaveAppconfig restore and persist the
 * motor flags, the chosen encoder number and the culture. Because LoadAppconfig looks the encoder
 * up in EncoderList, ReadSettingFile has to run first for that lookup to match.
 * SetMotorAndEncoderSetting turns the current choice into fixed string codes in GlobalVariableSet.
 * RebootApplication starts a new process with a /LANG argument.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.SelectMotorEncoderFile;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Media.Imaging;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// モーターエンコーダ選択機能 のModel
    /// </summary>
    public class SelectMotorEncoderModel : ModelBase
    {
        #region メンバ変数

        /// <summary> ログイベントID </summary>
        private const int LOG_EVENT_ID = 10715;

        /// <summary> Xml モーター画像ノード名称 </summary>
        private const string XML_MOTOR_IMAGE_NODE = "MotorImage";

        /// <summary> Xml モーターボタンノード名称 </summary>
        private const string XML_MOTOR_BUTTON_NODE = "MotorButton";

        /// <summary> Xml エンコーダボタンノード名称 </summary>
        private const string XML_ENCODER_BUTTON_NODE = "EncoderButton";

        /// <summary> Xml Noの属性名称 </summary>
        private const string XML_NO_ATTRIBUTE = "no";

        /// <summary> Xml Pathの属性名称 </summary>
        private const string XML_PATH_ATTRIBUTE = "path";

        /// <summary> Xml Captionの属性名称 </summary>
        private const string XML_CAPTION_ATTRIBUTE = "caption";

        /// <summary> Xml Tooltipの属性名称 </summary>
        private const string XML_TOOLTIP_ATTRIBUTE = "tooltip";

        /// <summary> Xml IsSelectedの属性名称 </summary>
        private const string XML_IS_SELECTED_ATTRIBUTE = "is_selected";

        /// <summary> 画像なし時の画像ファイルパス </summary>
        private const string NO_IMAGE_PATH = "noImage.png";

        #region enum

        /// <summary> モーター方式定数 </summary>
        private const string ROTARY_MOTOR = "ROTARY";

        /// <summary> モーター方式定数 </summary>
        private const string TAU_DISC_MOTOR = "DISC";

        /// <summary> モーター方式定数 </summary>
        private const string TAU_LINEAR_MOTOR = "LINEAR";

        /// <summary> エンコーダ定数 </summary>
        private const string STANDARD_ENCODER = "STANDARD";

        /// <summary> エンコーダ定数 </summary>
        private const string IPU_ENCODER = "IPU";

        #endregion

        /// <summary> インスタンス </summary>
        private static SelectMotorEncoderModel instance_ = new SelectMotorEncoderModel();

        /// <summary>
        /// LanguageSelectedIndexから現在カルチャを判断するための辞書keyがindexでvalueがカルチャの辞書
        /// </summary>
        private static Dictionary<int, string> languageindexDictionary
            = new Dictionary<int, string>() { { 0, "en-US" }, { 1, "ja-JP" } };

        /// <summary> モーターのツールチップ </summary>
        private string motorToolTip1_;

        /// <summary> モーターのツールチップ </summary>
        private string motorToolTip2_;

        /// <summary> モーターのツールチップ </summary>
        private string motorToolTip3_;

        /// <summary> モーターのボタンテキスト </summary>
        private string motorText1_ = "";

        /// <summary> モーターのボタンテキスト </summary>
        private string motorText2_ = "";

        /// <summary> モーターのボタンテキスト </summary>
        private string motorText3_ = "";

        /// <summary> モーターの選択状態 </summary>
        private bool isMotorSelected1_;

        /// <summary> モーターの選択状態 </summary>
        private bool isMotorSelected2_;

        /// <summary> モーターの選択状態 </summary>
        private bool isMotorSelected3_;

        /// <summary> モーターのイメージ情報 </summary>
        private BitmapSource motorImage1_ = LoadBitmapSource(NO_IMAGE_PATH);

        /// <summary> モーターのイメージ情報 </summary>
        private BitmapSource motorImage2_ = LoadBitmapSource(NO_IMAGE_PATH);

        /// <summary> モーターのイメージ情報 </summary>
        private BitmapSource motorImage3_ = LoadBitmapSource(NO_IMAGE_PATH);

        /// <summary> エンコーダのリスト情報 </summary>
        private List<EncoderViewItem> encoderList_ = new List<EncoderViewItem>();

        /// <summary> 選択中のエンコーダ </summary>
        private EncoderViewItem selectedEncoder_;

        /// <summary> システム情報ファイル名 </summary>
        private string visibilityFilePath;

        /// <summary> The cuerrent culture and the list index </summary>
        private int currentCulture_;

        /// <summary> The language changed selected list index </summary>
        private int languageSelectedIndex_;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private SelectMotorEncoderModel()
        {
            // 現在のカルチャからリストのインデックスを決定する
            string culture = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.Language) as string;
            // The Language global is read with "as string", so a non-string or any culture other
            // than the two listed leaves CurrentCulture at 0, the same index as en-US.
            if (culture == "en-US")
            {
                CurrentCulture = 0;
            }
            else if (culture == "ja-JP")
            {
                CurrentCulture = 1;
            }
        }

        /// <summary>
        /// インスタンスの取得及び生成
        /// </summary>
        /// <returns>SelectMotorEncoderModelのインスタンス</returns>
        public static SelectMotorEncoderModel Instance
        {
            get
            {
                // The instance is created by the static field initializer when the class is first
                // used. That initializer also runs the motor image field initializers, which load
                // image files.
                return instance_;
            }

            set
            {
                // Replacing the instance affects every caller of Instance from then on.
                instance_ = value;
            }
        }

        /// <summary>
        /// モーターのボタンテキスト
        /// </summary>
        public string MotorText1
        {
            get { return motorText1_; }
            set 
            { 
                motorText1_ = value;
                RaisePropertyChanged(() => this.MotorText1);
            }
        }

        /// <summary>
        /// モーターのボタンテキスト
        /// </summary>
        public string MotorText2
        {
            get { return motorText2_; }
            set
            {
                motorText2_ = value;
                RaisePropertyChanged(() => this.MotorText2);
            }
        }

        /// <summary>
        /// モーターのボタンテキスト
        /// </summary>
        public string MotorText3
        {
            get { return motorText3_; }
            set
            {
                motorText3_ = value;
                RaisePropertyChanged(() => this.MotorText3);
            }
        }

        /// <summary>
        /// モーターのツールチップ
        /// </summary>
        public string MotorToolTip1
        {
            get { return motorToolTip1_; }
            set
            {
                motorToolTip1_ = value;
                RaisePropertyChanged(() => this.MotorToolTip1);
            }
        }

        /// <summary>
        /// モーターのツールチップ
        /// </summary>
        public string MotorToolTip2
        {
            get { return motorToolTip2_; }
            set
            {
                motorToolTip2_ = value;
                RaisePropertyChanged(() => this.MotorToolTip2);
            }
        }

        /// <summary>
        /// モーターのツールチップ
        /// </summary>
        public string MotorToolTip3
        {
            get { return motorToolTip3_; }
            set
            {
                motorToolTip3_ = value;
                RaisePropertyChanged(() => this.MotorToolTip3);
            }
        }

        /// <summary>
        /// エンコーダのリスト情報
        /// </summary>
        public List<EncoderViewItem> EncoderList
        {
            get { return encoderList_; }
            set
            {
                encoderList_ = value;
                RaisePropertyChanged(() => this.EncoderList);
            }
        }

        /// <summary>
        /// 選択中のエンコーダ
        /// </summary>
        public EncoderViewItem SelectedEncoder
        {
            get { return selectedEncoder_; }
            set
            {
                selectedEncoder_ = value;
                RaisePropertyChanged(() => this.SelectedEncoder);
            }
        }

        /// <summary>
        /// モーターの選択状態
        /// </summary>
        public bool IsMotorSelected1
        {
            get { return isMotorSelected1_; }
            set
            {
                isMotorSelected1_ = value;
                RaisePropertyChanged(() => this.IsMotorSelected1);
                // Setting this flag to true clears the other two through their setters, so each
                // raises PropertyChanged. Their false values trigger no further clearing, so the
                // recursion stops. Setting false clears only this flag, so all three can end up
                // false.
                if (isMotorSelected1_)
                {
                    IsMotorSelected2 = IsMotorSelected3 = false;
                }
            }
        }

        /// <summary>
        /// モーターの選択状態
        /// </summary>
        public bool IsMotorSelected2
        {
            get { return isMotorSelected2_; }
            set
            {
                isMotorSelected2_ = value;
                RaisePropertyChanged(() => this.IsMotorSelected2);
                // Example: if slot 1 is true and slot 2 is set to true, slots 1 and 3 both become
                // false.
                if (isMotorSelected2_)
                {
                    IsMotorSelected1 = IsMotorSelected3 = false;
                }
            }
        }

        /// <summary>
        /// モーターの選択状態
        /// </summary>
        public bool IsMotorSelected3
        {
            get { return isMotorSelected3_; }
            set
            {
                isMotorSelected3_ = value;
                RaisePropertyChanged(() => this.IsMotorSelected3);
                // Same rule as the other two slots: a true here makes this the only selected
                // motor.
                if (isMotorSelected3_)
                {
                    IsMotorSelected1 = IsMotorSelected2 = false;
                }
            }
        }

        /// <summary>
        /// モーターのイメージ情報
        /// </summary>
        public BitmapSource MotorImage1
        {
            get { return motorImage1_; }
            set
            {
                motorImage1_ = value;
                RaisePropertyChanged(() => this.MotorImage1);
            }
        }

        /// <summary>
        /// モーターのイメージ情報
        /// </summary>
        public BitmapSource MotorImage2
        {
            get { return motorImage2_; }
            set
            {
                motorImage2_ = value;
                RaisePropertyChanged(() => this.MotorImage2);
            }
        }

        /// <summary>
        /// モーターのイメージ情報
        /// </summary>
        public BitmapSource MotorImage3
        {
            get { return motorImage3_; }
            set
            {
                motorImage3_ = value;
                RaisePropertyChanged(() => this.MotorImage3);
            }
        }

        /// <summary>
        /// システム情報ファイル名を取得します
        /// </summary>
        public string VisibilityFilePath
        {
            get { return visibilityFilePath; }
            set
            {
                visibilityFilePath = value;
                RaisePropertyChanged(() => this.VisibilityFilePath);
            }
        }

        /// <summary>
        /// Gets or sets the cuerrent culture and the list index.
        /// </summary>
        /// <value>
        /// The current culture.
        /// </value>
        public int CurrentCulture
        {
            get { return currentCulture_; }
            // No PropertyChanged is raised, so bindings see a new value only when they read it
            // again.
            set { currentCulture_ = value; }
        }

        /// <summary>
        /// Gets or sets the language changed seleacted list index.
        /// </summary>
        /// <value>
        /// The language seleacted list index.
        /// </value>
        public int LanguageSelectedIndex
        {
            get { return languageSelectedIndex_; }
            set
            {
                // indexが変わったら
                languageSelectedIndex_ = value;
                // SaveAppconfig and RebootApplication use this index as a key into
                // languageindexDictionary. Only 0 (en-US) and 1 (ja-JP) exist, so any other value
                // makes those calls throw KeyNotFoundException.
                RaisePropertyChanged(() => this.LanguageSelectedIndex);
            }
        }

        /// <summary>
        /// GUI仮想パスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_SelectMotorEncoder;
        }

        /// <summary>
        /// VIS仮想パスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_SelectMotorEncoder;
        }

        /// <summary>
        /// 機能区分を取得
        /// </summary>
        /// <returns>機能区分</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// 設定ファイルを検索する。
        /// </summary>
        /// <returns>true：設定ファイルが見つかった false：見つからなかった</returns>
        public bool ReadSettingFile()
        {
            // 設定ファイルを検索する
            return ReadSettingFile(this.getSettingsFile());
        }

        /// <summary>
        /// GUI仮想パス、VIS仮想パスの取得
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // システム情報ファイル名を取得する。
            VisibilityFilePath = this.getVisibilityFile().ToString();
        }

        /// <summary>
        /// 指定した画像ファイル名の画像を読み込む
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>画像</returns>
        private static BitmapSource LoadBitmapSource(string fileName)
        {
            // Image paths are resolved under the entry assembly's folder joined with the relative
            // image path from GlobalVariableSet.
            string directoryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string webUIcommonAccess = System.IO.Path.Combine(directoryPath, GlobalVariableSet.getImageRelativePath());

            // ファイルパスの取得
            string filePath = Path.Combine(webUIcommonAccess, fileName);
            
            // ファイルが存在するかチェック
            if (!File.Exists(filePath))
            {
                // A missing file is replaced by noImage.png from the same image folder.
                filePath = Path.Combine(webUIcommonAccess, NO_IMAGE_PATH);
            }

            // 画像の読み込み
            BitmapSource src = null;

            try
            {
                // All bytes are read first, so the file is closed before the image is decoded.
                src = BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(filePath)));
            }
            catch
            {
                // 読み込みに失敗した場合は画像なし用の画像を読み込む
                try
                {
                    // This second try uses NO_IMAGE_PATH as a relative path, so it resolves
                    // against the process's current directory, not the image folder.
                    src =  BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(NO_IMAGE_PATH)));
                }
                catch
                {
                    // 画像なし用の画像もなかったら諦める
                    src = null;
                }
            }

            // null is returned when both attempts fail.
            return src;
        }

        /// <summary>
        /// 指定したファイル名の設定ファイルを検索する。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>true：設定ファイルが見つかった false：見つからなかった</returns>
        private bool ReadSettingFile(string filePath)
        {
            bool result = false;

            // Any exception here, such as a missing or unreadable file or fewer than three motors,
            // is logged and the method returns false. Properties set before the failure keep their
            // new values.
            try
            {
                // 設定ファイル読み込み
                SelectMotorEncoderData data = FileOperation.Load<SelectMotorEncoderData>(filePath);

                // 設定ファイルからデータバインド用の情報を取得
                this.ReflectMotorSetting(data.Motors);
                // Motors are applied before encoders, so an encoder failure still leaves the motor
                // slots updated.
                this.ReflectEncoderSetting(data.Encoders);
                
                result = data != null;
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            // true only when loading and both reflect steps finished without throwing.
            return result;
        }

        /// <summary>
        /// モーター選択状態をデータバインドの状態に反映する処理
        /// </summary>
        /// <param name="motors">モーター一覧</param>
        private void ReflectMotorSetting(MotorList motors)
        {
            // Slots are filled by list position, not by No. At least three motors are needed, or
            // index 2 throws; entries beyond the third are ignored.
            List<Motor> motorList = motors.DataList;

            Motor motor1 = motorList[0];
            Button motor1Button = motor1.Button;
            // The caption and tooltip values are passed through the language lookup before they
            // are bound.
            this.MotorText1 = LanguageXmlSettings.getTranslatedValue(motor1Button.Caption);
            this.MotorToolTip1 = LanguageXmlSettings.getTranslatedValue(motor1Button.Tooltip);
            // The image path is a file name under the image folder; a missing file falls back to
            // noImage.png.
            this.MotorImage1 = LoadBitmapSource(motor1.Image.Path);

            Motor motor2 = motorList[1];
            Button motor2Button = motor2.Button;
            this.MotorText2 = LanguageXmlSettings.getTranslatedValue(motor2Button.Caption);
            this.MotorToolTip2 = LanguageXmlSettings.getTranslatedValue(motor2Button.Tooltip);
            this.MotorImage2 = LoadBitmapSource(motor2.Image.Path);
            
            Motor motor3 = motorList[2];
            Button motor3Button = motor3.Button;
            this.MotorText3 = LanguageXmlSettings.getTranslatedValue(motor3Button.Caption);
            this.MotorToolTip3 = LanguageXmlSettings.getTranslatedValue(motor3Button.Tooltip);
            this.MotorImage3 = LoadBitmapSource(motor3.Image.Path);
            
            // FindIndex returns the position whose No equals InitSelectNo. No match (-1), or a
            // position above 2, hits default and leaves the motor selection as it was. A match at
            // position 1, for example, sets IsMotorSelected2, which clears slots 1 and 3.
            switch (motorList.FindIndex(m => m.No == motors.InitSelectNo))
            {
                default:
                    return;
                case 0:
                    this.IsMotorSelected1 = true;
                    return;
                case 1:
                    this.IsMotorSelected2 = true;
                    return;
                case 2:
                    this.IsMotorSelected3 = true;
                    return;
            }
        }

        /// <summary>
        /// エンコーダ選択状態をデータバインドの状態に反映する処理
        /// </summary>
        /// <param name="encoders">エンコーダ一覧</param>
        private void ReflectEncoderSetting(EncoderList encoders)
        {
            // The same List instance is cleared and refilled. Since List raises no change events,
            // the PropertyChanged at the end is what makes bindings read it again.
            this.EncoderList.Clear();
            foreach (Encoder encoder in encoders.DataList)
            {
                EncoderViewItem encVI = new EncoderViewItem();

                // エンコーダのボタンテキスト情報を格納する
                Button encoderButton = encoder.Button;
                encVI.Caption = LanguageXmlSettings.getTranslatedValue(encoderButton.Caption);
                encVI.Tooltip = LanguageXmlSettings.getTranslatedValue(encoderButton.Tooltip);
                encVI.No = encoder.No;
                // The file's Kind value is cast straight to EncoderKinds; no check is made that it
                // is a defined member.
                encVI.Kind = (EncoderKinds)encoder.Kind;

                this.EncoderList.Add(encVI);

                // If several encoders share InitSelectNo, the last one wins. If none match,
                // SelectedEncoder keeps its previous item, which may not be in the new list.
                if (encoder.No == encoders.InitSelectNo)
                {
                    this.SelectedEncoder = encVI;
                }
            }

            RaisePropertyChanged(() => this.EncoderList);
        }

        /// <summary>
        /// モーターとエンコーダの選択状態をグローバル変数に設定します。
        /// </summary>
        public bool SetMotorAndEncoderSetting()
        {
            bool result = true;

            GlobalVariableSet globalSet = GlobalVariableSet.Instance;

            string selectedMotorCaption = "";
            string selectedMotorNo = "";
            // The slot position alone picks the code: slot 1 is ROTARY, slot 2 DISC, slot 3
            // LINEAR, whatever the file's captions say.
            if (isMotorSelected1_)
            {
                selectedMotorNo = ROTARY_MOTOR;
                selectedMotorCaption = this.MotorText1;
            }
            else if (isMotorSelected2_)
            {
                selectedMotorNo = TAU_DISC_MOTOR;
                selectedMotorCaption = this.MotorText2;
            }
            else if (isMotorSelected3_)
            {
                selectedMotorNo = TAU_LINEAR_MOTOR;
                selectedMotorCaption = this.MotorText3;
            }
            else
            {
                // With no motor selected the result is false, but empty strings are still written
                // to both motor globals.
                result = false;
            }

            globalSet.SetValue(GlobalVariableSet.GlobalKeys.MotorKind, selectedMotorNo);
            globalSet.SetValue(GlobalVariableSet.GlobalKeys.MotorName, selectedMotorCaption);

            string selectedEncoderNo = "";
            string selectedEncoderCaption = "";

            // Nullable, so that having no encoder selected falls to the default case.
            EncoderKinds? kind = null;
            if (selectedEncoder_ != null)
            {
                kind = selectedEncoder_.Kind;
                selectedEncoderCaption = this.SelectedEncoder.Caption;
            }

            // Example: SerialABS gives "IPU"; None or Pulse give "STANDARD"; null or any other
            // kind leaves the code empty and makes the result false.
            switch (kind)
            {
                case EncoderKinds.None:
                case EncoderKinds.Pulse:
                    selectedEncoderNo = STANDARD_ENCODER;
                    break;

                case EncoderKinds.SerialABS:
                    selectedEncoderNo = IPU_ENCODER;
                    break;

                default:
                    result = false;
                    break;
            }

            globalSet.SetValue(GlobalVariableSet.GlobalKeys.EncoderKind, selectedEncoderNo);
            globalSet.SetValue(GlobalVariableSet.GlobalKeys.EncoderType, selectedEncoderCaption);

            // パルスエンコーダ以外が選択されているかを設定します。
            globalSet.SetValue(GlobalVariableSet.GlobalKeys.AxisFineTune, kind != EncoderKinds.Pulse);

            // The result is false when either the motor or the encoder is missing. All globals are
            // written either way, and AxisFineTune is true even for a null kind, since null is not
            // Pulse.
            return result;
        }

        /// <summary>
        /// ウィンドウタイトルを決定する
        /// </summary>
        /// <returns>ウィンドウタイトル</returns>
        public string DecideWindowTitle()
        {
            GlobalVariableSet vs = GlobalVariableSet.Instance;

            vs.GetValue(GlobalVariableSet.GlobalKeys.DeviceName);

            // The title is SoftwareName, a space, then the translated value of the
            // selection-screen title key.
            return SoftwareName + " " + LanguageXmlSettings.getTranslatedValue("_@_selectMotorEncoderTitle");
        }

        /// <summary>
        /// アプリケーション設定ファイルの読み込み処理
        /// </summary>
        public void LoadAppconfig()
        {
            // Values are read as strings and parsed later. An absent key leaves an empty string,
            // which TryParse rejects, so that slot keeps its current value.
            string istrue1 = "";
            string istrue2 = "";
            string istrue3 = "";

            bool istrue1_ = false;
            bool istrue2_ = false;
            bool istrue3_ = false;

            #region モータエンコーダの選択状態

            if (Settings.ContainsName("SelectMotorEncoderMotorSelected1"))
            {
                istrue1 = (string)Settings.GetValue("SelectMotorEncoderMotorSelected1");
            }

            if (Settings.ContainsName("SelectMotorEncoderMotorSelected2"))
            {
                istrue2 = (string)Settings.GetValue("SelectMotorEncoderMotorSelected2");
            }

            if (Settings.ContainsName("SelectMotorEncoderMotorSelected3"))
            {
                istrue3 = (string)Settings.GetValue("SelectMotorEncoderMotorSelected3");
            }

            if (Settings.ContainsName("SelectMotorEncoderEncoderSelectedNo"))
            {
                // The stored encoder number is unboxed as an int, so a value of another type
                // throws. The lookup needs EncoderList to be filled already. With no match,
                // SelectedEncoder becomes null.
                int no = (int)Settings.GetValue("SelectMotorEncoderEncoderSelectedNo");
                EncoderViewItem vi = this.EncoderList.Find(e => e.No == no);
                if (vi != null)
                {
                    // The found item is also marked selected on its own IsSelected flag.
                    vi.IsSelected = true;
                }

                this.SelectedEncoder = vi;
            }
            #endregion

            // bool型に変換
            if (bool.TryParse(istrue1, out istrue1_))
            {
                // The flags are applied in order 1, 2, 3 through the setters. A later true clears
                // the earlier ones, and a false clears nothing else. Example: True, True, False
                // leaves only slot 2 selected.
                this.IsMotorSelected1 = istrue1_;
            }

            // bool型に変換
            if (bool.TryParse(istrue2, out istrue2_))
            {
                this.IsMotorSelected2 = istrue2_;
            }

            // bool型に変換
            if (bool.TryParse(istrue3, out istrue3_))
            {
                this.IsMotorSelected3 = istrue3_;
            }
        }

        /// <summary>
        /// アプリケーション設定ファイルの書き込み処理
        /// </summary>
        public void SaveAppconfig()
        {
            // モータエンコーダの選択状態
            if (Settings.ContainsName("SelectMotorEncoderMotorSelected1"))
            {
                // Each entry is written only if it already exists; ToString stores "True" or
                // "False".
                Settings.SetValue("SelectMotorEncoderMotorSelected1", this.IsMotorSelected1.ToString());
            }

            if (Settings.ContainsName("SelectMotorEncoderMotorSelected2"))
            {
                Settings.SetValue("SelectMotorEncoderMotorSelected2", this.IsMotorSelected2.ToString());
            }

            if (Settings.ContainsName("SelectMotorEncoderMotorSelected3"))
            {
                Settings.SetValue("SelectMotorEncoderMotorSelected3", this.IsMotorSelected3.ToString());
            }

            if (Settings.ContainsName("SelectMotorEncoderEncoderSelectedNo"))
            {
                // With no encoder selected, 0 is saved.
                int no = 0;
                if (this.SelectedEncoder != null)
                {
                    no = this.SelectedEncoder.No;
                }

                Settings.SetValue("SelectMotorEncoderEncoderSelectedNo", no);
            }

            if (Settings.ContainsName("CurrentCulture"))
            {
                // The index becomes a culture name, 0 for "en-US" and 1 for "ja-JP"; any other
                // index throws.
                Settings.SetValue("CurrentCulture", languageindexDictionary[this.LanguageSelectedIndex]);
            }

            // Save runs even when none of the entries existed.
            Settings.Save();
        }

        /// <summary>
        /// ビュー自身の強制終了
        /// </summary>
        /// <returns>常にTrueを返す</returns>
        public override bool ForcedQuit()
        {
            // Always agrees to quit; nothing is saved or released here.
            return true;
        }

        /// <summary>
        /// 言語切り替えするために、カルチャ情報をAppconfigにセットし、
        /// アプリケーションを再起動
        /// </summary>
        public void RebootApplication()
        {
            // The culture is looked up first, so an index other than 0 or 1 throws before any
            // setting changes.
            var cultureName = languageindexDictionary[this.LanguageSelectedIndex];
            
            // カルチャをAppconfigに保存します
            if (Settings.ContainsName("CurrentCulture"))
            {
                // The culture is stored only if the entry exists. After this, a new process starts
                // with an argument such as "/LANG ja-JP", and this method does not close the
                // current process.
                Settings.SetValue("CurrentCulture", languageindexDictionary[this.LanguageSelectedIndex]);
            }

            // アプリケーションを現在のカルチャを引数として再スタートします。
            Process.Start(System.Windows.Forms.Application.ExecutablePath, "/LANG " + cultureName);
        }
    }
}
