/*
 * Backs the automatic tuning screen. It loads the per-model AutoTuningFile into atData_ and
 * exposes bindable texts, candidate lists and selected indexes, all computed from a few raw
 * integer fields. Those raw fields are filled from the drive over the shared Usb object, from
 * validated user input, or from the file's init values, and each change raises PropertyChanged for
 * the display property that depends on it. Writes pack several fields into one long word by powers
 * of ten, while reads hand the decimal text of a long word, with start and end positions, to
 * StringManipulations.ResolutValue. A run goes StartAutoTuning, then repeated GetAutoTuningStatus
 * polls (which on End run the FB filter handshake and fill the results), and StopAutoTuning clears
 * the gain word. ReadSettingFile must run before any method that uses atData_ without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using ZalroRo.Application.Data;
using static ZalroRo.Application.Data.Const.Status;
using ZalroRo.Application.Data.Files.AutoTuningFile;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// AFロー調整機能画面用Modelクラス
    /// </summary>
    internal class AutoTuningModel : ModelBase
    {
        /// <summary>画像フォルダのパス</summary>
        private static readonly string IMG_FOLDER_PATH
            = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    GlobalVariableSet.getImageRelativePath());

        /// <summary>
        /// Message key for the ZalroRoException that IsValidValue throws when the scaled input
        /// fails the min/max check.
        /// </summary>
        private const string OUT_OF_RANGE_VALUE_MESSAGE_KEY = "commonOverIntegerScopeMessage";
        /// <summary>
        /// Message key for the ZalroRoException that IsValidValue throws when the text does not
        /// parse as a double.
        /// </summary>
        private const string INVALID_VALUE_MESSAGE_KEY = "commonNotIntegerMessage";

        private const int ERROR_CODE_0 = 0;

        /// <summary> ゲイン0 </summary>
        private const int GAIN0_INDEX = 0;
        /// <summary> ゲイン1 </summary>
        private const int GAIN1_INDEX = 1;
        /// <summary> ゲイン2 </summary>
        private const int GAIN2_INDEX = 2;
        /// <summary> ゲイン3 </summary>
        private const int GAIN3_INDEX = 3;

        /// <summary>自動チューニングの表示</summary>
        private readonly string VALEU_RANGE = LanguageXmlSettings.getValue("autoTuningRange");

        /// <summary> 無効値 </summary>
        private const string INVALID_DATA = "---";

        /// <summary> VPH用EEPROMからRAMへのオフセット値</summary>
        private const int VPH_EEPROM_TO_RAM_OFFSET = 5000;

        /// <summary>
        /// 自動チューニングの状態
        /// </summary>
        public enum Statuses : int
        {
            /// <summary>
            /// GetAutoTuningStatus casts the raw status word read from the drive straight to this
            /// enum, so these numbers must match the drive's codes. A code not listed here becomes
            /// an unnamed enum value and takes the default branch there.
            /// </summary>
            None = 0,
            Running = 1,
            End = 2,
            Error1 = 3,
            Error2 = 4,
            Error3 = 5,
            StopDuringOperation = 11,
            UsbClose = 99,
        }

        #region Fields

        /// <summary>インスタンス</summary>
        private static AutoTuningModel instance_ = new AutoTuningModel();

        /// <summary>USB制御クラス</summary>
        private Usb.Usb usb;

        /// <summary>デバイスステータスクラス</summary>
        private DeviceStatus des_;

        /// <summary>表示ファイルのパス</summary>
        private string visibilityFilePath_;

        /// <summary>詳細設定ウィンドウのデータ</summary>
        protected AutoTuningWindowData atData_;

        /// <summary>移動量比rawデータ</summary>
        private int movementRatioValue_;

        /// <summary>最大トルクrawデータ</summary>
        private int maxTorqueValue_;

        /// <summary>移動方向rawデータ</summary>
        private int directionValue_;

        /// <summary>慣性モーメント比rawデータ</summary>
        private int inertiaRateValue_;

        /// <summary>FBフィルタ有効可否</summary>
        private bool isAvailableFBFilter_ = false;

        /// <summary>
        /// Polling step and limit for ExecuteFBFilter, in milliseconds, because they are passed to
        /// Thread.Sleep and added to an elapsed-time counter.
        /// </summary>
        private const int FB_FILTER_RECIEVED_INTERVAL = 100;
        private const int FB_FILTER_TIMEOUT = 1000;

        /// <summary>FBフィルタ機能rawデータ</summary>
        private int fbFilterSettingValue_;

        /// <summary>FBフィルタ次数rawデータ</summary>
        private int fbFilterOrderValue_;

        /// <summary>FBフィルタ周波数rawデータ</summary>
        private int fbFilterFrequencyValue_;

        /// <summary>慣性モーメント値</summary>
        private string inertiaText_ = INVALID_DATA;

        /// <summary>粘性摩擦係数値</summary>
        private string viscousFrictionText_ = INVALID_DATA;

        #endregion

        #region プロパティ

        /// <summary>インスタンス</summary>
        public static AutoTuningModel Instance
        {
            // Returns the single instance built when the type is initialised. Static fields
            // initialise in textual order, so IMG_FOLDER_PATH is already set when that constructor
            // runs.
            get { return instance_; }
        }

        /// <summary>USB接続状態</summary>
        public bool IsUsbOpen
        {
            // Reads the connection state live from the shared Usb object on every get, with no
            // cached copy.
            get { return usb.IsOpen; }
        }

        /// <summary>表示ファイルのパス</summary>
        public string VisibilityFilePath
        {
            get { return visibilityFilePath_; }
            set
            {
                visibilityFilePath_ = value;
                // Notifies the view under this property's own name, so bindings re-read the path.
                RaisePropertyChanged(() => VisibilityFilePath);
            }
        }

        /// <summary>ゲインの候補リスト</summary>
        public List<string> GainItems
        {
            get
            {
                List<string> items = new List<string>();
                if (atData_ != null)
                {
                    // Rebuilds the list on every get. The file's candidate key is translated for
                    // the current language and then split into items, and the list stays empty
                    // until a setting file has been loaded.
                    StringManipulations.ToStringValueList(LanguageXmlSettings.getTranslatedValue(atData_.TuningGain.Candidate), out items);
                }
                return items;
            }
        }

        /// <summary>移動量比</summary>
        private int MovementRatioValue
        {
            get { return movementRatioValue_; }
            set
            {
                movementRatioValue_ = value;
                // The raw field is private, so the notification names the public text property
                // that the view binds to instead.
                RaisePropertyChanged(() => MovementRatioText);
            }
        }

        /// <summary>移動量比の表示テキスト</summary>
        public string MovementRatioText
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // The stored integer carries Digit implied decimal places, as produced by
                    // IsValidValue's scaling, and is turned back into display text with that same
                    // Digit.
                    text = UnitUtility.GetRoundedString(MovementRatioValue, atData_.MovementRatio.Digit);
                }
                return text;
            }
        }

        /// <summary>移動量比の入力範囲</summary>
        public string MovementRateRange
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // Uses the same Digit as the value text, so the shown range and the shown
                    // value have matching precision.
                    text = GetRange(atData_.MovementRatio);
                }
                return text;
            }
        }

        /// <summary>最大トルク</summary>
        private int MaxTorqueValue
        {
            get { return maxTorqueValue_; }
            set
            {
                maxTorqueValue_ = value;
                // Raises the text property rather than this private one, as for the movement
                // ratio.
                RaisePropertyChanged(() => MaxTorqueText);
            }
        }

        /// <summary>最大トルクの表示テキスト</summary>
        public string MaxTorqueText
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // Formatted with the maximum torque's own Digit, which may differ from the
                    // other text boxes.
                    text = UnitUtility.GetRoundedString(MaxTorqueValue, atData_.MaximumTorque.Digit);
                }
                return text;
            }
        }

        /// <summary>最大トルクの入力範囲</summary>
        public string MaxTorqueRange
        {
            get
            {
                string text = "";
                if (atData_ != null)
                {
                    text = GetRange(atData_.MaximumTorque);
                }
                return text;
            }
        }

        /// <summary>移動方向の候補リスト</summary>
        public List<string> DirectionItems
        {
            get
            {
                List<string> items = new List<string>();
                if (atData_ != null)
                {
                    // Unlike GainItems, these candidates come from the ListData helper and are not
                    // translated here.
                    items = atData_.MovementDirection.GetCandidateList();
                }
                return items;
            }
        }

        /// <summary>移動方向</summary>
        private int DirectionValue
        {
            get { return directionValue_; }
            set
            {
                directionValue_ = value;
                // A direction change affects both the combo box selection and the picture, so both
                // are notified.
                RaisePropertyChanged(() => DirectionSelectedIndex);
                RaisePropertyChanged(() => DirectionImageSource);
            }
        }

        /// <summary>移動方向の選択指標</summary>
        public int DirectionSelectedIndex
        {
            // Maps the raw device value to a list position and falls back to 0 when the value is
            // not a candidate.
            get { return GetMovementDirectionIndex(DirectionValue); }
        }

        /// <summary>慣性モーメント比の候補リスト</summary>
        public List<string> InertiaRateItems
        {
            get
            {
                List<string> items = new List<string>();
                if (atData_ != null)
                {
                    items = atData_.InertiaRate.GetCandidateList();
                }
                return items;
            }
        }

        /// <summary>慣性モーメント比</summary>
        private int InertiaRateValue
        {
            get { return inertiaRateValue_; }
            set
            {
                inertiaRateValue_ = value;
                // Only the selected index depends on this value, so it is the only property
                // notified.
                RaisePropertyChanged(() => InertiaRateSelectedIndex);
            }
        }

        /// <summary>慣性モーメント比の選択指標</summary>
        public int InertiaRateSelectedIndex
        {
            get { return GetInertiaRateIndex(InertiaRateValue); }
        }

        /// <summary>FBフィルタ機能の候補リスト</summary>
        public List<string> FBFilterSettingItems
        {
            get
            {
                List<string> items = new List<string>();
                if (atData_ != null)
                {
                    items = atData_.FBFilterSetting.GetCandidateList();
                }
                return items;
            }
        }

        /// <summary>FBフィルタ機能</summary>
        private int FBFilterSettingValue
        {
            get { return fbFilterSettingValue_; }
            set
            {
                // When the setting changes to 0, the order and frequency are reloaded from the
                // drive first. If that read throws UsbException, both revert to the file's init
                // values instead. Setting the same value again, or any non-zero value, skips the
                // reload.
                if (fbFilterSettingValue_ != value && value == 0)
                {
                    try
                    {
                        RecieveFBFilterOrderAndFrequency();
                    }
                    catch (UsbException)
                    {
                        InitializeFBFilter();
                    }
                }
                fbFilterSettingValue_ = value;
                // The field is updated after the reload attempt, so a failed read still stores the
                // new setting.
                RaisePropertyChanged(() => FBFilterSettingSelectedIndex);
            }
        }

        /// <summary>FBフィルタ機能</summary>
        public ZalroRo.Application.Data.Const.Status.FBFilterSetting FBFilterSetting
        {
            // Exposes the raw int as the shared FBFilterSetting enum. The setter goes through
            // FBFilterSettingValue, so it also triggers the reload rule.
            get { return (ZalroRo.Application.Data.Const.Status.FBFilterSetting)FBFilterSettingValue; }
            set { FBFilterSettingValue = (int)value; }
        }

        /// <summary>FBフィルタ機能の選択指標</summary>
        public int FBFilterSettingSelectedIndex
        {
            get { return GetFBFilterSettingIndex(FBFilterSettingValue); }
        }

        /// <summary>FBフィルタ次数の候補リスト</summary>
        public List<string> FBFilterOrderItems
        {
            get
            {
                List<string> items = new List<string>();
                if (atData_ != null)
                {
                    items = atData_.FBFilterOrder.GetCandidateList();
                }
                return items;
            }
        }

        /// <summary>FBフィルタ次数</summary>
        private int FBFilterOrderValue
        {
            get { return fbFilterOrderValue_; }
            set
            {
                fbFilterOrderValue_ = value;
                RaisePropertyChanged(() => FBFilterOrderSelectedIndex);
            }
        }

        /// <summary>FBフィルタ次数</summary>
        public ZalroRo.Application.Data.Const.Status.FBFilterOrder FBFilterOrder
        {
            // Read-only: the order changes only through SetFBFilterOrder, the device reads and the
            // init values.
            get { return (ZalroRo.Application.Data.Const.Status.FBFilterOrder)FBFilterOrderValue; }
        }

        /// <summary>FBフィルタ次数の選択指標</summary>
        public int FBFilterOrderSelectedIndex
        {
            get { return GetFBFilterOrderIndex(FBFilterOrderValue); }
        }

        /// <summary>FBフィルタ周波数</summary>
        private int FBFilterFrequencyValue
        {
            get { return fbFilterFrequencyValue_; }
            set
            {
                fbFilterFrequencyValue_ = value;
                // Only the text property depends on the frequency, so it is the only one notified.
                RaisePropertyChanged(() => FBFilterFrequencyText);
            }
        }

        /// <summary>FBフィルタ周波数の表示テキスト</summary>
        public string FBFilterFrequencyText
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // The frequency is stored with FBFilterFrequency.Digit implied decimals, as
                    // set by IsValidValue.
                    text = UnitUtility.GetRoundedString(FBFilterFrequencyValue, atData_.FBFilterFrequency.Digit);
                }
                return text;
            }
        }

        /// <summary>FBフィルタ周波数の入力範囲</summary>
        public string FBFilterFrequencyRange
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    text = GetRange(atData_.FBFilterFrequency);
                }
                return text;
            }
        }

        /// <summary>移動方向の画像</summary>
        public BitmapImage DirectionImageSource
        {
            get
            {
                BitmapImage image = null;
                if (atData_ != null)
                {
                    // Picks the file's image entry whose No equals the current raw direction
                    // value, not its list index.
                    ImageData imageData = atData_.Images.Find((ImageData i) => { return i.No == DirectionValue; });
                    if (imageData != null)
                    {
                        string imagePath = Path.Combine(IMG_FOLDER_PATH, imageData.Path);
                        // Returns null when no entry matches or when the file is missing beside
                        // the executable, so the view shows no picture and nothing throws.
                        if (File.Exists(imagePath))
                        {
                            image = new BitmapImage(new Uri(imagePath));
                        }
                    }
                }
                return image;
            }
        }

        /// <summary>慣性モーメント値</summary>
        public string InertiaText
        {
            get { return inertiaText_; }
            set
            {
                inertiaText_ = value;
                // Set to "---" by InitializeAutoTuningResult and to the measured text by
                // AutoTuningEnd.
                RaisePropertyChanged(() => InertiaText);
            }
        }

        /// <summary>慣性モーメントの単位</summary>
        public string InertiaUnitText
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // The unit key from the setting file is translated into the current language
                    // on every get.
                    text = LanguageXmlSettings.getTranslatedValue(atData_.Unit.InertiaUnit);
                }
                return text;
            }
        }

        /// <summary>粘性摩擦係数値</summary>
        public string ViscousFrictionText
        {
            get { return viscousFrictionText_; }
            set
            {
                viscousFrictionText_ = value;
                // Shares the reset and fill path with InertiaText. Both are always written
                // together.
                RaisePropertyChanged(() => ViscousFrictionText);
            }
        }

        /// <summary>粘性摩擦係数の単位</summary>
        public string ViscousFrictionUnitText
        {
            get
            {
                string text = string.Empty;
                if (atData_ != null)
                {
                    // Translated the same way as the inertia unit.
                    text = LanguageXmlSettings.getTranslatedValue(atData_.Unit.ViscousFrictionUnit);
                }
                return text;
            }
        }

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoTuningModel()
        {
            // Takes the shared Usb object and builds the DeviceStatus on top of it. Both are kept
            // for the life of the instance.
            usb = Usb.Usb.GetUsbObjet();
            InitDeviceStatus();
        }

        #endregion

        #region overrideメソッド

        /// <summary> ファイル種類：GUI_AutoTuning</summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // Tells ModelBase which resource file type to use for the GUI definition of this
            // screen.
            return ResourceUtility.FileType.GUI_AutoTuning;
        }

        /// <summary> ファイル種類：VIS_AutoTuning</summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Resource type used when ModelBase looks up the visibility file.
            return ResourceUtility.FileType.VIS_AutoTuning;
        }

        /// <summary> 機能：ALL</summary>
        protected override ResourceUtility.Function getFunction()
        {
            // This screen uses the ALL function, which is also set again before file lookups.
            return ResourceUtility.Function.ALL;
        }
        #endregion overrideメソッド

        #region publicメソッド

        /// <summary>
        /// デバイスステータスの初期化
        /// </summary>
        public void InitDeviceStatus()
        {
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            // Rebuilds des_ around the current Usb object and global settings. Calling it again
            // replaces the previous DeviceStatus.
            des_ = new DeviceStatus(usb, gvs);
        }

        /// <summary>
        /// 言語に対応した表示ファイルの存在を確認する
        /// </summary>
        /// <returns>true：表示ファイルあり、false：表示ファイルなし</returns>
        public bool CheckVisibilityAndLanguageFile()
        {
            // Exposes ModelBase's protected check to the screen unchanged.
            return base.CheckVisibilityAndLanguageFile();
        }

        /// <summary>
        /// 表示ファイルのパスを取得する
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // The function is set first because getVisibilityFile resolves its file for the
            // current function.
            this.SetFunction(ResourceUtility.Function.ALL);
            this.VisibilityFilePath = getVisibilityFile().ToString();
        }

        /// <summary>
        /// 機能制限情報チェック
        /// </summary>
        /// <param name="title">画像のタイトル</param>
        /// <returns>true：機能制限あり,false：なし</returns>
        public bool CheckFunctionRestrictionVPH(string title)
        {
            // Passes the shared Usb object so the base check can query the connected drive.
            return CheckFunctionRestrictionVPH(usb, title);
        }

        #endregion publicメソッド

        #region 初期化関係メソッド

        /// <summary>
        /// 調整結果以外（処理後に書き込まれる以外）の値を初期化する
        /// </summary>
        public void InitializeParameters()
        {
            // 初期化
            DirectionValue = atData_.MovementDirection.InitValue;
            // Resets the user-editable inputs to the file's init values. It then resets the FB
            // filter order and frequency and blanks the results, but leaves the FB filter setting
            // itself as it is.
            InertiaRateValue = atData_.InertiaRate.InitValue;
            MovementRatioValue = atData_.MovementRatio.InitValue;
            MaxTorqueValue = atData_.MaximumTorque.InitValue;
            InitializeFBFilter();
            InitializeAutoTuningResult();
        }

        /// <summary>
        /// FBフィルタ設定に対応する値を初期化する
        /// </summary>
        public void InitializeFBFilter()
        {
            // Goes through the property setters, so the bound combo index and the frequency text
            // refresh.
            FBFilterOrderValue = atData_.FBFilterOrder.InitValue;
            FBFilterFrequencyValue = atData_.FBFilterFrequency.InitValue;
        }

        /// <summary>
        /// 自動チューニング実行結果の各値を初期化する
        /// </summary>
        public void InitializeAutoTuningResult()
        {
            // "---" marks results that are not yet measured, both before any run and at the start
            // of each run.
            InertiaText = INVALID_DATA;
            ViscousFrictionText = INVALID_DATA;
        }

        #endregion 初期化関係メソッド

        #region 取得メソッド

        /// <summary>
        /// 各プロパティの値を取得して格納する
        /// </summary>
        public void ReceiveParameters()
        {
            // Each read swallows failures and yields 0 (see GetDeviceValue). A failed value then
            // shows as list index 0, or as 0 in the text boxes.
            DirectionValue = GetMovementDirectionDeviceValue();

            MovementRatioValue = GetMovementRatioDeviceValue();

            MaxTorqueValue = GetMaximumTorqueDeviceValue();

            InertiaRateValue = GetInertiaRateDeviceValue();
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <returns>読み込み成否</returns>
        public bool ReadSettingFile()
        {
            // 汎用以外のファイルの読み込み
            SetFunction(ResourceUtility.Function.ALL);

            // 機種分類
            string desiredClassification = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // The motor classification comes from the global settings and selects which model's
            // setting file getSettingsFile returns.
            SetClassification(desiredClassification);

            bool retval = true;
            // The result mirrors the private overload, which loads the file found for the function
            // and classification set above.
            if (!ReadSettingFile(getSettingsFile()))
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <param name="path">設定ファイルパス</param>
        /// <returns>処理成否</returns>
        private bool ReadSettingFile(string path)
        {
            AutoTuningFile atFile = new AutoTuningFile();
            // A fresh data object replaces any earlier one, so a reload never mixes values from
            // two files.
            atData_ = new AutoTuningWindowData();

            // Load fills atData_ through the ref parameter. Any exception it raises passes
            // straight out of this method.
            atFile.Load(path, ref atData_);

            //  ファイルから読み込んだ情報をViewへ反映
            RaisePropertyChanged(() => GainItems);
            // Every property derived from atData_ is notified, so the view re-reads lists, ranges,
            // units and the image after a load. Raw values are not reset here.
            RaisePropertyChanged(() => DirectionItems);
            RaisePropertyChanged(() => InertiaRateItems);
            RaisePropertyChanged(() => FBFilterSettingItems);
            RaisePropertyChanged(() => FBFilterOrderItems);
            RaisePropertyChanged(() => FBFilterFrequencyRange);
            RaisePropertyChanged(() => MovementRateRange);
            RaisePropertyChanged(() => MaxTorqueRange);
            RaisePropertyChanged(() => DirectionImageSource);
            RaisePropertyChanged(() => InertiaUnitText);
            RaisePropertyChanged(() => ViscousFrictionUnitText);

            return true;
        }

        /// <summary>
        /// ゲイン初期値を取得する
        /// </summary>
        /// <returns>ゲインの初期値</returns>
        public int GetTuningGainInitValue()
        {
            // Requires a loaded file, because atData_ is used without a null check.
            return atData_.TuningGain.InitValue;
        }

        /// <summary>
        /// 移動方向デバイス値を取得する
        /// </summary>
        /// <returns>移動方向デバイス値</returns>
        public int GetMovementDirectionDeviceValue()
        {
            // The address and digit positions all come from the setting file entry for this item.
            return GetDeviceValue(atData_.MovementDirection.Address, atData_.MovementDirection.StartPos, atData_.MovementDirection.EndPos);
        }

        /// <summary>
        /// 移動量比デバイス値を取得する
        /// </summary>
        /// <returns>移動量比デバイス値</returns>
        public int GetMovementRatioDeviceValue()
        {
            return GetDeviceValue(atData_.MovementRatio.Address, atData_.MovementRatio.StartPos, atData_.MovementRatio.EndPos);
        }

        /// <summary>
        /// 最大トルクデバイス値を取得する
        /// </summary>
        /// <returns>最大トルクデバイス値</returns>
        public int GetMaximumTorqueDeviceValue()
        {
            return GetDeviceValue(atData_.MaximumTorque.Address, atData_.MaximumTorque.StartPos, atData_.MaximumTorque.EndPos);
        }

        /// <summary>
        /// 慣性モーメント比デバイス値を取得する
        /// </summary>
        /// <returns>慣性モーメント比デバイス値</returns>
        public int GetInertiaRateDeviceValue()
        {
            return GetDeviceValue(atData_.InertiaRate.Address, atData_.InertiaRate.StartPos, atData_.InertiaRate.EndPos);
        }

        /// <summary>
        /// フィルタ機能デバイス値を取得する
        /// </summary>
        /// <returns>デバイス値</returns>
        public int GetFBFilterSettingDeviceValue()
        {
            // Reads a word rather than a long, and unlike GetDeviceValue it does not catch
            // failures.
            ListData data = atData_.FBFilterSetting;
            return GetWordDeviceValue(data.Address, data.StartPos, data.EndPos);
        }

        /// <summary>
        /// フィルタ機能デバイス値を取得する
        /// </summary>
        /// <param name="order">次数</param>
        /// <param name="frequency">周波数</param>
        private void GetFBFilterDeviceValues(out int order, out int frequency)
        {
            var listData = atData_.FBFilterOrder;
            var textBoxData = atData_.FBFilterFrequency;

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int address = 0;
            // SplitDeviceCode turns the file's address code into a device type and a numeric
            // address, overwriting the FB01 placeholder.
            Usb.Usb.SplitDeviceCode(atData_.FBFilterOrder.Address, out type, out address);
            // One long read supplies both values. The order and the frequency are separate digit
            // ranges of the same decimal text, and the read is not wrapped, so exceptions reach
            // the caller.
            int deviceValue = usb.ReadLongData(type, address);
            string valueText = deviceValue.ToString();

            order = StringManipulations.ResolutValue(valueText, listData.StartPos, listData.EndPos);
            frequency = StringManipulations.ResolutValue(valueText, textBoxData.StartPos, textBoxData.EndPos);
        }

        /// <summary>
        /// 移動量単位デバイス値を取得する
        /// </summary>
        /// <returns>デバイス値</returns>
        public int GetMovementAmountUnitDeviceValue()
        {
            ListData data = atData_.MovmentAmountUnit;
            return GetDeviceValue(data.Address, data.StartPos, data.EndPos);
        }

        /// <summary>
        /// 速度単位デバイス値を取得する
        /// </summary>
        /// <returns>デバイス値</returns>
        public int GetSpeedUnitDeviceValue()
        {
            ListData data = atData_.SpeedUnit;
            return GetDeviceValue(data.Address, data.StartPos, data.EndPos);
        }

        /// <summary>
        /// 指令単位デバイス値を取得する
        /// </summary>
        /// <returns>指令単位デバイス値</returns>
        public int GetCommandUnitDeviceValue()
        {
            return GetDeviceValue(atData_.CommandUnit.Address, atData_.CommandUnit.StartPos, atData_.CommandUnit.EndPos);
        }

        /// <summary>
        /// デバイスから値を取得する
        /// </summary>
        /// <param name="address">デバイスのアドレス</param>
        /// <param name="sPos">文字列skipPos</param>
        /// <param name="ePos">文字列takePos</param>
        /// <returns>取得した値（取得できない場合は0を返す）</returns>
        private int GetDeviceValue(string address, int sPos, int ePos)
        {
            // Stays 0 whenever the read or the parsing throws, because the catch below swallows
            // every exception.
            int value = 0;
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;

            Usb.Usb.SplitDeviceCode(address, out type, out shift);
            try
            {
                value = StringManipulations.ResolutValue(usb.ReadLongData(type, shift).ToString(), sPos, ePos);
            }
            catch
            {
                // 取得できない場合は0を表示
            }
            return value;
        }

        /// <summary>
        /// デバイスから値を取得する
        /// </summary>
        /// <param name="address">デバイスのアドレス</param>
        /// <param name="sPos">文字列skipPos</param>
        /// <param name="ePos">文字列takePos</param>
        /// <returns>取得した値</returns>
        private int GetWordDeviceValue(string address, int sPos, int ePos)
        {
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;

            Usb.Usb.SplitDeviceCode(address, out type, out shift);
            // Same parsing as GetDeviceValue, but on a word read and without catching exceptions.
            return StringManipulations.ResolutValue(usb.ReadWordData(type, shift).ToString(), sPos, ePos);
        }

        /// <summary>
        /// 入力範囲を取得する
        /// </summary>
        /// <param name="textBoxData">値</param>
        /// <returns>入力範囲</returns>
        private string GetRange(TextBoxData textBoxData)
        {
            // The minimum and maximum are rendered with the same Digit and passed as format
            // arguments 0 and 1 to the translated range text.
            var digit = textBoxData.Digit;
            var minText = UnitUtility.GetRoundedString(textBoxData.MinValue, digit);
            var maxText = UnitUtility.GetRoundedString(textBoxData.MaxValue, digit);
            return string.Format(VALEU_RANGE, minText, maxText);
        }

        /// <summary>
        /// ゲインペア値を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>ゲインペア値</returns>
        public int GetGainPairValue(int index)
        {
            List<int> gainValues = new List<int>();

            // The index is the combo position. An index outside the candidate list makes the List
            // indexer throw ArgumentOutOfRangeException.
            StringManipulations.ToIntValueList(atData_.TuningGain.CandidateValue, out gainValues);
            return gainValues[index];
        }

        /// <summary>
        /// 移動方向ペア倍率を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>移動方向ペア倍率</returns>
        private double GetMovementDirectionPairRate(int index)
        {
            // Returns the numeric rate paired with the direction candidate at this list position.
            // Out-of-range indexes throw from the list indexer.
            return atData_.MovementDirection.GetCandidateRateList()[index];
        }

        /// <summary>
        /// 慣性モーメントペア倍率を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>慣性モーメントペア倍率</returns>
        public double GetInertiaRatePairRate(int index)
        {
            // Used as the inertia factor in CalcMotorOperationAmount.
            return atData_.InertiaRate.GetCandidateRateList()[index];
        }

        /// <summary>
        /// 移動方向の指標を値から取得する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>指標</returns>
        public int GetMovementDirectionIndex(int value)
        {
            int retIndex = 0;

            if (atData_ != null)
            {
                // For example, with candidate values [1, 2] the value 2 gives index 1, while the
                // value 5 is not found and gives the fallback 0.
                int index = atData_.MovementDirection.GetCandidateValueIntList()
                                .FindIndex((int v) => { return v == value; });

                // The index is also checked against the display list count, so a value list longer
                // than its text list cannot select an item that does not exist.
                if (0 <= index && index < DirectionItems.Count)
                {
                    retIndex = index;
                }
            }

            return retIndex;
        }

        /// <summary>
        /// 慣性モーメントの指標を値から取得する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>指標</returns>
        public int GetInertiaRateIndex(int value)
        {
            int retIndex = 0;

            if (atData_ != null)
            {
                int index = atData_.InertiaRate.GetCandidateValueIntList()
                                .FindIndex((int v) => { return v == value; });

                // Same lookup and fallback as the direction index, for the inertia rate list.
                if (0 <= index && index < InertiaRateItems.Count)
                {
                    retIndex = index;
                }
            }

            return retIndex;
        }

        /// <summary>
        /// FBフィルタ機能の指標を値から取得する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>指標</returns>
        public int GetFBFilterSettingIndex(int value)
        {
            int retIndex = 0;

            if (atData_ != null)
            {
                int index = atData_.FBFilterSetting.GetCandidateValueIntList()
                                .FindIndex((int v) => { return v == value; });

                // Same lookup, for the FB filter setting. An unknown setting value shows as the
                // first item.
                if (0 <= index && index < FBFilterSettingItems.Count)
                {
                    retIndex = index;
                }
            }

            return retIndex;
        }

        /// <summary>
        /// FBフィルタ次数の指標を値から取得する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>指標</returns>
        public int GetFBFilterOrderIndex(int value)
        {
            int retIndex = 0;

            if (atData_ != null)
            {
                int index = atData_.FBFilterOrder.GetCandidateValueIntList()
                                .FindIndex((int v) => { return v == value; });

                // Same lookup, for the FB filter order.
                if (0 <= index && index < FBFilterOrderItems.Count)
                {
                    retIndex = index;
                }
            }

            return retIndex;
        }

        /// <summary>
        /// 移動量単位を取得する
        /// </summary>
        /// <returns>移動量単位</returns>
        public string GetMovementAmountUnit()
        {
            // The drive value is used directly as a position in the translated candidate list.
            int index = GetMovementAmountUnitDeviceValue();
            return GetMovementAmountUnitPairValue(index);
        }

        /// <summary>
        /// 移動量単位ペア値を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>移動量単位ペア値</returns>
        public string GetMovementAmountUnitPairValue(int index)
        {
            // Returns an empty string when the drive value has no matching item.
            return GetTargetValue(atData_.MovmentAmountUnit.Candidate, index);
        }

        /// <summary>
        /// 速度単位を取得する
        /// </summary>
        /// <returns>速度単位</returns>
        public string GetSpeedUnit()
        {
            int index = GetSpeedUnitDeviceValue();
            // Same mapping as the movement amount unit, for the speed unit candidates.
            return GetSpeedUnitPairValue(index);
        }

        /// <summary>
        /// 速度単位ペア値を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>速度単位ペア値</returns>
        public string GetSpeedUnitPairValue(int index)
        {
            return GetTargetValue(atData_.SpeedUnit.Candidate, index);
        }

        /// <summary>
        /// ステータスペア値を指標から取得する
        /// </summary>
        /// <param name="index">指標</param>
        /// <returns>ステータスペア値</returns>
        private int GetStatusPairValue(int index)
        {
            List<int> gainValues = new List<int>();

            StringManipulations.ToIntValueList(LanguageXmlSettings.getTranslatedValue(atData_.StatusData.CandidateValue), out gainValues);

            return gainValues[index];
        }

        /// <summary>
        /// 候補文字列を分解して、指定インデックスの文字列を取得する
        /// </summary>
        /// <param name="candidate">候補リスト</param>
        /// <param name="index">指定インデックス</param>
        /// <returns>候補リストのindex番目の値</returns>
        private string GetTargetValue(string candidate, int index)
        {
            string targetName = string.Empty;
            // The candidate key is translated first, so the item returned is in the current
            // language.
            string value = LanguageXmlSettings.getTranslatedValue(candidate);

            List<string> items = new List<string>();
            StringManipulations.ToStringValueList(value, out items);
            // An out-of-range index yields the empty string instead of throwing.
            if (0 <= index && index < items.Count)
            {
                targetName = items[index];
            }

            return targetName;
        }

        #endregion 取得メソッド

        #region 数値入力チェックメソッド

        /// <summary>
        /// 数値入力チェック
        /// </summary>
        /// <param name="textValue">入力値</param>
        /// <param name="textBoxData">入力値に該当するテキストボックスのデータ</param>
        /// <param name="value">入力値からロケール依存の小数点のを除いた整数値</param>
        /// <returns>true:正常値、false：範囲外</returns>
        private bool IsValidValue(string textValue, TextBoxData textBoxData, out int value)
        {
            bool isValid = false;

            value = 0;
            double input = 0d;

            // double.TryParse uses the current culture, so the decimal separator follows the
            // user's locale.
            if (double.TryParse(textValue, out input))
            {
                var digit = textBoxData.Digit;
                // Turns the typed decimal into the device's fixed-point integer. With 2 digits,
                // "1.5" gives 150. The scaled value is rounded to the nearest count, so any extra
                // decimals are rounded, not dropped.
                value = (int)Math.Round(input * Math.Pow(10, digit));
                int minValue = textBoxData.MinValue;
                int maxValue = textBoxData.MaxValue;

                // The range check may also replace value through its out parameter, and the caller
                // stores whatever comes back.
                isValid = CheckValue.CheckMinMaxValue(value, minValue, maxValue, out value);

                if (!isValid)
                {
                    // Failures are reported only by throwing, so this method returns true whenever
                    // it returns, and callers must catch ZalroRoException to show the message.
                    throw new ZalroRoException(OUT_OF_RANGE_VALUE_MESSAGE_KEY, ExceptionTypes.Error);
                }
            }
            else
            {
                // Text that is not a number raises a different message key than a value that is
                // out of range.
                throw new ZalroRoException(INVALID_VALUE_MESSAGE_KEY, ExceptionTypes.Error);
            }

            return isValid;
        }

        #endregion 数値入力チェックメソッド

        #region 設定メソッド

        /// <summary>
        /// 移動量比を設定する
        /// </summary>
        /// <param name="textValue">入力値</param>
        public void SetMovementRatio(string textValue)
        {
            TextBoxData textBoxData = atData_.MovementRatio;
            int value;
            if (IsValidValue(textValue, textBoxData, out value))
            {
                // Reached only after validation, so the stored raw value is already scaled and
                // range-checked.
                MovementRatioValue = value;
            }
        }

        /// <summary>
        /// 最大トルクを設定する
        /// </summary>
        /// <param name="textValue">入力値</param>
        public void SetMaxTorque(string textValue)
        {
            TextBoxData textBoxData = atData_.MaximumTorque;
            int value;
            if (IsValidValue(textValue, textBoxData, out value))
            {
                // Same validate-then-store flow, using the maximum torque's Digit and limits.
                MaxTorqueValue = value;
            }
        }

        /// <summary>
        /// 移動方向を設定する
        /// </summary>
        /// <param name="index">指標</param>
        public void SetMovementDirection(int index)
        {
            List<int> candidateValueList = atData_.MovementDirection.GetCandidateValueIntList();
            if (0 <= index && index < candidateValueList.Count)
            {
                // An index outside the candidate values is ignored and the previous direction
                // stays.
                DirectionValue = candidateValueList[index];
            }
        }

        /// <summary>
        /// 慣性モーメントを設定する
        /// </summary>
        /// <param name="index">指標</param>
        public void SetInertiaRate(int index)
        {
            List<int> candidateValueList = atData_.InertiaRate.GetCandidateValueIntList();
            if (0 <= index && index < candidateValueList.Count)
            {
                // Stores the candidate value at the chosen position, not the position itself.
                InertiaRateValue = candidateValueList[index];
            }
        }

        /// <summary>
        /// FBフィルタ機能を設定する
        /// </summary>
        /// <param name="index">指標</param>
        public void SetFBFilterSetting(int index)
        {
            List<int> candidateValueList = atData_.FBFilterSetting.GetCandidateValueIntList();
            if (0 <= index && index < candidateValueList.Count)
            {
                // Goes through the FBFilterSettingValue setter, so choosing value 0 reloads the
                // order and frequency from the drive.
                FBFilterSettingValue = candidateValueList[index];
            }
        }

        /// <summary>
        /// FBフィルタ次数を設定する
        /// </summary>
        /// <param name="index">指標</param>
        public void SetFBFilterOrder(int index)
        {
            List<int> candidateValueList = atData_.FBFilterOrder.GetCandidateValueIntList();
            if (0 <= index && index < candidateValueList.Count)
            {
                // An index outside the list leaves the order unchanged.
                FBFilterOrderValue = candidateValueList[index];
            }
        }

        /// <summary>
        /// FBフィルタ周波数を設定する
        /// </summary>
        /// <param name="textValue">入力値</param>
        public void SetFBFilterFrequency(string textValue)
        {
            TextBoxData textBoxData = atData_.FBFilterFrequency;
            int value;
            if (IsValidValue(textValue, textBoxData, out value))
            {
                // The frequency uses its own Digit and limits from the setting file.
                FBFilterFrequencyValue = value;
            }
        }

        #endregion 設定メソッド

        #region 検証
        /// <summary>
        /// 指定された値を指定された小数点桁数でフォーマットする
        /// </summary>
        /// <param name="value">小数点桁数を含む値</param>
        /// <returns>フォーマット後の文字列</returns>
        public string GetMovementRatioFormatedText(int value)
        {
            // Lets callers format a raw ratio value the same way the bound text does.
            return UnitUtility.GetRoundedString(value, atData_.MovementRatio.Digit);
        }

        /// <summary>
        /// 最大トルクの指定された値を指定された小数点桁数でフォーマットする
        /// </summary>
        /// <param name="value">小数点桁数を含む最大トルクの値</param>
        /// <returns>フォーマット後の文字列</returns>
        public string GetMaxTorqueRangeFormatedText(int value)
        {
            // Same formatting as MaxTorqueText, for values supplied by the caller.
            return UnitUtility.GetRoundedString(value, atData_.MaximumTorque.Digit);
        }

        /// <summary>
        /// 指定された値を指定された小数点桁数でフォーマットする
        /// </summary>
        /// <param name="value">小数点桁数を含む値</param>
        /// <returns>フォーマット後の文字列</returns>
        private string GetFBFilterFrequencyFormatedText(int value)
        {
            return UnitUtility.GetRoundedString(value, atData_.FBFilterFrequency.Digit);
        }

        #endregion

        #region デバイス通信メソッド

        /// <summary>
        /// SELF.FがSELF.Aになるまでインクリメントする
        /// </summary>
        public void SelfDiagNosisCountUp()
        {
            // Forwards to the Usb object. SelfDiagnosisCountDown is its counterpart.
            usb.SelfDiagnosisCountUp();
        }

        /// <summary>
        /// デバイスの移動量と速度値を取得する
        /// </summary>
        /// <param name="amount">デバイスの現在値：移動量</param>
        /// <param name="speed">デバイスの現在値：速度</param>
        /// <returns>取得可否</returns>
        public bool GetMotorOperationAmountAndMotorSpeed(string motorType, out string amount, out string speed
                                                        , out string Netamount, out string Netspeed)
        {
            // All four outputs start as "---", so a failed parse leaves every output showing the
            // invalid marker.
            bool isValid = true;
            amount = INVALID_DATA;
            speed = INVALID_DATA;
            Netamount = INVALID_DATA;
            Netspeed = INVALID_DATA;

            string unit = "";
            string data = "";
            string description = "";

            // Reads the C002 monitor value through DeviceStatus. Only its data text is used, as
            // the speed input aF.
            des_.GetDeviceOperationStatus("C002", out unit, out data, out description);

            double aF = 0;
            double operationRate = 0;
            if (!double.TryParse(data, out aF))
            {
                isValid = false;
            }
            // The ratio is parsed back from its display text, so the value used is the rounded,
            // displayed one, parsed with the current culture.
            if (!double.TryParse(MovementRatioText, out operationRate))
            {
                isValid = false;
            }

            if (isValid)
            {
                // The direction and inertia factors are looked up by the current selected indexes,
                // which fall back to 0 for unknown raw values.
                amount = CalcMotorOperationAmount(GetInertiaRatePairRate(InertiaRateSelectedIndex),
                    atData_.SafetyFactor,
                    aF,
                    operationRate,
                    GetMovementDirectionPairRate(DirectionSelectedIndex));
                speed = CalcMotorSpeed(aF, operationRate);
                // 最新電子ギア
                Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
                int address = 3012;
                // The 32-bit long read from address 3012 is reinterpreted bit for bit as an IEEE
                // single-precision float, not converted numerically.
                float rate = BitConverter.ToSingle(BitConverter.GetBytes(usb.ReadLongData(type, address)), 0);
                // The net values are computed from the already rounded amount and speed strings.
                Netamount = CalcNetMotorOperationAmount(motorType, amount, rate);
                Netspeed = CalcNetMotorSpeed(motorType, speed, rate);
            }

            return isValid;
        }

        /// <summary>
        /// 移動量を求める
        /// </summary>
        /// <param name="inertiaRate">慣性モーメント比ペア値の倍率[無次元]</param>
        /// <param name="safety">安全率[無次元]</param>
        /// <param name="speed">C002:ACCの絶対値[r/min]</param>
        /// <param name="motorRatio">移動量比[無次元]</param>
        /// <returns>モータ移動量[r]</returns>
        private string CalcMotorOperationAmount(double inertiaRate, double safety, double speed, double motorRatio, double directionRate)
        {
            // For example, inertiaRate π and safety 2 give decelRate 2. With speed 100, ratio 1.5
            // and direction rate 1, the product 300 is formatted with 0 decimals.
            double decelRate = (inertiaRate / Math.PI) * safety;
            return UnitUtility.GetRoundedOffString(speed * motorRatio * decelRate * directionRate, 0);
        }
        /// <summary>
        /// 速度を求める
        /// </summary>
        /// <param name="speed">C002:ACCの絶対値[r/min]</param>
        /// <param name="moveRate">移動量比[無次元]</param>
        /// <returns>モータ速度[r/min]</returns>
        private string CalcMotorSpeed(double speed, double moveRate)
        {
            // For example, speed 100 and ratio 1.5 give 150, formatted with 0 decimals.
            return UnitUtility.GetRoundedOffString(speed * moveRate, 0);
        }
        /// <summary>
        /// エンコーダ換算の移動量を求める
        /// </summary>
        /// <param name="value">モータ移動量[パルス]</param>
        /// <returns>モータ移動量[パルス]</returns>
        private string CalcNetMotorOperationAmount(string motorType, string amount, float rate)
        {
            double amountDouble;
            // Only the exact text "LINER" selects the linear formula. Any other motorType uses the
            // rotary one.
            if (motorType == "LINER")
            {
                // For example, rate 0.002 and amount "300" give 0.002 × 1000 × 300 = 600.
                amountDouble = rate * 1000.0 * int.Parse(amount);
            }
            else
            {
                // For example, rate 0.5 and amount "2" give 0.5 × 180 / π × 2 ≈ 57.30, formatted
                // with 2 decimals. int.Parse throws if the amount text is not an integer.
                amountDouble = rate * 180.0 / Math.PI * int.Parse(amount);
            }
            return UnitUtility.GetRoundedOffString(amountDouble, 2);
        }

        /// <summary>
        /// エンコーダ換算の速度を求める
        /// </summary>
        /// <param name="value">モータ移動速度[パルス/m]</param>
        /// <returns>モータ移動速度[パルス/m]</returns>
        private string CalcNetMotorSpeed(string motorType, string speed, float rate)
        {
            double speedDouble;
            if (motorType == "LINER")
            {
                // Same factors as the amount conversion, applied to the speed text.
                speedDouble = rate * 1000.0 * int.Parse(speed);
            }
            else
            {
                speedDouble = rate * 180.0 / Math.PI * int.Parse(speed);
            }
            return UnitUtility.GetRoundedOffString(speedDouble, 2);
        }

        /// <summary>
        /// FBフィルタが利用可能であるかを取得する。
        /// </summary>
        /// <param name="isDevice">デバイスから取得するか</param>
        /// <returns>true:可能、false:</returns>
        public bool IsAvairableFBFilter(bool isDevice)
        {
            if (isDevice)
            {
                // Only a device query refreshes the cached flag. With false, the last queried
                // result is returned, which is false before any query.
                isAvailableFBFilter_ = usb.IsAvailableFBFilter();
            }
            return isAvailableFBFilter_;
        }

        /// <summary>
        ///  FBフィルタ設定用入力値が設定有効かを取得する。
        /// </summary>
        /// <returns>true:設定可能、false:設定不可能</returns>
        public bool IsValidFBFilterSetting()
        {
            // Always queries the drive first. When the filter is not available, the setting is
            // still accepted only if it is Invalid.
            return IsAvairableFBFilter(true)
                || FBFilterSetting == ZalroRo.Application.Data.Const.Status.FBFilterSetting.Invalid;
        }

        /// <summary>
        /// EEPROMからFBフィルタ次数、周波数をWINDOWSメモリに受信する
        /// </summary>
        public void RecieveFBFilterOrderAndFrequency()
        {
            int order = 0;
            int frequency = 0;

            // Any exception from the read propagates. The FBFilterSettingValue setter catches
            // UsbException around this call.
            GetFBFilterDeviceValues(out order, out frequency);
            FBFilterOrderValue = order;
            FBFilterFrequencyValue = frequency;
        }

        /// <summary>
        /// ROMからFBフィルタ設定値を受信する
        /// </summary>
        public void RecieveFBFilterFromRom()
        {
            // The word at this ROM address is read as is and then shifted by one to get a UI list
            // index, as the notes below describe.
            var value = usb.ReadWordData(Usb.Usb.DeviceTypes.ROM, 0x1D5E);
            // 1 scaleFactor
            // ROM設定値(空欄:0, 自動チューニング:1)
            // -1 UI設定値(空欄:-1, 自動チューニング:0)
            SetFBFilterSetting(value - 1);
        }

        /// <summary>
        /// FBフィルタ設定値を一時メモリに書き込む
        /// </summary>
        public void WriteFBFilterToRom()
        {
            // 0 scaleFactor
            // UI設定値(空欄:-1, 自動チューニング:0)
            // +1 ROM設定値(空欄:0, 自動チューニング:1)
            var value = fbFilterSettingValue_ + 1;
            // Written to the same ROM word that RecieveFBFilterFromRom reads.
            usb.WriteWordData(Usb.Usb.DeviceTypes.ROM, 0x1D5E, value);
        }

        /// <summary>
        /// デバイスにパラメータを書き込む
        /// </summary>
        public void WriteParametersToDevice()
        {
            // All four fields are packed into one long word and written to the movement
            // direction's address.
            ListData listData = atData_.MovementDirection;
            int value = 0;
            // 移動方向
            value += GetShiftValue(listData.StartPos, DirectionValue);
            //移動量比
            value += GetShiftValue(atData_.MovementRatio.StartPos, MovementRatioValue);
            // 最大トルク
            value += GetShiftValue(atData_.MaximumTorque.StartPos, MaxTorqueValue);
            // 慣性モーメント
            value += GetShiftValue(atData_.InertiaRate.StartPos, InertiaRateValue);

            // The other three fields are assumed to share this same long word, since only the
            // direction entry's address is written.
            WriteLongData(listData.Address, value);
        }

        /// <summary>
        /// FBフィルタをRAMに書き込む
        /// </summary>
        public void WriteFBFilter()
        {
            // Order and frequency are written only while the setting is Invalid. Otherwise this
            // method writes nothing.
            if (FBFilterSetting == Data.Const.Status.FBFilterSetting.Invalid)
            {
                ListData order_listData = atData_.FBFilterOrder;
                // フィルタ次数
                int value = GetShiftValue(order_listData.StartPos, FBFilterOrderValue);
                // 周波数
                value += GetShiftValue(atData_.FBFilterFrequency.StartPos, FBFilterFrequencyValue);

                // Written to the order entry's address, which is the same word the read side uses.
                WriteLongData(order_listData.Address, value);
            }
        }

        /// <summary>
        /// 現在RAMのFBフィルター情報をEEPROMに書き込む
        /// </summary>
        private void WriteFBFilterRAMToEEPROM()
        {
            // The device type and base address come from the order entry, as for the other order
            // and frequency accesses.
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int ramAddress = 0;
            Usb.Usb.SplitDeviceCode(atData_.FBFilterOrder.Address, out type, out ramAddress);
            // The RAM copy of the order and frequency word sits a fixed 5000 above the address in
            // the data, which is the EEPROM address (as in WriteRAMToEEPROM of the real-time
            // models). For example, address 1234 is read from 6234. The variable names are the
            // other way round.
            int eepromAddress = VPH_EEPROM_TO_RAM_OFFSET + ramAddress;

            // Reads the long word from RAM (address + 5000) and writes it to the data's address
            // as a long.
            int orderAndFrequencyValue = usb.ReadLongData(type, eepromAddress);

            // RAMに書き込まれた値をEEPROMに転送する
            usb.WriteLongData(type, ramAddress, orderAndFrequencyValue);
        }

        /// <summary>
        /// シフト値を求める
        /// </summary>
        /// <param name="startPos">開始位置（画面入力方法を考慮済み）</param>
        /// <param name="value">値</param>
        /// <returns>シフト値</returns>
        private int GetShiftValue(int startPos, int value)
        {
            // Moves a value to its decimal digit position. For example, startPos 3 and value 7
            // give 7 × 10² = 700, and startPos 1 leaves the value unchanged.
            return (int)(value * Math.Pow(10, startPos - 1));
        }

        /// <summary>
        /// 指定したデバイスの値を書き込む
        /// </summary>
        /// <param name="address">アドレス</param>
        /// <param name="value">値</param>
        private void WriteLongData(string address, int value)
        {
            // The FB01 placeholder is overwritten by SplitDeviceCode before the write.
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;

            Usb.Usb.SplitDeviceCode(address, out type, out shift);
            usb.WriteLongData(type, shift, value);
        }

        /// <summary>
        /// 自動チューニング開始
        /// </summary>
        /// <param name="gainIndex">ゲインの指標値</param>
        public void StartAutoTuning(int gainIndex)
        {
            // The gain is looked up first, so an invalid index throws before anything is sent to
            // the drive.
            int gainValue = GetGainPairValue(gainIndex);
            // The previous results are blanked, so the screen shows "---" until this run ends.
            InitializeAutoTuningResult();
            // The self-diagnosis mode is started and updated before the gain word is written.
            usb.StartSelfDiagnosisMode("D900", -1);
            usb.UpdateSelfDiagnosisMode();
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;

            Usb.Usb.SplitDeviceCode(atData_.TuningGain.Address, out type, out shift);

            // Writes 0 and then the gain value to the same word. 0 is also the value
            // StopAutoTuning writes.
            usb.WriteWordData(type, shift, 0);
            usb.WriteWordData(type, shift, gainValue);
        }

        /// <summary>
        /// 自動チューニング停止
        /// </summary>
        public void StopAutoTuning()
        {
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;

            Usb.Usb.SplitDeviceCode(atData_.TuningGain.Address, out type, out shift);

            // Only the gain word is cleared. The self-diagnosis mode is left to the caller (see
            // CheckAllowingToStopSelfDiagnosisMode and SelfDiagnosisCountDown).
            usb.WriteWordData(type, shift, 0);
        }

        /// <summary>
        /// 自動チューニングの状態を取得する
        /// </summary>
        /// <param name="gainIndex">ゲインの指標値</param>
        /// <param name="status">状態テキスト</param>
        /// <param name="toolTip">ツールテキスト</param>
        /// <param name="isTimeout">(出力)タイムアウト可否</param>
        /// <returns>状態値</returns>
        public Statuses GetAutoTuningStatus(int gainIndex, out string status, out string toolTip, out bool isTimeout)
        {
            // The outputs start empty and isTimeout starts false, so only the End branch can set
            // isTimeout.
            Statuses retStatus = Statuses.None;
            status = "";
            toolTip = "";
            isTimeout = false;

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;
            Usb.Usb.SplitDeviceCode(atData_.StatusData.Address, out type, out shift);

            // The raw status word is kept both as an enum for the switch and as an int for the
            // candidate lookup.
            int statusValue = usb.ReadLongData(type, shift);
            retStatus = (Statuses)statusValue;

            string alarmCaption = "";
            string alarmData = "";
            string alarmNoCaption = "";
            int alarmCode = 0;
            // Reads the current alarm. Only alarmCode and alarmData are used, to pick and fill the
            // text.
            des_.GetDeviceAlarm("AL", out alarmCaption, out alarmData, out alarmNoCaption, out alarmCode);

            // Stays -1 when the status is not a candidate, which leaves the status and tooltip
            // empty unless the step below moves it to 0.
            int index = -1;
            List<int> statusList = new List<int>();
            StringManipulations.ToIntValueList(atData_.StatusData.CandidateValue, out statusList);

            if (statusList.Contains(statusValue))
            {
                // Takes the first matching position, equal to statusList.IndexOf.
                for (int i = 0; i < statusList.Count; i++)
                {
                    if (statusList[i] == statusValue)
                    {
                        index = i;
                        break;
                    }
                }
            }

            //アラーム以外の時は次の候補に置き換える
            if ((Statuses.StopDuringOperation == retStatus) && (alarmCode == 0))
            {
                // Without an alarm, the candidate after the stop entry is used. For example, a
                // stop at position 4 shows the text at position 5, so the file must list that
                // extra entry next.
                index++;
            }

            // Looks up the text and tooltip at the final index. Missing entries leave empty
            // strings.
            GetStatusAndToolTip(index, out status, out toolTip);

            switch (retStatus)
            {
                case Statuses.End:
                    // Reaching End runs the FB filter handshake and reads the results, which can
                    // block for about a second while polling.
                    AutoTuningEnd(gainIndex, out isTimeout);
                    break;

                case Statuses.StopDuringOperation:
                    //アラーム時は置き換える
                    if (alarmCode != 0)
                    {
                        // With an alarm, the stop text is treated as a format string and its
                        // placeholder 0 receives the alarm data.
                        status = string.Format(status, alarmData);
                    }
                    break;

                default:
                    // 何もしない
                    break;
            }
            return retStatus;
        }

        /// <summary>
        /// 指定されているidでの状態と状態ツールチップを設定する。
        /// </summary>
        /// <param name="index">ステータスID</param>
        /// <param name="status">状態名</param>
        /// <param name="tooltip">ツールチップ</param>
        public void GetStatusAndToolTip(int index, out string status, out string tooltip)
        {
            status = "";
            tooltip = "";

            List<string> candidateList = new List<string>();
            // The status and tooltip lists are parsed separately, so one can be shorter than the
            // other and yield an empty string on its own.
            StringManipulations.ToStringValueList(LanguageXmlSettings.getTranslatedValue(atData_.StatusData.Candidate), out candidateList);
            if (0 <= index && candidateList.Count > index)
            {
                status = candidateList[index];
            }

            List<string> tooltipList = new List<string>();
            StringManipulations.ToStringValueList(LanguageXmlSettings.getTranslatedValue(atData_.StatusData.TooltipCandidate), out tooltipList);
            if (0 <= index && tooltipList.Count > index)
            {
                tooltip = tooltipList[index];
            }
        }

        /// <summary>
        /// 自動チューニング終了準備
        /// </summary>
        /// <param name="gainIndex">ゲインの指標値</param>
        /// <param name="isTimeout">(出力)タイムアウト可否</param>
        private void AutoTuningEnd(int gainIndex, out bool isTimeout)
        {
            // The FB filter runs first so its outcome sets isTimeout. The results are read
            // afterwards whether or not it timed out.
            isTimeout = !ExecuteFBFilter();
            string inertiaValue = INVALID_DATA;
            string viscousFrictionValue = INVALID_DATA;
            // The boolean result is ignored. On failure both texts come back as empty strings, so
            // the screen shows blanks rather than "---".
            GetInertiaAndViscousFrictionValue(gainIndex, out inertiaValue, out viscousFrictionValue);

            InertiaText = inertiaValue;
            ViscousFrictionText = viscousFrictionValue;
        }

        /// <summary>
        /// 慣性モーメントと粘性摩擦係数を取得する
        /// </summary>
        /// <param name="gainIndex">ゲインの指標値</param>
        /// <param name="inertiaResult">(出力)慣性モーメント値</param>
        /// <param name="viscousFrictionResult">(出力)粘性摩擦係数</param>
        /// <returns>取得結果 true:取得成功,false;失敗</returns>
        private bool GetInertiaAndViscousFrictionValue(int gainIndex, out string inertiaResult, out string viscousFrictionResult)
        {
            inertiaResult = "";
            viscousFrictionResult = "";

            int inertiaValue = 0;
            int viscousFrictionValue = 0;

            // Only gain indexes 0 to 3 read the drive. Any other index leaves both values at 0 and
            // still formats them.
            switch (gainIndex)
            {
                case AutoTuningModel.GAIN0_INDEX:
                    // Positions 0 and 0 are passed to the parser, and a failed read yields 0
                    // through GetDeviceValue's catch.
                    inertiaValue = GetDeviceValue(atData_.Gain0.InertiaAddress, 0, 0);
                    viscousFrictionValue = GetDeviceValue(atData_.Gain0.ViscousFrictionAddress, 0, 0);
                    break;

                case AutoTuningModel.GAIN1_INDEX:
                    inertiaValue = GetDeviceValue(atData_.Gain1.InertiaAddress, 0, 0);
                    viscousFrictionValue = GetDeviceValue(atData_.Gain1.ViscousFrictionAddress, 0, 0);
                    break;

                case AutoTuningModel.GAIN2_INDEX:
                    inertiaValue = GetDeviceValue(atData_.Gain2.InertiaAddress, 0, 0);
                    viscousFrictionValue = GetDeviceValue(atData_.Gain2.ViscousFrictionAddress, 0, 0);
                    break;

                case AutoTuningModel.GAIN3_INDEX:
                    inertiaValue = GetDeviceValue(atData_.Gain3.InertiaAddress, 0, 0);
                    viscousFrictionValue = GetDeviceValue(atData_.Gain3.ViscousFrictionAddress, 0, 0);
                    break;
            }

            //下駄履き係数を取得する
            List<string> rateList = new List<string>();
            StringManipulations.ToStringValueList(atData_.P160Range.Candidate, out rateList);
            // The current P160 range value is read from the drive and matched against the file's
            // candidate values.
            int rateValue = GetDeviceValue(atData_.P160Range.Address, atData_.P160Range.StartPos, atData_.P160Range.EndPos);

            List<int> rateKeyList = new List<int>();
            StringManipulations.ToIntValueList(atData_.P160Range.CandidateValue, out rateKeyList);
            // Fails when the drive value is not a known candidate.
            if (!rateKeyList.Contains(rateValue))
            {
                return false;
            }

            int index = rateKeyList.IndexOf(rateValue);
            // Fails when the text list is shorter than the value list, instead of throwing.
            if (index >= rateList.Count)
            {
                return false;
            }
            string rateText = rateList[index];

            double rate = 1;
            // The matched candidate text must parse as a number, using the current culture.
            if (!double.TryParse(rateText, out rate))
            {
                return false;
            }

            // The number of decimals in the rate sets the display precision of both raw results,
            // so both use the same scale.
            int digit = UnitUtility.GetPrecisionLength(rate);

            inertiaResult = UnitUtility.GetRoundedString(inertiaValue, digit);
            viscousFrictionResult = UnitUtility.GetRoundedString(viscousFrictionValue, digit);

            return true;
        }

        /// <summary>
        /// FBフィルタを実行する。
        /// </summary>
        /// <returns>true：通信成功、false：通信失敗</returns>
        public bool ExecuteFBFilter()
        {
            // Stays true unless the polling loop below runs out of time.
            bool verifying = true;
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.FB01;
            int shift = 0;
            Usb.Usb.SplitDeviceCode(atData_.FBFilterSetting.Address, out type, out shift);
            // Writes the current setting value to the drive's setting word before polling it.
            usb.WriteWordData(type, shift, FBFilterSettingValue);

            int currentTime = 0;
            ZalroRo.Application.Data.Const.Status.FBFilterSetting fbValue
                = ZalroRo.Application.Data.Const.Status.FBFilterSetting.EstimateActive;

            // fbValue starts at EstimateActive so the loop body runs at least once.
            while (fbValue != ZalroRo.Application.Data.Const.Status.FBFilterSetting.Invalid)
            {
                fbValue = (ZalroRo.Application.Data.Const.Status.FBFilterSetting)GetFBFilterSettingDeviceValue();
                // The loop sleeps after every read, even one that already returned Invalid. After
                // the eleventh read, currentTime is 1100, which exceeds 1000, so at most eleven
                // reads are made, over about 1.1 s.
                System.Threading.Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);
                currentTime += FB_FILTER_RECIEVED_INTERVAL;
                if (currentTime > FB_FILTER_TIMEOUT)
                {
                    verifying = false;
                    break;
                }
            }

            // The RAM to EEPROM copy of order and frequency runs whether or not the wait timed
            // out.
            WriteFBFilterRAMToEEPROM();

            // Checks the local setting, not the last value polled. If it is not Invalid, the order
            // and frequency computed by the drive are read back for display.
            if (FBFilterSetting != ZalroRo.Application.Data.Const.Status.FBFilterSetting.Invalid)
            {
                RecieveFBFilterOrderAndFrequency();
            }
            return verifying;
        }

        /// <summary>
        /// セルフ診断完了を可能かどうかを取得する。
        /// </summary>
        /// <returns>true:可能、false:不可能</returns>
        public bool CheckAllowingToStopSelfDiagnosisMode()
        {
            // Forwards the drive's answer. The screen calls this before ending self-diagnosis.
            return usb.IsEnableStopSelfDiagnosisMode();
        }

        /// <summary>
        /// SELF.Fをカウントダウンする
        /// </summary>
        public void SelfDiagnosisCountDown()
        {
            // Guarded against a null Usb object, unlike the other forwarding methods.
            if (usb != null)
            {
                usb.SelfDiagnosisCountDown();
            }
        }


        #endregion デバイス通信メソッド
    }
}
