/*
 * Backs a WPF dialog for choosing a unit system, decimal command unit and electronic gear values,
 * and keeps all of that state in a UnitAndElectronicGearSettingModel built from the
 * GearSettingParamData given to the constructor. OnInitialize loads the model, checks the stored
 * parameters against what the model allows, and may ask the user to accept revised units. Each
 * setter has the model validate the change and shows confirmation or error dialogs. Only an
 * accepted change is written and marked as changed. The Set command flags the data for saving and
 * closes; GetNewGearSettingParameter returns new parameters only after Set.
 */
using System.Collections.Generic;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using ZalroRo.Application.Xml;
using Microsoft.Practices.Prism;

namespace ZalroRo.Application.Windows.ViewModel
{   
    /// <summary>
    /// ユニット量の設定ガイド_ViewModelクラス
    /// </summary>
    class UnitAndElectronicGearSettingViewModel : global::ZalroRo.Common.Mvvm.ViewModel.ViewModel
    {
        #region プライベート変数
        /// <summary>
        /// ユニットガイドの設定モデル
        /// </summary>
        private UnitAndElectronicGearSettingModel gearSettingModel_;

        /// <summary>
        /// Composite format text whose {0} is filled with the detail text from
        /// CheckMachineMovementRevise; it is looked up once, when each instance is constructed.
        /// </summary>
        private readonly string INVALID_PARAMETERS_INFO = LanguageXmlSettings.getValue("unitGearSetting_InvalidParametersInfo");


        /// <summary>
        /// モデル：ユニットタイプ表示リスト
        /// </summary>
        private List<SettingUnitType> unitTypeVisibilityList_ { get { return gearSettingModel_.AutoUnitVisibilityList; } }

        /// <summary>
        /// データ保存区分
        /// </summary>
        private bool saveDataFlg_;
        #endregion

        #region 変数
        /// <summary>
        /// EEPROM Motor種類
        /// </summary>
        public string MotorType
        {
            // Read-only pass-through to the model; OnInitialize raises its change notification
            // last, so the view sees the value that Initialize loaded.
            get
            {
                return gearSettingModel_.MotorType;
            }
        }

        /// <summary>
        /// 設定モード
        /// </summary>
        public SettingMode SettingMode
        {
            // Every read goes to the model, so the dialog shows whatever mode the model holds,
            // including one set directly by OnInitialize.
            get { return gearSettingModel_.SettingMode; }
            set
            {
                // Re-selecting the current mode does nothing: no dialog, no dirty flag and no
                // notifications.
                if (value != SettingMode)
                {
                    // These out values are filled by CheckUnitsRevise; messageContent holds a
                    // language key (or empty text), not display text, until it is translated
                    // below.
                    SettingUnitType settingUnit;
                    CommandUnitType commandUnit;
                    string messageContent;
                    MessageBoxButton buttonStayle;
                    MessageBoxImage imageStayle;

                    //単位体系切替変更チェック
                    if (!gearSettingModel_.CheckUnitsRevise(value, out settingUnit, out commandUnit, out messageContent, out buttonStayle, out imageStayle))
                    {
                        //自動選択時に、モータ動作量、モータ移動量の単位が適合しない場合
                        if (!gearSettingModel_.CheckMachineMovementRevise(value, settingUnit, commandUnit, out messageContent))
                        {
                            //パラメータ未設定で更新できますか
                            messageContent = string.Format(INVALID_PARAMETERS_INFO, messageContent);
                            // ShowMessage returns only after Raise, and Result is read at once. A
                            // null Result compares unequal to OK, so a dialog that leaves Result
                            // unset counts as a cancel and the mode stays unchanged.
                            MessageBoxResult? result = ShowMessage(messageContent, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk).Result;
                            if (result != MessageBoxResult.OK)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // When CheckUnitsRevise reports a revision, the key decides the dialog:
                        // the decimal-unit key adds the current and proposed command units as
                        // "old=>new", another non-empty key is shown translated, and an empty key
                        // passes with no dialog.
                        if (messageContent == "unitGearSetting_DecimalUnitChangeInfo")
                        {
                            // The left side is the command unit currently selected, read before
                            // the model is changed, and the right side is the unit the model
                            // proposes for the new mode.
                            messageContent = LanguageXmlSettings.getValue(messageContent) + gearSettingModel_.ConvertCommandUnitType(SelectCommandUnit).ToString() + "=>" + gearSettingModel_.ConvertCommandUnitType(commandUnit).ToString();

                            MessageBoxResult? result = ShowMessage(messageContent, buttonStayle, imageStayle).Result;
                            if (result != MessageBoxResult.OK)
                            {
                                return;
                            }
                        }
                        else if (messageContent != "")
                        {
                            // Here the key is only translated; unlike the branch above, no unit
                            // values are appended.
                            messageContent = LanguageXmlSettings.getValue(messageContent);

                            MessageBoxResult? result = ShowMessage(messageContent, buttonStayle, imageStayle).Result;
                            if (result != MessageBoxResult.OK)
                            {
                                return;
                            }
                        }
                    }

                    //パラメータの変更チェック
                    if (!gearSettingModel_.IsValidSettingMode(value))
                    {
                        //パラメータが不適切（0割等で算出結果を適正値範囲外になった）場合、
                        //"現在設定されている値から算出した設定が出来ません。"メッセージを表示して、制御は戻り。
                        //異常終了しない
                        ShowMessage("unitGearSetting_MachineMovementCulculationError");
                        // After a rejected calculation the mode is left untouched and no
                        // notifications are raised, so the bound selector snaps back when it
                        // re-reads SettingMode.
                        return;
                    }

                    //ダイアログを閉じて、設定モードを変更する
                    double machineMovement = gearSettingModel_.MachineMovement;
                    // Movement and range are read before the mode is assigned, so the index table
                    // check uses the values and unit system in effect under the old mode.
                    double positionRange = gearSettingModel_.PositionRange;
                    // Assigning through the property runs CheckIndexTableChange first. If that
                    // throws, an error dialog appears and the checkbox keeps its value, but the
                    // mode change below still goes ahead.
                    IsIndexTableChecked = gearSettingModel_.CheckIndexTableSetting(gearSettingModel_.SelectSettingUnit, machineMovement, positionRange);
                    // Only this line commits the new mode; every exit before it leaves the model
                    // as it was.
                    gearSettingModel_.SettingMode = value;

                    // Marks unsaved work so OnClosing asks before discarding it; OnInitialize
                    // resets it to false.
                    isDataChanged_ = true;
                    // A mode change can alter the unit system, command unit, which units are
                    // visible, which decimal units are enabled and the scaled values, so every one
                    // of those bindings is refreshed.
                    RaisePropertyChanged(() => this.SettingMode);
                    RaisePropertyChanged(() => this.SelectSettingUnit);
                    RaisePropertyChanged(() => this.SelectCommandUnit);

                    //変数：ユニットタイプ
                    RaisePropertyChanged(() => this.IsUnitNonVisibility);
                    RaisePropertyChanged(() => this.IsUnitDegVisibility);
                    RaisePropertyChanged(() => this.IsUnitMVisibility);
                    RaisePropertyChanged(() => this.IsUnitMmVisibility);
                    RaisePropertyChanged(() => this.IsUnitUmVisibility);
                    RaisePropertyChanged(() => this.IsUnitInchVisibility);
                    RaisePropertyChanged(() => this.IsUnitPulseVisibility);
                    RaisePropertyChanged(() => this.IsUnitKpulseVisibility);
                    //変数：指令単位
                    RaisePropertyChanged(() => this.IsCommandUnitZeroEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitOneEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitTwoEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitThreeEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitFourEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitFiveEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitSixEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitSevenEnable);

                    // These strings are rebuilt from the model; three of them are scaled by
                    // SelectCommandUnit in GetFormattedValue, so they must be refreshed after the
                    // command unit may have changed.
                    RaisePropertyChanged(() => this.MachineMovement);
                    RaisePropertyChanged(() => this.GearNumerator);
                    RaisePropertyChanged(() => this.GearDenominator);
                    RaisePropertyChanged(() => this.PositionRange);
                    RaisePropertyChanged(() => this.CodeSwitching);
                }
            }
        }

        /// <summary>
        /// 単位体系
        /// </summary>
        public SettingUnitType SelectSettingUnit
        {
            // Reads straight from the model, so changes made by SettingMode or OnInitialize show
            // up here once the notification is raised.
            get { return gearSettingModel_.SelectSettingUnit; }
            set
            {
                // Selecting the unit system already active does nothing.
                if (value != SelectSettingUnit)
                {
                    //パラメータの変更チェック
                    CommandUnitType commandUnit;
                    // Unlike SettingMode, only the decimal-unit key leads to a dialog here; any
                    // other key returned alongside a true result is ignored and the change goes
                    // on.
                    string messageContent;
                    MessageBoxButton buttonStyle;
                    MessageBoxImage imageStayle;
                    // A false result means the model proposes no command unit revision, so no
                    // dialog is shown and only IsValidSettingUnit below can still reject the
                    // change.
                    if (gearSettingModel_.CheckSettingUnitRevise(value, out commandUnit, out messageContent, out buttonStyle, out imageStayle))
                    {
                        if (messageContent == "unitGearSetting_DecimalUnitChangeInfo")
                        {
                            // Shows the current command unit and the one the model proposes as
                            // "old=>new", both converted by ConvertCommandUnitType before
                            // ToString.
                            messageContent = LanguageXmlSettings.getValue(messageContent) + gearSettingModel_.ConvertCommandUnitType(SelectCommandUnit).ToString() + "=>" + gearSettingModel_.ConvertCommandUnitType(commandUnit).ToString();

                            MessageBoxResult? result = ShowMessage(messageContent, buttonStyle, imageStayle).Result;
                            if (result != MessageBoxResult.OK)
                            {
                                // Cancelling the dialog leaves the unit system unchanged; nothing
                                // is raised, so the view re-reads the old value.
                                return;
                            }
                        }
                    }

                    //パラメータの変更チェック
                    if (!gearSettingModel_.IsValidSettingUnit(value))
                    {
                        // Shows a fixed error key through the single-argument overload, which
                        // translates it and uses an OK button with an error icon.
                        ShowMessage("unitGearSetting_MachineMovementCulculationError");
                        return;
                    }

                    // Commits the unit system to the model; the model may also adjust the command
                    // unit, so SelectCommandUnit is refreshed next.
                    gearSettingModel_.SelectSettingUnit = value;

                    isDataChanged_ = true;
                    // Only the decimal-unit enable flags are refreshed here, not the unit-type
                    // visibility flags, since those are refreshed only when the mode changes or on
                    // initialize.
                    RaisePropertyChanged(() => this.SelectSettingUnit);
                    RaisePropertyChanged(() => this.SelectCommandUnit);

                    //変数：指令単位
                    RaisePropertyChanged(() => this.IsCommandUnitZeroEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitOneEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitTwoEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitThreeEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitFourEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitFiveEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitSixEnable);
                    RaisePropertyChanged(() => this.IsCommandUnitSevenEnable);
                }
            }
        }

        /// <summary>
        /// 指令単位
        /// </summary>
        public CommandUnitType SelectCommandUnit
        {
            // The current decimal command unit as held by the model; GetFormattedValue uses it to
            // scale movement, range and code difference.
            get { return gearSettingModel_.SelectCommandUnit; }
            set
            {
                // Setting the same command unit again is a no-op.
                if (value != SelectCommandUnit)
                {
                    // The model signals a rejected command unit by throwing ZalroRoException
                    // rather than returning a flag.
                    try
                    {
                        //パラメータの変更チェック
                        gearSettingModel_.CheckSelectCommandUnit(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        // The exception's Message is a language key and its ButtonType sets the
                        // dialog buttons; the early return leaves the model and the binding
                        // unchanged.
                        ShowMessage(exception);
                        return;
                    }

                    // Committed only after CheckSelectCommandUnit returns without throwing.
                    gearSettingModel_.SelectCommandUnit = value;

                    isDataChanged_ = true;
                    // The scaled displays below depend on the command unit, so they must be
                    // refreshed after it changes, or they would still show the old scaling.
                    RaisePropertyChanged(() => this.SelectCommandUnit);

                    //比率付パラメータの表示を変更する
                    RaisePropertyChanged(() => this.MachineMovement);
                    RaisePropertyChanged(() => this.GearNumerator);
                    RaisePropertyChanged(() => this.GearDenominator);
                    RaisePropertyChanged(() => this.PositionRange);
                    RaisePropertyChanged(() => this.CodeSwitching);
                }
            }
        }
        /// <summary>
        /// Unit Non表示設定
        /// </summary>
        public bool IsUnitNonVisibility
        {
            // Each visibility and enable flag below is a read-only pass-through to the model; the
            // setters and OnInitialize raise their notifications by hand after changing mode or
            // unit system.
            get { return gearSettingModel_.IsUnitNonVisibility; }
        }

        /// <summary>
        /// Unit Deg表示設定
        /// </summary>
        public bool IsUnitDegVisibility
        {
            get { return gearSettingModel_.IsUnitDegVisibility; }
        }

        /// <summary>
        /// Unit m表示設定
        /// </summary>
        public bool IsUnitMVisibility
        {
            get { return gearSettingModel_.IsUnitMVisibility; }
        }

        /// <summary>
        /// Unit mm表示設定
        /// </summary>
        public bool IsUnitMmVisibility
        {
            get { return gearSettingModel_.IsUnitMmVisibility; }
        }

        /// <summary>
        /// Unit μm表示設定
        /// </summary>
        public bool IsUnitUmVisibility
        {
            get { return gearSettingModel_.IsUnitUmVisibility; }
        }

        /// <summary>
        /// Unit inch表示設定
        /// </summary>
        public bool IsUnitInchVisibility
        {
            get { return gearSettingModel_.IsUnitInchVisibility; }
        }

        /// <summary>
        /// Unit Pulse表示設定
        /// </summary>
        public bool IsUnitPulseVisibility
        {
            get { return gearSettingModel_.IsUnitPulseVisibility; }
        }

        /// <summary>
        /// Unit kPulse表示設定
        /// </summary>
        public bool IsUnitKpulseVisibility
        {
            get { return gearSettingModel_.IsUnitKpulseVisibility; }
        }
        /// <summary>
        /// 指令単位0.xx表示設定
        /// </summary>
        public bool IsCommandUnitZeroEnable
        {
            // Enable flags for the eight decimal command units, ZeroChar to SevenChar, which match
            // the eight cases in GetFormattedValue.
            get { return gearSettingModel_.IsCommandUnitZeroEnable; }
        }

        /// <summary>
        /// 指令単位0.0x表示設定
        /// </summary>
        public bool IsCommandUnitOneEnable
        {
            get { return gearSettingModel_.IsCommandUnitOneEnable; }
        }

        /// <summary>
        /// 指令単位0.00x表示設定
        /// </summary>
        public bool IsCommandUnitTwoEnable
        {
            get { return gearSettingModel_.IsCommandUnitTwoEnable; }
        }

        /// <summary>
        /// 指令単位0.000x表示設定
        /// </summary>
        public bool IsCommandUnitThreeEnable
        {
            get { return gearSettingModel_.IsCommandUnitThreeEnable; }
        }

        /// <summary>
        /// 指令単位0.0000x設定
        /// </summary>
        public bool IsCommandUnitFourEnable
        {
            get { return gearSettingModel_.IsCommandUnitFourEnable; }
        }

        /// <summary>
        /// 指令単位0.0000Nx表示設定
        /// </summary>
        public bool IsCommandUnitFiveEnable
        {
            get { return gearSettingModel_.IsCommandUnitFiveEnable; }
        }

        /// <summary>
        /// 指令単位0.000000x表示設定
        /// </summary>
        public bool IsCommandUnitSixEnable
        {
            get { return gearSettingModel_.IsCommandUnitSixEnable; }
        }

        /// <summary>
        /// 指令単位0.0000000x表示設定
        /// </summary>
        public bool IsCommandUnitSevenEnable
        {
            get { return gearSettingModel_.IsCommandUnitSevenEnable; }
        }

        /// <summary>
        /// 機構分解能等測定方法図表示設定
        /// </summary>
        public BitmapSource RotateDataRangeImageSource
        {
            // A new bitmap is decoded from disk on every read, so each change notification for
            // this property rereads the file.
            get { return PathToBitmapSource(gearSettingModel_.RotateDataRangeImagePath); }
        }

        /// <summary>
        /// インデックステーブル運動範囲表示設定
        /// </summary>
        public BitmapSource MaximumAreaImageSource
        {
            // Same loading as RotateDataRangeImageSource, using the model's maximum area image
            // path; null when no image is available.
            get { return PathToBitmapSource(gearSettingModel_.MaximumAreaImagePath); }
        }

        /// <summary>
        /// Pathのファイルから、ビットマップを作成
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>ビットマップイメージ</returns>
        private BitmapSource PathToBitmapSource(string path)
        {
            // Null or empty paths and missing files both yield null, so the bound image shows
            // nothing instead of throwing.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // File.ReadAllBytes reads the whole file and closes it before decoding, so the image
            // on disk is not held open while the bitmap is in use.
            if (File.Exists(path))
            {
                //ファイルを使う場合、強制イレーズ状態となってしまうため、バイト配列でファイルを読み込んで、使用する
                return BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(path)));
            }
            else
            {
                // A path that names no existing file also yields null; File.Exists gives false as
                // well when the path can't be checked.
                return null;
            }
        }

        /// <summary>
        /// IndexTable使用
        /// </summary>
        public bool IsIndexTableChecked
        {
            // Reads the model flag, which the model sets when IsIndexTableChecked is assigned;
            // SettingMode and OnInitialize also assign it through this property.
            get { return gearSettingModel_.IsIndexTableChecked; }
            set
            {
                // Unlike the other setters, this one runs even when the value is unchanged and
                // does not set isDataChanged_, so toggling the index table alone does not trigger
                // the unsaved-changes prompt.
                try
                {
                    //パラメータのチェック
                    gearSettingModel_.CheckIndexTableChange(value);
                }
                catch (ZalroRoException exception)
                {
                    // A rejected change shows the model's error and skips the notification, so the
                    // checkbox keeps showing the value the user picked until the next refresh.
                    ShowMessage(exception);
                    return;
                }
                // Reached only when CheckIndexTableChange did not throw.
                gearSettingModel_.IsIndexTableChecked = value;
                
                RaisePropertyChanged(() => IsIndexTableChecked);
            }
        }

        /// <summary>
        /// 電子ギア比率の分子
        /// </summary>
        public string GearNumerator
        {
            // Shown with the default double format; unlike movement, range and code difference,
            // the gear ratio is not scaled by the command unit.
            get { return gearSettingModel_.GearNumerator.ToString(); }
            set
            {
                // TryParse only screens the text; the value is parsed again with double.Parse,
                // which uses the same current culture, so the two agree.
                double value2;
                // Non-numeric text shows the not-numeric message and leaves the model unchanged.
                if (double.TryParse(value, out value2))
                {
                    try
                    {
                        //電子ギア比率の変更チェック
                        gearSettingModel_.GearNumerator = double.Parse(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        // The model setter throws ZalroRoException for an invalid ratio; the
                        // message is shown and the model keeps its previous value.
                        ShowMessage(exception);
                    }
                }
                else
                {
                    ShowMessage("notchFilterNotNumericDt");
                }

                // The dirty flag and notification run on every path, including rejected input, so
                // the text box is always rewritten from the model value, which discards rejected
                // text.
                isDataChanged_ = true;
                RaisePropertyChanged(() => this.GearNumerator);
            }
        }

        /// <summary>
        /// 電子ギア比率の分母
        /// </summary>
        public string GearDenominator
        {
            // Denominator counterpart of GearNumerator, shown with the default double format.
            get { return gearSettingModel_.GearDenominator.ToString(); }
            set
            {
                // Parsed and validated the same way as GearNumerator: TryParse screens the text,
                // and the model setter can reject it by throwing ZalroRoException.
                double value2;
                if (double.TryParse(value, out value2))
                {
                    try
                    {
                        //電子ギア比率の変更チェック
                        gearSettingModel_.GearDenominator = double.Parse(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        ShowMessage(exception);
                    }

                }
                else
                {
                    // Same not-numeric key as the other numeric fields.
                    ShowMessage("notchFilterNotNumericDt");
                }

                // As with the numerator, this runs for accepted and rejected input alike, so the
                // field always redisplays the model value.
                isDataChanged_ = true;
                RaisePropertyChanged(() => this.GearDenominator);
            }
        }

        /// <summary>
        /// モータ移動量
        /// </summary>
        public string MachineMovement
        {
            // The model value is scaled down by the selected command unit for display; for
            // example, 12345 with ThreeChar is shown as "12.345".
            get { return this.GetFormattedValue(SelectCommandUnit, gearSettingModel_.MachineMovement); }
            set
            {
                // Entered text is handed to the model as parsed, with no scaling back by the
                // command unit; GetFormattedValue only scales the displayed value.
                double value2;
                if (double.TryParse(value, out value2))
                {
                    try
                    {
                        //モータ移動量の変更チェック
                        gearSettingModel_.MachineMovement = double.Parse(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        // A model rejection keeps the previous movement value, which the
                        // notification below puts back into the text box.
                        ShowMessage(exception);
                    }
                }
                else
                {
                    ShowMessage("notchFilterNotNumericDt");
                }

                // Set even after a rejection or a parse failure, so OnClosing will still ask
                // before discarding.
                isDataChanged_ = true;
                RaisePropertyChanged(() => this.MachineMovement);
            }
        }

        /// <summary>
        /// 位置範囲
        /// </summary>
        public string PositionRange
        {
            // Scaled and formatted by the selected command unit in the same way as
            // MachineMovement.
            get { return this.GetFormattedValue(SelectCommandUnit, gearSettingModel_.PositionRange); }
            set
            {
                // Same parse-then-assign pattern as MachineMovement; the parsed value goes to the
                // model unscaled.
                double value2;
                if (double.TryParse(value, out value2))
                {
                    try
                    {
                        //位置範囲の変更チェック
                        gearSettingModel_.PositionRange = double.Parse(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        // The model keeps the earlier range when it throws.
                        ShowMessage(exception);
                    }
                }
                else
                {
                    ShowMessage("notchFilterNotNumericDt");
                }

                // The unconditional refresh replaces whatever the user typed with the value the
                // model holds.
                isDataChanged_ = true;
                RaisePropertyChanged(() => this.PositionRange);
            }
        }

        /// <summary>
        ///  切替コード差
        /// </summary>
        public string CodeSwitching
        {
            // Shown with the same command-unit scaling as MachineMovement and PositionRange.
            get { return this.GetFormattedValue(SelectCommandUnit, gearSettingModel_.CodeSwitching); }
            set
            {
                // Same parse, validate and refresh sequence as the other numeric fields.
                double value2;
                if (double.TryParse(value, out value2))
                {
                    try
                    {
                        //切替コード差の変更チェック
                        gearSettingModel_.CodeSwitching = double.Parse(value);
                    }
                    catch (ZalroRoException exception)
                    {
                        ShowMessage(exception);
                    }
                }
                else
                {
                    ShowMessage("notchFilterNotNumericDt");
                }

                // Runs on every path, so invalid text is replaced by the model value.
                isDataChanged_ = true;
                RaisePropertyChanged(() => this.CodeSwitching);
            }
        }

        /// <summary>
        /// インタラクションインスタンス
        /// </summary>
        public IInteractionRequest ShowMessageRequest
        {
            // Created on first read, which is normally the view's binding. The ShowMessage
            // overloads raise through the backing field, so they need this getter to have run
            // first.
            get
            {
                if (showMessageRequest_ == null)
                {
                    // Each dialog is raised with a ShowMessageNotification, whose Result the
                    // callers read once Raise returns.
                    this.showMessageRequest_ = new InteractionRequest<ShowMessageNotification>();
                }
                return showMessageRequest_;
            }
        }
        /// <summary>
        /// ShowMessageインタラクション
        /// </summary>
        private InteractionRequest<ShowMessageNotification> showMessageRequest_;

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            // Also created lazily; CloseAction raises through closeRequest_ directly, so it needs
            // this getter to have run first.
            get
            {
                if (closeRequest_ == null)
                {
                    // CloseAction raises a CloseWindowNotification, and the view is expected to
                    // close the window in answer to it.
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return closeRequest_;
            }
        }
        /// <summary>
        /// Backing field for CloseRequest; null until the getter runs.
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeRequest_;

        /// <summary>
        /// 確認メッセージ
        /// </summary>
        public IInteractionRequest ForcedQuitRequest
        {
            // Lazily creates a Prism Confirmation request; the view binds to it through this
            // property.
            get
            {
                if (forcedQuitRequest_ == null)
                {
                    this.forcedQuitRequest_ = new InteractionRequest<Confirmation>();
                }
                return forcedQuitRequest_;
            }
        }
        /// <summary>
        /// Backing field for ForcedQuitRequest; null until the getter runs.
        /// </summary>
        private InteractionRequest<Confirmation> forcedQuitRequest_;

        #endregion


        #region コンストラクタ
        /// <summary>
        /// 引数あり：UnitAndElectronicGearSettingViewModelクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="paramGear">電子ギア設定パラメータ<see cref="GearSettingParamData"/></param>
        public UnitAndElectronicGearSettingViewModel(GearSettingParamData paramGear)
        {
            //ユニット量の設定ガイドモデルをインスタンス化する
            this.gearSettingModel_ = new UnitAndElectronicGearSettingModel(paramGear);
        }

        /// <summary>
        /// 引数あり：初期化
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        protected override void OnInitialize(object parameter)
        {
            // Runs the base initialization before any dialog is shown.
            base.OnInitialize(parameter);

            // Reset before any model work; the rest of this method writes through the model or
            // IsIndexTableChecked, neither of which sets the flag, so a freshly opened dialog
            // never counts as changed.
            isDataChanged_ = false;

            //フラグを初期化する。
            saveDataFlg_ = false;

            //プロジェクトのパスとファイル名を取得する。
            GlobalVariableSet globalVariableSet = GlobalVariableSet.Instance;

            //ユニット量の設定ガイドのモデルで初期化
            try
            {
                // Failures surface as ZalroRoException and close the dialog.
                gearSettingModel_.Initialize(globalVariableSet.GetValue(GlobalVariableSet.GlobalKeys.MotorClassificationEng) as string);

                #region 設定モードから単位取得
                //設定モードから単位取得
                SettingMode settingMode = gearSettingModel_.ConvertDoubleToSettingMode(gearSettingModel_.GearParamData.SettingMode.OrgValue);

                //単位体系から単位取得
                SettingUnitType settingUnit = gearSettingModel_.ConvertDoubleToSettingUnitType(gearSettingModel_.GearParamData.SettingUnit.OrgValue);

                //小数単位系取得
                CommandUnitType commandUnit = gearSettingModel_.ConvertDoubleToCommandUnitType(gearSettingModel_.GearParamData.SettingDecimalUnit.OrgValue);
                #endregion

                // Filled by CheckGearParameterRevise with the unit system and command unit the
                // model would use instead of the stored ones.
                SettingUnitType revisedSettingUnitType;
                CommandUnitType revisedCommandUnitType;
                // The initial value is overwritten by the out parameter; it is read in both
                // branches below.
                string messageContent = "";
                MessageBoxButton messageButton;
                MessageBoxImage messageImage;
                //パレメータの単位体系と装置の単位体系切替状態の属性チェック
                if (gearSettingModel_.CheckGearParameterRevise(settingMode, settingUnit, commandUnit,
                    out revisedSettingUnitType, out revisedCommandUnitType, out messageContent, out messageButton, out messageImage))
                {
                    //単位体系切替変更チェック
                    if (messageContent == "unitGearSetting_ParameterUnitChangeInfo")
                    {
                        // The unit-change key leads to a Yes/No style choice, decided by
                        // messageButton: Yes switches to Auto with the revised units, and any
                        // other answer keeps the stored units in Manual mode.
                        messageContent = LanguageXmlSettings.getValue(messageContent);

                        // As in the setters, a null Result counts as not Yes, so the else branch
                        // applies.
                        MessageBoxResult? result = ShowMessage(messageContent, messageButton, messageImage).Result;
                        if (result == MessageBoxResult.Yes)
                        {
                            gearSettingModel_.SetGearParameter(SettingMode.Auto, revisedSettingUnitType, revisedCommandUnitType, true);
                        }
                        else
                        {
                            // The stored units are kept, but the mode is forced to Manual whatever
                            // mode was stored.
                            gearSettingModel_.SetGearParameter(SettingMode.Manual, settingUnit, commandUnit, true);
                        }
                    }
                    else
                    {
                        // Any other revision key is shown with the stored and revised command
                        // units as "old=>new".
                        messageContent = LanguageXmlSettings.getValue(messageContent) + gearSettingModel_.ConvertCommandUnitType(commandUnit).ToString() + "=>" + gearSettingModel_.ConvertCommandUnitType(revisedCommandUnitType).ToString();

                        // Only OK applies the revision, keeping the stored mode; on any other
                        // answer no SetGearParameter call is made in this branch.
                        MessageBoxResult? result = ShowMessage(messageContent, messageButton, messageImage).Result;
                        if (result == MessageBoxResult.OK)
                        {
                            gearSettingModel_.SetGearParameter(settingMode, revisedSettingUnitType, revisedCommandUnitType, true);
                        }
                    }
                }
                else
                {
                    //未設定の情報を読み込んで表示する
                    gearSettingModel_.SetGearParameter(SettingMode.Manual, settingUnit, commandUnit, true);

                    // True when the stored mode is Auto and either the movement units fit or the
                    // user agrees to go on; it decides whether the stored mode is reapplied.
                    bool isChgFlg = false;

                    // A stored Manual mode needs nothing beyond the Manual setup above.
                    if (settingMode == SettingMode.Auto)
                    {
                        string messageTail;
                        //自動選択時に、モータ動作量、モータ移動量の単位が適合しない場合
                        if (!gearSettingModel_.CheckMachineMovementRevise(settingMode, settingUnit, commandUnit, out messageTail))
                        {
                            //パラメータ未設定で更新できますか
                            messageContent = string.Format(INVALID_PARAMETERS_INFO, messageTail);
                            // Unlike the SettingMode setter's OK/Cancel dialog, this asks Yes/No;
                            // declining leaves the dialog in Manual mode.
                            MessageBoxResult? result = ShowMessage(messageContent, MessageBoxButton.YesNo, MessageBoxImage.Asterisk).Result;
                            if (result == MessageBoxResult.Yes)
                            {
                                isChgFlg = true;
                            }
                        }
                        else
                        {
                            // The units fit, so Auto is reapplied without asking.
                            isChgFlg = true;
                        }
                    }

                    //読み込んだ電子ギアパラメータを本窓に表示する
                    if (isChgFlg)
                    {
                        // Uses the stored original values, not the model's working values, because
                        // the mode is switched only after this check.
                        double machineMovement = gearSettingModel_.GearParamData.MachineMovement.OrgValue;
                        double positionRange = gearSettingModel_.GearParamData.PositionRange.OrgValue;
                        // Set through the property, so CheckIndexTableChange runs; a rejection
                        // there shows an error and leaves the flag as it was, without ending
                        // initialization.
                        IsIndexTableChecked = gearSettingModel_.CheckIndexTableSetting(settingUnit, machineMovement, positionRange);
                        // Reapplies the stored mode over the Manual setup done above; here the
                        // last argument is false, where every earlier call passes true.
                        gearSettingModel_.SetGearParameter(settingMode, settingUnit, commandUnit, false);
                    }
                }
            }
            catch (ZalroRoException exception)
            {
                //単位系は属性変更されたいる場合にメッセージを表示して、制御を戻す。
                //単位系を小数系単位に切り替え、メッセージを表示して、制御を戻す。
                ShowMessage(exception);

                //設定ガイド画面を閉じる
                this.CloseAction();
            }

            // These notifications run on both the normal and the exception path, so a dialog that
            // is about to close still reads the model's current state.
            RaisePropertyChanged(() => this.SettingMode);
            RaisePropertyChanged(() => this.SelectSettingUnit);
            RaisePropertyChanged(() => this.SelectCommandUnit);

            //変数：ユニットタイプ
            RaisePropertyChanged(() => this.IsUnitNonVisibility);
            RaisePropertyChanged(() => this.IsUnitDegVisibility);
            RaisePropertyChanged(() => this.IsUnitMVisibility);
            RaisePropertyChanged(() => this.IsUnitMmVisibility);
            RaisePropertyChanged(() => this.IsUnitUmVisibility);
            RaisePropertyChanged(() => this.IsUnitInchVisibility);
            RaisePropertyChanged(() => this.IsUnitPulseVisibility);
            RaisePropertyChanged(() => this.IsUnitKpulseVisibility);
            //変数：指令単位
            RaisePropertyChanged(() => this.IsCommandUnitZeroEnable);
            RaisePropertyChanged(() => this.IsCommandUnitOneEnable);
            RaisePropertyChanged(() => this.IsCommandUnitTwoEnable);
            RaisePropertyChanged(() => this.IsCommandUnitThreeEnable);
            RaisePropertyChanged(() => this.IsCommandUnitFourEnable);
            RaisePropertyChanged(() => this.IsCommandUnitFiveEnable);
            RaisePropertyChanged(() => this.IsCommandUnitSixEnable);
            RaisePropertyChanged(() => this.IsCommandUnitSevenEnable);

            //インデックステーブル使用
            RaisePropertyChanged(() => this.IsIndexTableChecked);

            //電子ギア比率など
            RaisePropertyChanged(() => this.MachineMovement);
            RaisePropertyChanged(() => this.GearNumerator);
            RaisePropertyChanged(() => this.GearDenominator);
            RaisePropertyChanged(() => this.PositionRange);
            RaisePropertyChanged(() => this.CodeSwitching);

            //各種画像
            RaisePropertyChanged(() => this.RotateDataRangeImageSource);
            RaisePropertyChanged(() => this.MaximumAreaImageSource);
            // MotorType is refreshed last, after the model has been initialized with the motor
            // classification.
            RaisePropertyChanged(() => this.MotorType);

        }

        /// <summary>
        /// 本窓を閉じる前処理
        /// </summary>
        /// <returns>閉じる実行と中止</returns>
        public GearSettingParamData GetNewGearSettingParameter()
        {
            // Stays null unless Set was pressed, so closing by any other means gives the caller no
            // parameters.
            GearSettingParamData newParameter = null;
            //データ保存区分は「ON（OKが押下されている場合）」の場合
            if (saveDataFlg_)
            {
                //データ保存区分は「OFF（変更して場合）」の場合
                //ユニット量の設定ガイドのモデルを閉じる前処理してください。
                string messageContent = "";
                // The model builds the new parameter set and may return a message for the user.
                newParameter = gearSettingModel_.GetNewGearSettingParameter(out messageContent);
                if (!string.IsNullOrEmpty(messageContent))
                {
                    // The model's message is shown as given, with no language lookup, using an OK
                    // button and a warning icon.
                    ShowMessage(messageContent, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }

            return newParameter;
        }

        /// <summary>
        /// 後処理
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        protected override void OnUninitialize(object parameter)
        {
            // Only delegates to the base class.
            base.OnUninitialize(parameter);
        }
        #endregion

        #region メッセージ表示
        /// <summary>
        /// メッセージ表示を呼び出す
        /// </summary>
        /// <param name="exception">発生した例外</param>
        private ShowMessageNotification ShowMessage(ZalroRoException exception)
        {
            // The exception's Message is used as a language key, and its ButtonType is cast to
            // MessageBoxButton, so it must hold one of that enum's values; the icon is always
            // Error.
            ShowMessageNotification message = new ShowMessageNotification();
            message.Message = LanguageXmlSettings.getValue(exception.Message);
            message.ButtonStyle = (MessageBoxButton)exception.ButtonType;
            message.IconStyle = MessageBoxImage.Error;
            // The callback does nothing; anything that needs the answer reads the returned
            // notification after Raise.
            this.showMessageRequest_.Raise(message, n => { });
            return message;
        }

        /// <summary>
        /// メッセージ表示を呼び出す
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        private ShowMessageNotification ShowMessage(string message)
        {
            // Translates the language key, then shows it with an OK button and an error icon.
            ShowMessageNotification message2 = new ShowMessageNotification();
            message2.Message = LanguageXmlSettings.getValue(message);
            message2.ButtonStyle = MessageBoxButton.OK;
            message2.IconStyle = MessageBoxImage.Error;
            // The notification is returned, but callers of this overload do not read its Result.
            this.showMessageRequest_.Raise(message2, n => { });
            return message2;
        }

        /// <summary> 
        /// メッセージ表示を呼び出す 
        /// </summary> 
        /// <param name="message">表示メッセージ</param> 
        /// <param name="buttonType">表示ボタン</param> 
        /// <param name="imageType">表示アイコン</param> 
        /// <param name="defaultResult">既定のボタン</param> 
        private ShowMessageNotification ShowMessage(string message, MessageBoxButton buttonType, MessageBoxImage imageType, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            // No language lookup is done here, so callers pass text that is already translated or
            // built.
            ShowMessageNotification msg = new ShowMessageNotification();
            msg.Message = message;
            msg.ButtonStyle = buttonType;
            msg.IconStyle = imageType;
            // Defaults to MessageBoxResult.None; OnClosing passes No so that the unsaved-changes
            // question defaults to No.
            msg.DefaultButton = defaultResult;
            // The notification is returned so callers can read Result, which is expected to be set
            // while Raise runs.
            this.showMessageRequest_.Raise(msg, n => { });

            return msg;
        }
        #endregion

        #region メッセージ確認
        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void CloseAction()
        {
            // Raising this asks the view to close, which goes through OnClosing, so the
            // unsaved-changes check applies to every close path.
            CloseWindowNotification confirmation = new CloseWindowNotification();

            // The empty callback means any work after closing is handled by OnClosing and by
            // callers of GetNewGearSettingParameter.
            this.closeRequest_.Raise(confirmation, CloseWindowConfirmation => { });
        }

        /// <summary>
        /// 閉じる確認
        /// </summary>
        /// <returns>閉じる実行と中止</returns>
        protected override bool OnClosing()
        {
            // Closing is allowed by default; only declining the prompt below cancels it.
            bool result = true;

            // After Set has been pressed the window closes without asking, since the data is meant
            // to be kept.
            if (!saveDataFlg_)
            {
                // Unchanged data closes without asking.
                if (isDataChanged_)
                {
                    // Yes/No question with No as the default button.
                    MessageBoxResult? confirmResult = ShowMessage(
                            LanguageXmlSettings.getValue("unitGearSetting_WindowCloseInfo"),
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No
                            ).Result;

                    if (confirmResult == MessageBoxResult.Yes)
                    {
                        // Yes means discard: saveDataFlg_ stays false, so
                        // GetNewGearSettingParameter will return null.
                        saveDataFlg_ = false;
                    }
                    else
                    {
                        // No, or a dialog with no result, keeps the window open.
                        result = false;
                    }
                }
            }

            return result;
        }
        #endregion

        #region Command

        /// <summary>
        /// Created on first read of SetParameterCommand.
        /// </summary>
        private DelegateCommand setParameterCommand_;
        /// <summary>
        /// Setボタン
        /// </summary>
        public DelegateCommand SetParameterCommand
        {
            get
            {
                if (this.setParameterCommand_ == null)
                {
                    // The command has no CanExecute delegate, so it is always enabled.
                    this.setParameterCommand_ = new DelegateCommand(this.SetParameterExecute);
                }
                return this.setParameterCommand_;
            }
        }

        /// <summary>
        /// Setボタンイベント
        /// </summary>
        private void SetParameterExecute()
        {
            // The flag must be set before CloseAction, because OnClosing runs during the close and
            // uses it to skip the unsaved-changes prompt.
            saveDataFlg_ = true;
            this.CloseAction();
        }

        /// <summary>
        /// Created on first read of CloseCommand.
        /// </summary>
        private DelegateCommand closeCommand_;
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (this.closeCommand_ == null)
                {
                    this.closeCommand_ = new DelegateCommand(this.CloseCommandExecute);
                }
                return this.closeCommand_;
            }
        }

        /// <summary>
        /// 閉じるボタンイベント
        /// </summary>
        private void CloseCommandExecute()
        {
            // Leaves saveDataFlg_ as it is, so OnClosing asks about unsaved changes and
            // GetNewGearSettingParameter returns null unless Set was pressed earlier.
            this.CloseAction();
        }

        #endregion

        #region その他プライベート関数

        /// <summary>
        /// 指定の小数単位で、数現に合わせてフォーマット化
        /// </summary>
        /// <param name="decimalUnit">フォーマット用の小数単位</param>
        /// <param name="value">比較する数値</param>
        /// <returns>新しいフォーマットを作った数値</returns>
        private string GetFormattedValue(CommandUnitType decimalUnit, double value)
        {
            // If decimalUnit matches none of the cases, num stays 0.0 and text stays empty, so the
            // product is zero and is formatted with the general format.
            double num = 0.0;
            string text = "";
            // Each case pairs a power of ten with a format of the same number of decimals, so the
            // scaled value shows exactly that many digits.
            switch (decimalUnit)
            {
                // ZeroChar: factor 1 and no decimals; for example, 12345 is shown as "12345".
                case CommandUnitType.ZeroChar:
                    num = 1E-0;
                    text = "0";
                    break;
                // OneChar: for example, 12345 times 0.1 is shown as "1234.5".
                case CommandUnitType.OneChar:
                    num = 1E-1;
                    text = "0.0";
                    break;
                case CommandUnitType.TwoChar:
                    num = 1E-2;
                    text = "0.00";
                    break;
                // ThreeChar: for example, 12345 times 0.001 is shown as "12.345".
                case CommandUnitType.ThreeChar:
                    num = 1E-3;
                    text = "0.000";
                    break;
                case CommandUnitType.FourChar:
                    num = 1E-4;
                    text = "0.0000";
                    break;
                case CommandUnitType.FiveChar:
                    num = 1E-5;
                    text = "0.00000";
                    break;
                case CommandUnitType.SixChar:
                    num = 1E-6;
                    text = "0.000000";
                    break;
                // SevenChar: for example, 12345 times 1E-7 is shown as "0.0012345".
                case CommandUnitType.SevenChar:
                    num = 1E-7;
                    text = "0.0000000";
                    break;
            }
            // The format text rounds the scaled value to the case's number of decimals, using the
            // current culture's decimal separator.
            return (value * num).ToString(text);
        }

        /// <summary>
        /// IndexTableCheck値をapp.configに保存
        /// </summary>
        private void SaveAppconfig()
        {
            // The key is written only if it already exists in the settings, so no new key is
            // created.
            if (ZalroRo.Common.Config.Settings.ContainsName("IndexTableCheckC"))
            {
                // Stores the model's current index table flag.
                ZalroRo.Common.Config.Settings.SetValue("IndexTableCheckC", gearSettingModel_.IsIndexTableChecked, false);
            }
            // Save runs even when the key was missing and nothing was changed.
            ZalroRo.Common.Config.Settings.Save();
        }

        #endregion
    }
}
