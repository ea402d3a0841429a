/*
 * Backs the wizard window shown when a file is opened. It exposes the settings held in a
 * FileOpenWizardModel to the view, checks typed numbers before passing them on, and drives the
 * window through Prism interaction requests. Most properties read or write the model directly, and
 * the model's PropertyChanged events are raised again under the same names so bindings refresh.
 * OnInitialize runs the start-up chain: file checks, previous settings, a confirmation to apply
 * the Visibility file, the encoder type taken from MotorEncoder, and the RENISHAW file, closing
 * the window at any failure. OK or Cancel then reports a Confirmation result through
 * SetDialogResultRequest and closes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Log;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using System.Windows;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// ファイルオープン時ウィザードViewModelクラス
    /// </summary>
    internal class FileOpenWizardViewModel : ZalroRo.Common.Mvvm.ViewModel.ViewModel
    {
        /// <summary>
        /// OnInitialize compares MotorEncoder against these two strings, with an exact,
        /// case-sensitive match. STANDARD_ENCODER selects INC and IPU_ENCODER selects ABS; any
        /// other text selects neither.
        /// </summary>
        private const string STANDARD_ENCODER = "STANDARD";
        private const string IPU_ENCODER = "IPU";

        /// <summary>
        /// Event id passed to every Logger.Debug call in OnInitialize, so all start-up trace lines
        /// from this wizard share one id.
        /// </summary>
        public const int LOG_EVENT_ID = 2060401;
        /// <summary>
        /// These message texts are looked up once per instance, when its fields are initialised,
        /// and reused for every later validation error.
        /// </summary>
        private readonly string NOT_INTEGER_MESSAGE = LanguageXmlSettings.getTranslatedValue("_@_commonNotIntegerMessage");
        private readonly string OUT_OF_RANGE_VALUE_MESSAGE = LanguageXmlSettings.getTranslatedValue("_@_commonOverIntegerScopeMessage");
        /// <summary>
        /// UNIT_BRACKET and RANGE_BRACKET are used as string.Format patterns. A unit fills argument
        /// 0, and a range gets its formatted minimum and maximum as arguments 0 and 1.
        /// </summary>
        private readonly string UNIT_BRACKET = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardUnitBracket");
        private readonly string RANGE_BRACKET = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRangeBracket");
        private readonly string READ_ABS_ENCODER_MESSAGE = LanguageXmlSettings.getValue("fileOpenWizardReadABSEncoderMessage");
        /// <summary>
        /// Holds nearly all wizard state. The constructor subscribes to this instance's
        /// PropertyChanged, so assigning another model here later would leave the new one without
        /// forwarded notifications.
        /// </summary>
        public FileOpenWizardModel fileOpenWizardModelInstance = new FileOpenWizardModel();

        //マーカー位置関連

        /// <summary>
        /// マーカー位置ヘッダー
        /// </summary>
        public string TargetPositionHeader
        {
            get
            {
                return fileOpenWizardModelInstance.TargetPositionHeader;
            }
        }

        /// <summary>
        /// マーカー位置画像
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource MarkerPositionImage
        {
            get
            {
                return fileOpenWizardModelInstance.MarkerPositionImage;
            }
        }

        /// <summary>
        /// 中間位置チェック
        /// </summary>
        public bool MiddleMarkerPositionIsCheck
        {
            get
            {
                // The setter only passes the value to the model and raises nothing itself. Any
                // view refresh must come from the model's own PropertyChanged, which
                // ModelPropertyChanged forwards.
                return fileOpenWizardModelInstance.MiddleMarkerPositionIsCheck;
            }
            set
            {
                fileOpenWizardModelInstance.MiddleMarkerPositionIsCheck = value;
            }
        }

        /// <summary>
        /// 中間位置説明
        /// </summary>
        public string MiddleMarkerToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.MiddleMarkerToolTip;
            }
        }

        /// <summary>
        /// 開始位置チェック
        /// </summary>
        public bool StartMarkerPositionIsCheck
        {
            get
            {
                return fileOpenWizardModelInstance.StartMarkerPositionIsCheck;
            }
            set
            {
                fileOpenWizardModelInstance.StartMarkerPositionIsCheck = value;
            }
        }

        /// <summary>
        /// 開始位置説明
        /// </summary>
        public string StartMarkerToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.StartMarkerToolTip;
            }
        }

        /// <summary>
        /// 終了位置チェック
        /// </summary>
        public bool EndMarkerPositionIsCheck
        {
            get
            {
                return fileOpenWizardModelInstance.EndMarkerPositionIsCheck;
            }
            set
            {
                fileOpenWizardModelInstance.EndMarkerPositionIsCheck = value;
            }
        }

        /// <summary>
        /// 終了位置説明
        /// </summary>
        public string EndMarkerToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.EndMarkerToolTip;
            }
        }

        /// <summary>
        /// マーカー設定説明
        /// </summary>
        public string MarkerToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.MarkerToolTip;
            }
        }


        //エンコーダ設定関連
        /// <summary>
        /// エンコーダINCチェック
        /// </summary>
        public bool EncoderINCIsCheck
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderINCIsCheck;
            }
            set
            {
                fileOpenWizardModelInstance.EncoderINCIsCheck = value;
            }
        }

        /// <summary>
        /// エンコーダINCチェック判定
        /// </summary>
        private bool encoderINCIsEnabled_;
        /// <summary>
        /// Has no setter. The backing field is set to true only in OnInitialize, for the STANDARD
        /// encoder, and OnInitialize raises this property's change itself.
        /// </summary>
        public bool EncoderINCIsEnabled
        {
            get
            {
                return encoderINCIsEnabled_;
            }
        }

        /// <summary>
        /// エンコーダINC説明
        /// </summary>
        public string EncoderINCToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderINCToolTip;
            }
        }

        /// <summary>
        /// エンコーダABSチェック
        /// </summary>
        public bool EncoderABSIsCheck
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderABSIsCheck;
            }
            set
            {
                fileOpenWizardModelInstance.EncoderABSIsCheck = value;
            }
        }

        /// <summary>
        /// エンコーダABSチェック判定
        /// </summary>
        private bool encoderABSIsEnabled_;
        /// <summary>
        /// Same pattern as EncoderINCIsEnabled. The field becomes true only in OnInitialize, when
        /// MotorEncoder is IPU_ENCODER.
        /// </summary>
        public bool EncoderABSIsEnabled
        {
            get
            {
                return encoderABSIsEnabled_;
            }
        }

        /// <summary>
        /// エンコーダABS説明
        /// </summary>
        public string EncoderABSToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderABSToolTip;
            }
        }

        /// <summary>
        /// エンコーダ分解能設定値
        /// </summary>
        public string EncoderResolutionValue
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderResolutionValue;
            }
            // Validates before storing, in a fixed order: parse, range check, then, for INC only,
            // the starting point offset update. Any failure shows an error and returns, so the
            // model keeps its previous text.
            set
            {

                // The parsed number is used only for the checks; the model still receives the
                // original text. For example, "1e3" parses as 1000 under double.TryParse's default
                // styles and, if in range, is stored as "1e3".
                double dValue = 0;

                if (!double.TryParse(value, out dValue))
                {
                    ShowMessage(NOT_INTEGER_MESSAGE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The accepted range belongs to the model. This setter only reports
                // OUT_OF_RANGE_VALUE_MESSAGE when the model refuses.
                if (!fileOpenWizardModelInstance.IsInRangeEncoderResolution(dValue))
                {
                    ShowMessage(OUT_OF_RANGE_VALUE_MESSAGE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                //エンコーダタイプがINC(標準機)の場合
                if (EncoderINCIsCheck)
                {
                    // With INC checked, a new resolution must first let the model recompute the
                    // starting point offset. If that fails, the resolution is not stored either,
                    // so the two values stay consistent.
                    if (!fileOpenWizardModelInstance.UpdateStartingPointOffset(dValue))
                    {
                        string message = LanguageXmlSettings.getValue("fileOpenWizardStartingPointOffsetError");
                        ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // Reached only after every check passes. No notification is raised here; the Enter
                // key command raises it afterwards.
                fileOpenWizardModelInstance.EncoderResolutionValue = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能単位
        /// </summary>
        public string EncoderResolutionUnit
        {
            get
            {
                return string.Format(UNIT_BRACKET, fileOpenWizardModelInstance.EncoderResolutionUnit);
            }
        }

        /// <summary>
        /// エンコーダ分解能範囲
        /// </summary>
        public string EncoderResolutionRange
        {
            get
            {
                // Rebuilt from the model's current minimum, maximum and precision on each read.
                // The view only re-reads it when the property is raised, as OnInitialize does
                // after the settings file is loaded.
                return string.Format(RANGE_BRACKET, fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.EncoderResolutionMinValue, fileOpenWizardModelInstance.EncoderResolutionPrecision), fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.EncoderResolutionMaxValue, fileOpenWizardModelInstance.EncoderResolutionPrecision));
            }
        }

        /// <summary>
        /// エンコーダ分解能説明
        /// </summary>
        public string EncoderResolutionToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.EncoderResolutionToolTip;
            }
        }

        /// <summary>
        /// メジャリング位置オフセット設定値
        /// </summary>
        public string StartingOffsetValue
        {
            get
            {
                return fileOpenWizardModelInstance.StartingOffsetValue;
            }
            // Same parse-then-range pattern as EncoderResolutionValue, but with the model's
            // generic CheckMinMaxValue and no dependence on the encoder type.
            set
            {

                double dValue = 0;

                if (!double.TryParse(value, out dValue))
                {
                    ShowMessage(NOT_INTEGER_MESSAGE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!fileOpenWizardModelInstance.CheckMinMaxValue(dValue, fileOpenWizardModelInstance.StartingOffsetMinValue, fileOpenWizardModelInstance.StartingOffsetMaxValue))
                {
                    ShowMessage(OUT_OF_RANGE_VALUE_MESSAGE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                fileOpenWizardModelInstance.StartingOffsetValue = value;
            }
        }

        /// <summary>
        /// メジャリング位置オフセット単位
        /// </summary>
        public string StartingOffsetUnit
        {
            get
            {
                return string.Format(UNIT_BRACKET, fileOpenWizardModelInstance.StartingOffsetUnit);
            }
        }

        /// <summary>
        /// メジャリング位置オフセット範囲
        /// </summary>
        public string StartingOffsetRange
        {
            get
            {
                // The precision passed here is the literal 1, while the other range properties
                // take their precision from the model.
                return string.Format(RANGE_BRACKET, fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.StartingOffsetMinValue, 1), fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.StartingOffsetMaxValue, 1));
            }
        }

        /// <summary>
        /// メジャリング位置オフセット説明
        /// </summary>
        public string StartingOffsetToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.StartingOffsetToolTip;
            }
        }

        /// <summary>
        /// メジャリング位置オフセット編集不可
        /// </summary>
        private bool offsetIsReadOnly_;
        /// <summary>
        /// Unlike most properties here, this one has its own backing field and raises its change in
        /// the setter. OnInitialize sets it to true for STANDARD and to false for every other
        /// encoder value.
        /// </summary>
        public bool OffsetIsReadOnly
        {
            get
            {
                return offsetIsReadOnly_;
            }
            set
            {
                offsetIsReadOnly_ = value;
                this.RaisePropertyChanged(() => this.OffsetIsReadOnly);
            }
        }

        //計測条件設定関連
                
        /// <summary>
        /// 計測ストローク設定値
        /// </summary>
        public string MeasurementStrokeValue
        {
            get
            {
                return fileOpenWizardModelInstance.MeasurementStrokeValue;
            }
            // Passes the text to the model as is; this view model does no parse or range check for
            // the stroke value.
            set
            {
                fileOpenWizardModelInstance.MeasurementStrokeValue = value;
            }
        }

        /// <summary>
        /// 計測ストローク単位
        /// </summary>
        public string MeasurementStrokeUnit
        {
            get
            {
                return string.Format(UNIT_BRACKET, fileOpenWizardModelInstance.MeasurementStrokeUnit);
            }
        }

        /// <summary>
        /// 計測ストローク範囲
        /// </summary>
        public string MeasurementStrokeRange
        {
            get
            {
                return string.Format(RANGE_BRACKET, fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.MeasurementStrokeMinValue, fileOpenWizardModelInstance.MeasurementStrokePrecision), fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.MeasurementStrokeMaxValue, fileOpenWizardModelInstance.MeasurementStrokePrecision));
            }
        }

        /// <summary>
        /// 計測ストローク説明
        /// </summary>
        public string MeasurementStrokeToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.MeasurementStrokeToolTip;
            }
        }

        /// <summary>
        /// 計測刻み幅設定値
        /// </summary>
        public string MeasurementIntervalValue
        {
            get
            {
                return fileOpenWizardModelInstance.MeasurementIntervalValue;
            }
            // Like MeasurementStrokeValue, the text goes to the model unchanged.
            set
            {
                fileOpenWizardModelInstance.MeasurementIntervalValue = value;
            }
        }

        /// <summary>
        /// 計測刻み幅単位
        /// </summary>
        public string MeasurementIntervalUnit
        {
            get
            {
                return string.Format(UNIT_BRACKET, fileOpenWizardModelInstance.MeasurementIntervalUnit);
            }
        }

        /// <summary>
        /// 計測刻み幅単位範囲
        /// </summary>
        public string MeasurementIntervalRange
        {
            get
            {
                return string.Format(RANGE_BRACKET, fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.MeasurementIntervalMinValue, fileOpenWizardModelInstance.MeasurementIntervalPrecision), fileOpenWizardModelInstance.FormatString(fileOpenWizardModelInstance.MeasurementIntervalMaxValue, fileOpenWizardModelInstance.MeasurementIntervalPrecision));
            }
        }

        /// <summary>
        /// 計測刻み幅説明
        /// </summary>
        public string MeasurementIntervalToolTip
        {
            get
            {
                return fileOpenWizardModelInstance.MeasurementIntervalToolTip;
            }
        }

        //ファイル読み込み関連
        /// <summary>
        /// データセット
        /// </summary>
        public SetFreeCurvePatternDataSet DataSet
        {
            get
            {
                // Passes straight through to the model's data set.
                return fileOpenWizardModelInstance.DataSet;
            }
            set
            {
                fileOpenWizardModelInstance.DataSet = value;
            }
        }

        /// <summary>
        /// モーターエンコーダ
        /// </summary>
        private string motorEncoder;
        /// <summary>
        /// Kept in this view model rather than the model. OnInitialize reads it once to pick the
        /// encoder type, so it must be set before initialization runs. The setter raises no
        /// notification.
        /// </summary>
        public string MotorEncoder
        {
            get
            {
                return motorEncoder;
            }
            set
            {
                motorEncoder = value;
            }
        }
        /// <summary>
        /// Visibilityファイルパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return fileOpenWizardModelInstance.VisibilityFilePath;
            }
            set
            {
                fileOpenWizardModelInstance.VisibilityFilePath = value;
            }
        }

        /// <summary>
        /// RENISHAWファイルパス
        /// </summary>
        private string renishawFilePath;
        /// <summary>
        /// OnInitialize passes this path to ReadRenishawFile, so it must also be set before
        /// initialization.
        /// </summary>
        public string RenishawFilePath
        {
            get
            {
                return renishawFilePath;
            }
            set
            {
                renishawFilePath = value;
            }
        }

        /// <summary>
        /// ソフトウェア名
        /// </summary>
        public string SoftwareName
        {
            get
            {
                return fileOpenWizardModelInstance.SoftwareName;
            }
        }

        /// <summary>
        /// エンコーダ分解能エンターキー入力コマンド
        /// </summary>
        private DelegateCommand<object> encoderResolutionEnterKeyPressedCommand_;
        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand<object> EncoderResolutionEnterKeyPressedCommand
        {
            get
            {
                if (encoderResolutionEnterKeyPressedCommand_ == null)
                {
                    encoderResolutionEnterKeyPressedCommand_ = new DelegateCommand<object>(EncoderResolutionEnterKeyPressedExcecute);
                }
                return encoderResolutionEnterKeyPressedCommand_;
            }
        }
        /// <summary>
        /// The command parameter is expected to be the typed text. A non-string becomes null
        /// through "as", and double.TryParse fails on null, so the setter shows the not-a-number
        /// error and leaves the model unchanged.
        /// </summary>
        private void EncoderResolutionEnterKeyPressedExcecute(object text)
        {
            this.EncoderResolutionValue = text as string;
            // Raised whether or not the setter accepted the text. The binding then re-reads the
            // getter, so after a rejection the box shows the model's previous value again.
            this.RaisePropertyChanged(() => this.EncoderResolutionValue);
        }

        /// <summary>
        /// IPU倍率計測位置補正値エンターキー入力コマンド
        /// </summary>
        private DelegateCommand<object> ipuMagnificationEnterKeyPressedCommand_;
        public DelegateCommand<object> IpuMagnificationEnterKeyPressedCommand
        {
            get
            {
                if (ipuMagnificationEnterKeyPressedCommand_ == null)
                {
                    ipuMagnificationEnterKeyPressedCommand_ = new DelegateCommand<object>(IpuMagnificationEnterKeyPressedExcecute);
                }
                return ipuMagnificationEnterKeyPressedCommand_;
            }
        }
        private void IpuMagnificationEnterKeyPressedExcecute(object text)
        {
            // Enter in this box validates and stores through the StartingOffsetValue setter, then
            // refreshes the same way as the resolution command.
            this.StartingOffsetValue = text as string;
            this.RaisePropertyChanged(() => this.StartingOffsetValue);
        }

        #region PrismCommand
        /// <summary>
        /// OKボタン押下時コマンド
        /// </summary>
        private DelegateCommand oKCommand_;
        public DelegateCommand OKCommand
        {
            get
            {
                if (oKCommand_ == null)
                {
                    oKCommand_ = new DelegateCommand(OKExecute);
                }
                return oKCommand_;
            }
        }

        /// <summary>
        /// OKボタン押下時処理
        /// </summary>
        private void OKExecute()
        {
            // Only the OK path asks the model to apply the RENISHAW data. Cancel skips this call
            // entirely.
            fileOpenWizardModelInstance.SetRenishawDatas();

            // Confirmed = true tells whoever handles SetDialogResultRequest that OK was chosen.
            // The raise uses the backing field, which exists only after the SetDialogResultRequest
            // getter has been read.
            Confirmation confirmation = new Confirmation();
            confirmation.Confirmed = true;

            //ウィンドウクローズ
            setDialogResultRequest_.Raise(confirmation,
            n =>
            {
            });

            // The result is sent before the close request, so the handler sees it before the
            // window closes.
            CloseAction();
        }

        /// <summary>
        /// Cancelボタン押下時コマンド
        /// </summary>
        private DelegateCommand cancelCommand_;
        public DelegateCommand CancelCommand
        {
            get
            {
                if (cancelCommand_ == null)
                {
                    cancelCommand_ = new DelegateCommand(CancelExcecute);
                }
                return cancelCommand_;
            }
        }

        /// <summary>
        /// Cancelボタン押下時処理
        /// </summary>
        private void CancelExcecute()
        {
            // Cancel sends Confirmed = false and makes no model call, so nothing is applied.
            Confirmation confirmation = new Confirmation();
            confirmation.Confirmed = false;

            //ウィンドウクローズ
            setDialogResultRequest_.Raise(confirmation,
                n =>
            {
            });

            CloseAction();

        }

        /// <summary>
        /// 通知要求 Visibilityファイル反映時通知メッセージ用
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;
        /// <summary>
        /// The four interaction request fields are created only inside their getters. The private
        /// methods raise the fields directly, so a raise before the view has read the matching
        /// property would throw NullReferenceException.
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (visibilityFileReflectRequest_ == null)
                {
                    visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }
                return visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// 通知要求 汎用メッセージ通知用
        /// </summary>
        private InteractionRequest<ShowMessageNotification> showMessageRequest_;
        public IInteractionRequest ShowMessageRequest
        {
            get
            {
                if (showMessageRequest_ == null)
                {
                    showMessageRequest_ = new InteractionRequest<ShowMessageNotification>();
                }
                return showMessageRequest_;
            }
        }

        /// <summary>
        /// 通知要求 ウィンドウクローズ通知
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeRequest_;
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (closeRequest_ == null)
                {
                    closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return closeRequest_;
            }
        }

        /// <summary>
        /// 要求通知 ダイアログリザルト返信
        /// </summary>
        private InteractionRequest<Confirmation> setDialogResultRequest_;
        public IInteractionRequest SetDialogResultRequest
        {
            get
            {
                if (setDialogResultRequest_ == null)
                {
                    setDialogResultRequest_ = new InteractionRequest<Confirmation>();
                }
                return setDialogResultRequest_;
            }
        }
        
        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileOpenWizardViewModel()
        {
            //プロパティ変更通知イベント登録
            fileOpenWizardModelInstance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ModelPropertyChanged);

        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // The base initialization runs before any wizard logic.
            base.OnInitialize(parameter);

            //Visibilityファイルと文言ファイルの存在チェック
            if (fileOpenWizardModelInstance.CheckVisibilityAndLanguageFile())
            {
                // Reached only when the model reports that the Visibility and language files are
                // present. Otherwise the else branch closes the window without a message from this
                // class.
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardViewModel/OnInitialize/{0}", new object[] { "Visibilityファイルと文言ファイル正常" });

                //前回設定ファイル読み込み
                if (fileOpenWizardModelInstance.ReadSettingFile())
                {
                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardViewModel/OnInitialize/{0}", new object[] { "画面情報設定ファイル読み込み" });

                    // The Visibility file path is obtained from the model before the user is asked
                    // whether to apply it.
                    fileOpenWizardModelInstance.GetVisibilityFilePath();

                    //Visibilityファイル反映の確認メッセージ表示
                    Confirmation confirmation = new Confirmation();
                    // Set to true only inside the callback, when the user declines the Visibility
                    // file confirmation.
                    bool reflectCanceled = false;
                    this.visibilityFileReflectRequest_.Raise(confirmation,
                        n =>
                        {
                            //中止を押下された場合
                            if (!n.Confirmed)
                            {
                                reflectCanceled = true;
                                // A declined confirmation closes the window directly from the
                                // callback.
                                CloseAction();
                            }
                        });
                    // The flag is read right after Raise, so a cancellation is seen here when the
                    // callback ran before Raise returned. The method then stops without setting
                    // the encoder type or reading the RENISHAW file.
                    if (reflectCanceled)
                    {
                        return;
                    }

                    // The range texts depend on limits loaded by ReadSettingFile, so the view is
                    // told to re-read all four.
                    this.RaisePropertyChanged(() => this.EncoderResolutionRange);
                    this.RaisePropertyChanged(() => this.StartingOffsetRange);
                    this.RaisePropertyChanged(() => this.MeasurementStrokeRange);
                    this.RaisePropertyChanged(() => this.MeasurementIntervalRange);

                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardViewModel/OnInitialize/{0}", new object[] { "Visibilityファイル反映完了" });

                    //エンコードタイプの設定
                    GlobalVariableSet gData = GlobalVariableSet.Instance;

                    // Worked cases: "STANDARD" checks and enables INC and later makes the offset
                    // read-only. "IPU" checks and enables ABS, leaves the offset editable and
                    // shows the ABS warning. Null or any other text sets neither choice, yet still
                    // falls into the final else, so the offset is editable and the ABS warning
                    // appears.
                    string encorderType = MotorEncoder;
                    if (encorderType == STANDARD_ENCODER)
                    {
                        EncoderINCIsCheck = true;
                        encoderINCIsEnabled_ = true;
                    }
                    else if (encorderType == IPU_ENCODER)
                    {
                        EncoderABSIsCheck = true;
                        encoderABSIsEnabled_ = true;
                    }
                    // Both enabled flags lack setters, so their changes are raised here even when
                    // neither flag changed.
                    this.RaisePropertyChanged(() => this.EncoderINCIsEnabled);
                    this.RaisePropertyChanged(() => this.EncoderABSIsEnabled);

                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardViewModel/OnInitialize/{0}", new object[] { "エンコーダタイプの設定完了" });


                    // Filled by ReadRenishawFile through its out parameter. On failure it is shown
                    // as the error text.
                    string result = "";
                    //RENISHAW情報ファイル読込み
                    if (!fileOpenWizardModelInstance.ReadRenishawFile(this.RenishawFilePath, out result))
                    {
                        // A failed RENISHAW read shows the model's message and closes the window
                        // before OffsetIsReadOnly is set.
                        this.ShowMessage(result, MessageBoxButton.OK, MessageBoxImage.Error);
                        //初期化中にウィンドウがまだ生成されていないのでクローズ
                        CloseAction();
                        return;
                    }
                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardViewModel/OnInitialize/{0}", new object[] { "RENISHAWファイルの読込完了" });

                    // Decides editability only after the RENISHAW file has been read successfully.
                    if (encorderType == STANDARD_ENCODER)
                    {
                        OffsetIsReadOnly = true;
                    }
                    else
                    {
                        OffsetIsReadOnly = false;
                        // Shown for every non-STANDARD encoder value, not only IPU_ENCODER.
                        this.ShowABSEncoderMessage();

                    }

                }
                else
                {
                    // ReadSettingFile returned false: a generic control-setting error is shown and
                    // the window is closed.
                    this.ShowMessage(LanguageXmlSettings.getTranslatedValue("_@_commonControlSettingFileError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    //初期化中にウィンドウがまだ生成されていないのでクローズ
                    CloseAction();
                }

            }
            else
            {
                //初期化中にウィンドウがまだ生成されていないのでクローズ
                CloseAction();
            }
        }

        /// <summary>
        /// 終了時処理
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnUninitialize(object parameter)
        {
            // No clean-up beyond the base class; the model's PropertyChanged subscription is not
            // removed here.
            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// ウィンドウクローズ処理
        /// </summary>
        private void CloseAction()
        {
            // Every close path in this class goes through here. The callback is empty, so the
            // result of the close notification is ignored.
            CloseWindowNotification notification = new CloseWindowNotification();
            closeRequest_.Raise(notification,
                CloseWindowConfirmation =>
                {
                });
        }

        /// <summary>
        /// プロパティ変更通知処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント</param>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the model's property name unchanged. A view binding refreshes only if that
            // name matches a property of this view model, such as EncoderResolutionUnit, whose
            // getter then formats the model value again.
            this.RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// 汎用メッセージ通知
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="button">形式ボタン</param>
        /// <param name="icon">形式アイコン</param>
        private void ShowMessage(string message, MessageBoxButton button, MessageBoxImage icon)
        {
            // Packs the text, button and icon into one notification. The callback is empty, so the
            // caller learns nothing about which button was pressed.
            ShowMessageNotification notification = new ShowMessageNotification();
            notification.Message = message;
            notification.ButtonStyle = button;
            notification.IconStyle = icon;
            this.showMessageRequest_.Raise(notification,
                n =>
                {
                });

        }

        /// <summary>
        /// ABSエンコード読み込み時通知メッセージ通知
        /// </summary>
        private void ShowABSEncoderMessage()
        {
            // Uses the warning icon instead of error, because this message accompanies a
            // successful load with a non-STANDARD encoder.
            ShowMessage(READ_ABS_ENCODER_MESSAGE, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

    }
}
