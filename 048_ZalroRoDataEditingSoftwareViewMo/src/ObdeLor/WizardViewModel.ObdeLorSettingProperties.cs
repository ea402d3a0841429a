/*
 * Holds the bindable state for a wizard screen's settings, measurement display and graph panels.
 * Most properties keep a trailing-underscore backing field and raise a change through
 * RaisePropertyChanged. The editable text inputs follow one path: log the raw value to NiEATlog,
 * pass it to CheckInputRange with a "pre" field, bounds and a display format, and announce it only
 * when that call returns true. The distance and speed inputs also recalculate pulse-unit values
 * through MotorValueUpdate and set or reset the update flag. Visibility and mode properties
 * cascade into other properties: row heights, the deviation range and unit from SelectPN1,
 * mutually exclusive panels, and DrawStart on ObdeLor_AI_Instance for graph axis changes.
 */
namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// ウィザードのViewModel処理クラス
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// A plain notifying flag. The setter stores the value and raises the change every time,
        /// even when the value is unchanged. It writes nothing to the log and changes no other
        /// property.
        /// </summary>
        public bool IOoutput3Visibility
        {
            get
            {
                return this.IOoutput3Visibility_;
            }
            set
            {
                this.IOoutput3Visibility_ = value;
                // The lambda names the property for the notification, so the event name stays tied
                // to the property itself rather than to a string literal.
                this.RaisePropertyChanged(() => this.IOoutput3Visibility);
            }
        }

        /// <summary>
        /// Same pattern as the output 3 flag. The two flags are independent, and neither setter
        /// reads or changes the other.
        /// </summary>
        public bool IOoutput4Visibility
        {
            get
            {
                return this.IOoutput4Visibility_;
            }
            set
            {
                this.IOoutput4Visibility_ = value;
                this.RaisePropertyChanged(() => this.IOoutput4Visibility);
            }
        }

        /// <summary>
        /// 開始位置設定選択文字配列
        /// </summary>
        public string[] StartPositionSetText { get; set; }

        /// <summary>
        /// 開始位置設定選択インデックス
        /// </summary>
        public int StartPositionIndex
        {
            get
            {
                return this.StartPositionIndex_;
            }
            set
            {
                // Every logged setter appends a timestamped line to NiEATlog before it applies the
                // value, so the log also records values that CheckInputRange later rejects.
                this.NiEATlog = "StartPositionIndex" + value.ToString();
                // The index is stored without a bounds check against StartPositionSetText. Any
                // int, including a negative one or one past the end of the array, is kept. Only 0
                // and 1 have special meaning in the branches below.
                this.StartPositionIndex_ = value;
                // Index 0 collapses the start-position rows. Any other index shows them. Only
                // index 1 shows the HCP row, so the two visibilities depend on the index
                // separately.
                if (value == 0)
                {
                    // This assignment runs the StartPositionSetVisibility setter, which sets
                    // StartPositionSetHeight to NaN in the same call. The row height therefore
                    // follows the index without a separate step.
                    this.StartPositionSetVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    // Visible makes the StartPositionSetVisibility setter give the row a fixed
                    // height of 30. Example: index 2 goes through this branch and then the
                    // Collapsed HCP branch below, so the start rows show and the HCP row does not.
                    this.StartPositionSetVisibility = System.Windows.Visibility.Visible;
                }
                if (value == 1)
                {
                    // The HCPVisibility setter calls ChangeHomeVisible, so choosing index 1 can
                    // also change the home rows as a side effect of this setter.
                    this.HCPVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.HCPVisibility = System.Windows.Visibility.Collapsed;
                }
                // The index is announced last. By then both visibility properties and their height
                // properties have already raised their own notifications.
                this.RaisePropertyChanged(() => this.StartPositionIndex);
            }
        }

        /// <summary>
        /// 開始位置設定距離
        /// </summary>
        public string StartdistanceTextBox
        {
            get
            {
                return this.StartdistanceTextBox_;
            }
            set
            {
                // The raw input is logged with the property name in front, before validation. A
                // null value concatenates to just the name, and the NiEATlog setter still appends
                // it as a line because only an empty string clears the log.
                this.NiEATlog = "StartdistanceTextBox" + value;
                // CheckInputRange decides whether the change is accepted. It gets both the backing
                // field and the "pre" field by reference and checks against an int32-wide range
                // formatted with F0. The change is raised only when it returns true, so a rejected
                // value leaves the bound text as it was.
                if (CheckInputRange(
                    value,
                    ref this.StartdistanceTextBox_,
                    ref this.prestartdistanceText,
                    -2147483648,
                    2147483647,
                    F0))
                {
                    // temp is only the target of the parse. The setter uses just the success
                    // result, never the parsed number.
                    double temp;
                    // CheckInputRange can accept text that does not parse as a number. In that
                    // case the pulse-unit value is blanked instead of recalculated, so it never
                    // shows a stale conversion.
                    if (double.TryParse(value, out temp))
                    {
                        //数値に変換ができるとき
                        MotorValueUpdate();
                    }
                    else
                    {
                        this.networkstartdistanceTextBox = "";
                    }
                    // The change is raised in both parse outcomes, as long as CheckInputRange
                    // accepted the text. A rejected input raises nothing, so the view keeps
                    // whatever it last read.
                    this.RaisePropertyChanged(() => this.StartdistanceTextBox);
                }
            }
        }

        /// <summary>
        /// Start-position speed input. It accepts whole numbers from 0 up to PermitSpeedMax, so its
        /// upper bound moves with that field's current value.
        /// </summary>
        public string StartMovementSpeedTextBox
        {
            get
            {
                return this.StartMovementSpeedTextBox_;
            }
            set
            {
                this.NiEATlog = "StartMovementSpeedTextBox" + value;
                // The lower bound is 0, so a negative speed is rejected, while the start distance
                // above accepts negative values down to -2147483648.
                if (CheckInputRange(
                    value,
                    ref this.StartMovementSpeedTextBox_,
                    ref this.preStartMovementSpeedText,
                    0,
                    PermitSpeedMax,
                    F0))
                {
                    double temp;
                    // An unparsable start speed blanks networkspeedTextBox, which is the same
                    // field the main speed box clears on line 425. networkstartspeedTextBox is not
                    // touched here.
                    if (double.TryParse(value, out temp))
                    {
                        //数値に変換ができるとき
                        MotorValueUpdate();
                    }
                    else
                    {
                        this.networkspeedTextBox = "";
                    }
                    // Announced only after an accepted value, after any recalculation or blanking
                    // of the pulse-unit field.
                    this.RaisePropertyChanged(() => this.StartMovementSpeedTextBox);
                }
            }
        }

        /// <summary>
        /// 原点復帰選択文字配列
        /// </summary>
        public string[] HomeTypeText { get; set; }

        /// <summary>
        /// 原点復帰選択インデックス
        /// </summary>
        public int HomeTypeIndex
        {
            get
            {
                return this.HomeTypeIndex_;
            }
            set
            {
                this.NiEATlog = "HomeTypeIndex" + value.ToString();
                // The home type is stored without a range check, and no visibility or derived
                // value follows from it. Only the log line and the notification happen.
                this.HomeTypeIndex_ = value;
                this.RaisePropertyChanged(() => this.HomeTypeIndex);
            }
        }

        /// <summary>
        /// 原点信号オリジン選択文字配列
        /// </summary>
        public string[] HomeMarkerText { get; set; }

        /// <summary>
        /// 原点信号オリジンインデックス
        /// </summary>
        public int HomeMarkerIndex
        {
            get
            {
                return this.HomeMarkerIndex_;
            }
            set
            {
                this.NiEATlog = "HomeMarkerIndex" + value.ToString();
                // The home marker index is stored and announced in the same way, with a log line
                // written first.
                this.HomeMarkerIndex_ = value;
                this.RaisePropertyChanged(() => this.HomeMarkerIndex);
            }
        }

        /// <summary>
        /// 原点復帰選択文字配列
        /// </summary>
        public string[] HomeDirectionText { get; set; }

        /// <summary>
        /// 原点復帰選択インデックス
        /// </summary>
        public int HomeDirectionIndex
        {
            get
            {
                return this.HomeDirectionIndex_;
            }
            set
            {
                this.NiEATlog = "HomeDirectionIndex" + value.ToString();
                // The home direction index is independent of DirectionIndex. Changing it does not
                // run Checkrotormove.
                this.HomeDirectionIndex_ = value;
                this.RaisePropertyChanged(() => this.HomeDirectionIndex);
            }
        }

        /// <summary>
        /// Home acceleration time accepts 0 to 99999.9 with one decimal (F1). An accepted value is
        /// stored and announced only. Nothing is recalculated and the update flag is not touched.
        /// </summary>
        public string HomeAccTimeTextBox
        {
            get
            {
                return this.HomeAccTimeTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeAccTimeTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.HomeAccTimeTextBox_,
                    ref this.preHomeAccTimeText,
                    0,
                    99999.9,
                    F1))
                {
                    this.RaisePropertyChanged(() => this.HomeAccTimeTextBox);
                }
            }
        }

        /// <summary>
        /// Mirrors the acceleration time with the same range and format. It keeps its own
        /// previous-value field, preHomeDecTimeText, so the two inputs validate independently.
        /// </summary>
        public string HomeDecTimeTextBox
        {
            get
            {
                return this.HomeDecTimeTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeDecTimeTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.HomeDecTimeTextBox_,
                    ref this.preHomeDecTimeText,
                    0,
                    99999.9,
                    F1))
                {
                    this.RaisePropertyChanged(() => this.HomeDecTimeTextBox);
                }
            }
        }

        /// <summary>
        /// Home speed accepts whole numbers from 0 to 2000000000, a fixed bound below the
        /// int.MaxValue that the distance inputs use and independent of PermitSpeedMax.
        /// </summary>
        public string HomeSpeedTextBox
        {
            get
            {
                return this.HomeSpeedTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeSpeedTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.HomeSpeedTextBox_,
                    ref this.preHomeSpeedText,
                    0,
                    2000000000,
                    F0))
                {
                    this.RaisePropertyChanged(() => this.HomeSpeedTextBox);
                }
            }
        }

        /// <summary>
        /// Home creep speed shares the home speed's fixed upper bound of 2000000000. The two are
        /// not compared, so the creep speed can be set higher than the home speed.
        /// </summary>
        public string HomeCreepSpeedTextBox
        {
            get
            {
                return this.HomeCreepSpeedTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeCreepSpeedTextBox" + value;
                // The creep speed must be at least 1, while the home speed allows 0.
                if (CheckInputRange(
                    value,
                    ref this.HomeCreepSpeedTextBox_,
                    ref this.preHomeCreepSpeedText,
                    1,
                    2000000000,
                    F0
                    ))
                {
                    this.RaisePropertyChanged(() => this.HomeCreepSpeedTextBox);
                }
            }
        }

        /// <summary>
        /// Accepts 0 to 2147483647 (int.MaxValue) as whole numbers. Negative values are rejected
        /// here, while the home set distance below allows them.
        /// </summary>
        public string HomeConstTextBox
        {
            get
            {
                return this.HomeConstTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeConstTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.HomeConstTextBox_,
                    ref this.preHomeConstText,
                    0,
                    2147483647,
                    F0
                    ))
                {
                    this.RaisePropertyChanged(() => this.HomeConstTextBox);
                }
            }
        }

        /// <summary>
        /// Accepts the full int range from -2147483648 to 2147483647, the same bounds the start
        /// distance uses. Unlike the start distance, no pulse-unit recalculation follows
        /// acceptance.
        /// </summary>
        public string HomeSetDistanceTextBox
        {
            get
            {
                return this.HomeSetDistanceTextBox_;
            }
            set
            {
                this.NiEATlog = "HomeSetDistanceTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.HomeSetDistanceTextBox_,
                    ref this.preHomeSetDistanceText,
                    -2147483648,
                    2147483647,
                    F0))
                {
                    this.RaisePropertyChanged(() => this.HomeSetDistanceTextBox);
                }
            }
        }

        /// <summary>
        /// 方向選択文字配列
        /// </summary>
        public string[] operationDirectionText { get; set; }

        /// <summary>
        /// 方向選択インデックス
        /// </summary>
        public int DirectionIndex
        {
            get
            {
                return this.DirectionIndex_;
            }
            set
            {
                // The direction is logged with value.ToString(). The index itself is not
                // bounds-checked against operationDirectionText.
                this.NiEATlog = "DirectionIndex" + value.ToString();
                // The direction is stored before Checkrotormove runs, so the check sees the new
                // direction.
                this.DirectionIndex_ = value;
                this.Checkrotormove();
                // The notification comes after Checkrotormove, so any change that method makes is
                // raised before DirectionIndex itself.
                this.RaisePropertyChanged(() => this.DirectionIndex);
            }
        }

        /// <summary>
        /// This setter never writes distanceTextBox_ directly. The only route for new text into the
        /// backing field is the ref argument passed to CheckInputRange.
        /// </summary>
        public string distanceTextBox
        {
            get
            {
                return this.distanceTextBox_;
            }
            set
            {
                // Logged before validation, so the log shows rejected distances too, including
                // ones below PermitAdjust.
                this.NiEATlog = "distanceTextBox" + value;
                // The lower bound is PermitAdjust, not zero or int.MinValue, so the accepted
                // distance depends on that field's current value.
                if (CheckInputRange(
                    value,
                    ref this.distanceTextBox_,
                    ref this.predistanceText,
                    PermitAdjust,
                    2147483647,
                    F0))
                {
                    double temp;
                    // Once the distance parses, the pulse values are recalculated, the update flag
                    // is set and the rotor move is checked again, in that order. If it does not
                    // parse, the pulse distance is blanked and the flag is cleared, so nothing is
                    // updated from an unparsable distance.
                    if (double.TryParse(value, out temp))
                    {
                        // MotorValueUpdate is called after CheckInputRange has returned true for
                        // this text, so the recalculation happens only for accepted, parsable
                        // input.
                        MotorValueUpdate();
                        SetUpdateflag();
                        this.Checkrotormove();
                    }
                    else
                    {
                        this.networkdistanceTextBox = "";
                        this.ResetUpdateflag();
                    }
                    // The distance is announced after the pulse values, the update flag and the
                    // rotor check, so bound views see the derived fields change first.
                    this.RaisePropertyChanged(() => this.distanceTextBox);
                }
            }
        }

        /// <summary>
        /// Main speed input with the same bounds and format as the start-position speed: whole
        /// numbers from 0 to PermitSpeedMax.
        /// </summary>
        public string speedTextBox
        {
            get
            {
                return this.speedTextBox_;
            }
            set
            {
                this.NiEATlog = "speedTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.speedTextBox_,
                    ref this.prespeedText,
                    0,
                    PermitSpeedMax,
                    F0))
                {
                    double temp;
                    // The speed follows the same path as the distance, except that the rotor move
                    // is not checked again. The check in Checkrotormove runs only on distance and
                    // direction changes.
                    if (double.TryParse(value, out temp))
                    {
                        MotorValueUpdate();
                        // As with the distance, the pulse values are recalculated before the
                        // update flag is set.
                        SetUpdateflag();
                    }
                    else
                    {
                        this.networkspeedTextBox = "";
                        this.ResetUpdateflag();
                    }
                    // Raised for both parsable and unparsable accepted text. A rejected value
                    // raises nothing.
                    this.RaisePropertyChanged(() => this.speedTextBox);
                }
            }
        }

        /// <summary>
        /// With no validation, any text, including an empty or non-numeric string, is kept, and
        /// nothing derived is recalculated from it.
        /// </summary>
        public string RatedspeedTextBox
        {
            get
            {
                return this.RatedspeedTextBox_;
            }
            set
            {
                this.NiEATlog = "RatedspeedTextBox" + value;
                // The rated speed is stored without a range check. It is logged like the validated
                // inputs.
                this.RatedspeedTextBox_ = value;
                this.RaisePropertyChanged(() => this.RatedspeedTextBox);
            }
        }

        public string movetimeTextBox
        {
            get
            {
                return this.movetimeTextBox_;
            }
            set
            {
                this.NiEATlog = "movetimeTextBox" + value;
                // The lower bound is the movetimeMIN field and the upper bound a fixed 99.999.
                // Example: with movetimeMIN at 0.001, "0" would fall outside the range, while
                // "0.001" and "99.999" both lie within it.
                if (CheckInputRange(
                    value,
                    ref this.movetimeTextBox_,
                    ref this.premovetimeText,
                    movetimeMIN,
                    99.999,
                    F3))
                {
                    double temp;
                    // The move time sets the update flag only when it parses. The lower bound
                    // comes from movetimeMIN, and the format is F3, with three decimals.
                    if (double.TryParse(value, out temp))
                    {
                        // MotorValueUpdate is not called for the move time. Only the update flag
                        // reflects the change.
                        SetUpdateflag();
                    }
                    else
                    {
                        this.ResetUpdateflag();
                    }
                    this.RaisePropertyChanged(() => this.movetimeTextBox);
                }
            }
        }

        /// <summary>
        /// Settling time accepts 0 to 99.999 with three decimals. The flag handling matches the
        /// move time, but the lower bound is a fixed 0 instead of a minimum field.
        /// </summary>
        public string settlingtimeTextBox
        {
            get
            {
                return this.settlingtimeTextBox_;
            }
            set
            {
                this.NiEATlog = "settlingtimeTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.settlingtimeTextBox_,
                    ref this.presettlingtimeText,
                    0,
                    99.999,
                    F3))
                {
                    double temp;
                    // Parsable text sets the update flag. Text that CheckInputRange accepted but
                    // that does not parse clears it.
                    if(double.TryParse(value, out temp))
                    {
                        SetUpdateflag();
                    }
                    else
                    {
                        this.ResetUpdateflag();
                    }
                    this.RaisePropertyChanged(() => this.settlingtimeTextBox);
                }
            }
        }

        /// <summary>
        /// Stop time accepts stoptimeMIN to 99.999 with format F3. Unlike move time and settling
        /// time, it sets no update flag, so only the value and its notification change.
        /// </summary>
        public string stoptimeTextBox
        {
            get
            {
                return this.stoptimeTextBox_;
            }
            set
            {
                this.NiEATlog = "stoptimeTextBox" + value;
                if (CheckInputRange(
                    value,
                    ref this.stoptimeTextBox_,
                    ref this.prestoptimeText,
                    stoptimeMIN,
                    99.999,
                    F3))
                {
                    this.RaisePropertyChanged(() => this.stoptimeTextBox);
                }
            }
        }

        /// <summary>
        /// 速度単位TextBlock
        /// </summary>
        public string speedUnitTextBlock
        {
            get
            {
                return this.speedUnitTextBlock_;
            }
            set
            {
                // A display-only unit label. It is stored without logging or validation.
                this.speedUnitTextBlock_ = value;
                this.RaisePropertyChanged(() => this.speedUnitTextBlock);
            }
        }

        public bool SettingVisibility
        {
            get
            {
                return this.SettingVisibility_;
            }
            set
            {
                this.SettingVisibility_ = value;
                // When the settings are hidden, the start row gets NaN, which WPF treats as auto
                // size. The encoder deviation row is forced to 0 at the same time. Showing the
                // settings restores only the start row to 30 and leaves the encoder row to
                // EncoderDeviationRangeVisibility.
                if (!value)
                {
                    this.StartEasyTuneHeight = double.NaN;
                    this.EncoderDeviationHeight = 0;
                }
                else
                {
                    // Showing the settings does not restore EncoderDeviationHeight. Example:
                    // hiding and then showing leaves that height at 0 even while
                    // EncoderDeviationRangeVisibility is still true, until that flag is assigned
                    // again.
                    this.StartEasyTuneHeight = 30;
                }
                this.RaisePropertyChanged(() => this.SettingVisibility);
            }
        }

        /// <summary>
        /// The row height the view binds. The SettingVisibility setter writes NaN or 30 here, and a
        /// direct assignment can set any double without changing SettingVisibility.
        /// </summary>
        public double StartEasyTuneHeight
        {
            get
            {
                return this.StartEasyTuneHeight_;
            }
            set
            {
                this.StartEasyTuneHeight_ = value;
                this.RaisePropertyChanged(() => this.StartEasyTuneHeight);
            }
        }

        public System.Windows.Visibility StartPositionSetVisibility
        {
            get
            {
                return this.StartPositionSetVisibility_;
            }
            set
            {
                this.StartPositionSetVisibility_ = value;
                // Collapsed maps to a NaN (auto) height and any other visibility maps to a fixed
                // 30. Hidden therefore still keeps the 30 row.
                if (value == System.Windows.Visibility.Collapsed)
                {
                    this.StartPositionSetHeight = double.NaN;
                }
                else
                {
                    this.StartPositionSetHeight = 30;
                }
                this.RaisePropertyChanged(() => this.StartPositionSetVisibility);
            }
        }

        /// <summary>
        /// Written by the StartPositionSetVisibility setter. Assigning it directly does not update
        /// the visibility, so the two can differ after such a call.
        /// </summary>
        public double StartPositionSetHeight
        {
            get
            {
                return this.StartPositionSetHeight_;
            }
            set
            {
                this.StartPositionSetHeight_ = value;
                this.RaisePropertyChanged(() => this.StartPositionSetHeight);
            }
        }

        public System.Windows.Visibility HCPVisibility
        {
            get
            {
                return this.HCPVisibility_;
            }
            set
            {
                this.HCPVisibility_ = value;
                // The change is raised first, then ChangeHomeVisible is called, so it reads the
                // new HCP state.
                this.RaisePropertyChanged(() => this.HCPVisibility);
                this.ChangeHomeVisible();
            }
        }

        /// <summary>
        /// Check state for the HCP row. Like HCPVisibility, it raises its own change first and then
        /// calls ChangeHomeVisible, so a change to either property runs that method again.
        /// </summary>
        public bool HCPChecked
        {
            get
            {
                return this.HCPChecked_;
            }
            set
            {
                this.HCPChecked_ = value;
                this.RaisePropertyChanged(() => this.HCPChecked);
                this.ChangeHomeVisible();
            }
        }

        /// <summary>
        /// Same height rule as StartPositionSetVisibility: Collapsed gives NaN, and Visible or
        /// Hidden gives 30.
        /// </summary>
        public System.Windows.Visibility HomeVisibility
        {
            get
            {
                return this.HomeVisibility_;
            }
            set
            {
                this.HomeVisibility_ = value;
                if (value == System.Windows.Visibility.Collapsed)
                {
                    this.HomeHeight = double.NaN;
                }
                else
                {
                    this.HomeHeight = 30;
                }
                this.RaisePropertyChanged(() => this.HomeVisibility);
            }
        }

        public double HomeHeight
        {
            get
            {
                return this.HomeHeight_;
            }
            set
            {
                this.HomeHeight_ = value;
                this.RaisePropertyChanged(() => this.HomeHeight);
            }
        }

        /// <summary>
        /// Unlike the Visibility-typed rows, false maps to a height of 0 instead of NaN, and true
        /// maps to 30.
        /// </summary>
        public bool EncoderDeviationRangeVisibility
        {
            get
            {
                return this.EncoderDeviationRangeVisibility_;
            }
            set
            {
                this.EncoderDeviationRangeVisibility_ = value;
                if (!value)
                {
                    this.EncoderDeviationHeight = 0;
                }
                else
                {
                    this.EncoderDeviationHeight = 30;
                }
                this.RaisePropertyChanged(() => this.EncoderDeviationRangeVisibility);
            }
        }

        /// <summary>
        /// Written by both SettingVisibility and EncoderDeviationRangeVisibility. Whichever setter
        /// runs last decides the height.
        /// </summary>
        public double EncoderDeviationHeight
        {
            get
            {
                return this.EncoderDeviationHeight_;
            }
            set
            {
                this.EncoderDeviationHeight_ = value;
                this.RaisePropertyChanged(() => this.EncoderDeviationHeight);
            }
        }

        /// <summary>
        /// A plain notifying flag with no side effects on other properties.
        /// </summary>
        public bool GraphredrawVisibility
        {
            get
            {
                return this.GraphredrawVisibility_;
            }
            set
            {
                this.GraphredrawVisibility_ = value;
                this.RaisePropertyChanged(() => this.GraphredrawVisibility);
            }
        }

        /// <summary>
        /// A plain notifying flag. It is not tied to DirectionIndex or SettingVisibility in this
        /// file.
        /// </summary>
        public bool SettingDirVisibility
        {
            get
            {
                return this.SettingDirVisibility_;
            }
            set
            {
                this.SettingDirVisibility_ = value;
                this.RaisePropertyChanged(() => this.SettingDirVisibility);
            }
        }

        /// <summary>
        /// ステータス結果TextBlock
        /// </summary>
        public string StatusTextBlock
        {
            get
            {
                return this.StatusTextBlock_;
            }
            set
            {
                // Status text is display-only: no log line, no validation.
                this.StatusTextBlock_ = value;
                this.RaisePropertyChanged(() => this.StatusTextBlock);
            }
        }

        /// <summary>
        /// 慣性モーメント推奨値TextBlock
        /// </summary>
        public string InertiaTextBlock
        {
            get
            {
                return this.InertiaTextBlock_;
            }
            set
            {
                // Stores recommended-value text as given. No number is parsed or checked here.
                this.InertiaTextBlock_ = value;
                this.RaisePropertyChanged(() => this.InertiaTextBlock);
            }
        }

        /// <summary>
        /// 位置決め時間推奨値TextBlock
        /// </summary>
        public string PositioningTimeTextBlock
        {
            get
            {
                return this.PositioningTimeTextBlock_;
            }
            set
            {
                this.PositioningTimeTextBlock_ = value;
                this.RaisePropertyChanged(() => this.PositioningTimeTextBlock);
            }
        }

        /// <summary>
        /// 偏差振動振幅推奨値TextBlock
        /// </summary>
        public string DeviationChatteringTextBlock
        {
            get
            {
                return this.DeviationChatteringTextBlock_;
            }
            set
            {
                this.DeviationChatteringTextBlock_ = value;
                this.RaisePropertyChanged(() => this.DeviationChatteringTextBlock);
            }
        }

        /// <summary>
        /// 偏差範囲(デバイス単位変更用)
        /// </summary>
        public string DeviationRangeTextBlock
        {
            // Written both by the user and by the SelectPN1 setter, and both paths go through the
            // same CheckInputRange bounds of 0 to 99999999.
            get
            {
                return this.DeviationRangeTextBlock_;
            }
            set
            {
                this.NiEATlog = "DeviationRangeTextBlock" + value;
                if (CheckInputRange(
                    value,
                    ref this.DeviationRangeTextBlock_,
                    ref this.preDeviationRangeText,
                    0,
                    99999999,
                    F0))
                {
                    this.RaisePropertyChanged(() => this.DeviationRangeTextBlock);
                    // Passes preDeviationRangeText rather than the incoming value, so the encoder
                    // range is always computed from the last value that CheckInputRange accepted.
                    // This call comes after RaisePropertyChanged so the range box is refreshed
                    // before the derived value changes.
                    this.EncoderDeviationRangeTextBlock = this.preDeviationRangeText;
                }
            }
        }

        /// <summary>
        /// 偏差単位(デバイス単位変更用)
        /// </summary>
        public string DeviationUnitTextBlock
        {
            get
            {
                return this.DeviationUnitTextBlock_;
            }
            set
            {
                // A unit label that SelectPN1 sets to COMMON_FB_PULSE or COMMON_PULSE. It is not
                // validated, and changing it does not rescale the range.
                this.DeviationUnitTextBlock_ = value;
                this.RaisePropertyChanged(() => this.DeviationUnitTextBlock);
            }
        }

        /// <summary>
        /// エンコーダ偏差範囲(フィードバックパルス単位変更用)
        /// </summary>
        public string EncoderDeviationRangeTextBlock
        {
            get
            {
                return this.EncoderDeviationRangeTextBlock_;
            }
            set
            {
                // Parses the stored range text and scales it by FBpulsetoPulse, formatted with two
                // decimals. For example, "100" with a factor of 2.5 gives "250.00". double.Parse
                // throws on empty or non-numeric text, so every caller must pass a value that has
                // already parsed as a number.
                this.EncoderDeviationRangeTextBlock_ = (double.Parse(value) * this.FBpulsetoPulse).ToString(F2);
                // The setter always reformats the stored text, so reading the property back
                // returns the scaled F2 text, not the text that was assigned.
                this.RaisePropertyChanged(() => this.EncoderDeviationRangeTextBlock);
            }
        }

        /// <summary>
        /// SSHAPE
        /// </summary>
        public string SshapeLevelTextBlock
        {
            get
            {
                return this.SshapeLevelTextBlock_;
            }
            set
            {
                this.NiEATlog = "SshapeLevelTextBlock" + value;
                if (CheckInputRange(
                    value,
                    ref this.SshapeLevelTextBlock_,
                    ref this.preSshapeLevelTextBlock,
                    0,
                    100,
                    F1))
                {
                    double temp;
                    // The S-shape level is 0 to 100 with one decimal. It sets the update flag only
                    // when it parses.
                    if(double.TryParse(value,out temp))
                    {
                        SetUpdateflag();
                    }
                    else
                    {
                        this.ResetUpdateflag();
                    }
                    // Announced for both parse outcomes once the range check has accepted the
                    // text.
                    this.RaisePropertyChanged(() => this.SshapeLevelTextBlock);
                }
            }
        }

        /// <summary>
        /// 計測回数
        /// </summary>

        public string CheckNumTextBlock
        {
            get
            {
                return this.CheckNumTextBlock_;
            }
            set
            {
                this.NiEATlog = "CheckNumTextBlock" + value;
                // The measurement count is limited to 1 through 360, as a whole number.
                if (CheckInputRange(
                    value,
                    ref this.CheckNumTextBlock_,
                    ref this.preCheckNumText,
                    1,
                    CheckNumMAX,
                    F0))
                {
                    // Only the count is announced. The upper bound comes from the CheckNumMAX
                    // field, and no update flag or recalculation follows from the count.
                    this.RaisePropertyChanged(() => this.CheckNumTextBlock);
                }
            }
        }

        /// <summary>
        /// 最大トルク
        /// </summary>

        public string MaximumTorqueTextBlock
        {
            get
            {
                return this.MaximumTorqueTextBlock_;
            }
            set
            {
                // A display value stored without logging or a range check, unlike the margin ratio
                // that follows.
                this.MaximumTorqueTextBlock_ = value;
                this.RaisePropertyChanged(() => this.MaximumTorqueTextBlock);
            }
        }

        /// <summary>
        /// 余裕率
        /// </summary>
        public string ExtraTorqueTextBlock
        {
            get
            {
                return this.ExtraTorqueTextBlock_;
            }
            set
            {
                this.NiEATlog = "ExtraTorqueTextBlock" + value;
                // The margin ratio accepts 0 to 100 with one decimal. An accepted value is
                // announced without setting the update flag.
                if (CheckInputRange(
                    value,
                    ref this.ExtraTorqueTextBlock_,
                    ref this.preExtraTorqueTextBlock,
                    0,
                    100,
                    F1))
                {
                    this.RaisePropertyChanged(() => this.ExtraTorqueTextBlock);
                }
            }
        }

        /// <summary>
        /// タイムアウト
        /// </summary>
        public string TimeOutTextBlock
        {
            get
            {
                return this.TimeOutTextBlock_;
            }
            set
            {
                this.NiEATlog = "TimeOutTextBlock" + value;
                // The timeout accepts 1 through 30000, as a whole number, so 0 is rejected.
                if (CheckInputRange(
                    value,
                    ref this.TimeOutTextBlock_,
                    ref this.preTimeOutTextBlock,
                    1,
                    30000,
                    F0))
                {
                    // The timeout is announced only; no other property changes when it is
                    // accepted.
                    this.RaisePropertyChanged(() => this.TimeOutTextBlock);
                }
            }
        }

        /// <summary>
        /// NiEATログ
        /// </summary>
        public string NiEATlog
        {
            get
            {
                // The getter returns a snapshot string taken under the same lock as the writes, so
                // a reader never sees a half-written line.
                lock (lockObject)
                {
                    // Each read builds a new string of the whole log, so the text returned grows
                    // with every logged setter call until the log is cleared.
                    return NiEATlog_.ToString();
                }
            }
            set
            {
                lock (lockObject)
                {
                    // An empty string clears the whole log instead of appending a line. Any other
                    // value is added with the current local time, a tab and NEW_LINE. The lock
                    // guards the StringBuilder when it is read or written from other threads. The
                    // change notification is raised outside the lock.
                    if (value == "")
                    {
                        NiEATlog_.Clear();
                    }
                    else
                    {
                        // Example: assigning "DirectionIndex1" appends the DateTime.Now text, a
                        // tab, "DirectionIndex1" and NEW_LINE. A null value is not treated as a
                        // clear: it appends a line with the timestamp and an empty message.
                        NiEATlog_.Append(System.DateTime.Now.ToString() + "\t" + value + NEW_LINE);
                    }
                }
                // Raised for both clearing and appending, so a bound view refreshes to the empty
                // log as well.
                this.RaisePropertyChanged(() => this.NiEATlog);
            }
        }

        /// <summary>
        /// 開始位置設定距離範囲
        /// </summary>
        public string StartDistanceRange
        {
            get
            {
                return this.StartDistanceRange_;
            }
            set
            {
                // Display text for the allowed start distance range. The start distance setter's
                // CheckInputRange call uses its own fixed bounds and does not read this string.
                this.StartDistanceRange_ = value;
                this.RaisePropertyChanged(() => this.StartDistanceRange);
            }
        }

        /// <summary>
        /// 移動距離範囲
        /// </summary>
        public string DistanceRange
        {
            get
            {
                return this.DistanceRange_;
            }
            set
            {
                // Display text only. The distance setter checks against PermitAdjust and
                // int.MaxValue, not against this value.
                this.DistanceRange_ = value;
                this.RaisePropertyChanged(() => this.DistanceRange);
            }
        }

        /// <summary>
        /// 最高速度範囲
        /// </summary>
        public string MaxspeedRange
        {
            get
            {
                return this.MaxspeedRange_;
            }
            set
            {
                // Display text only. The speed setters check against PermitSpeedMax, not against
                // this string.
                this.MaxspeedRange_ = value;
                this.RaisePropertyChanged(() => this.MaxspeedRange);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<WizardViewModel.posdata> ListViewDataContext
        {
            get
            {
                return this.ListViewDataContext_;
            }
            set
            {
                // Replacing the collection raises a change for this property. Additions and
                // removals inside the existing ObservableCollection are reported by the collection
                // itself, not here.
                this.ListViewDataContext_ = value;
                this.RaisePropertyChanged(() => this.ListViewDataContext);
            }
        }

        /************************* テキストボックス等に表示させるモータ値 *************************/
        /// <summary>
        /// 開始位置設定距離（パルス単位）
        /// </summary>
        public string networkstartdistanceTextBox
        {
            get
            {
                return this.networkstartdistanceTextBox_;
            }
            set
            {
                // The pulse-unit start distance. The start distance setter blanks it when the
                // accepted text does not parse.
                this.networkstartdistanceTextBox_ = value;
                this.RaisePropertyChanged(() => this.networkstartdistanceTextBox);
            }
        }
        /// <summary>
        /// 開始位置設定速度（パルス単位）
        /// </summary>
        public string networkstartspeedTextBox
        {
            get
            {
                return this.networkstartspeedTextBox_;
            }
            set
            {
                // Display-only: stored and announced without validation or logging.
                this.networkstartspeedTextBox_ = value;
                this.RaisePropertyChanged(() => this.networkstartspeedTextBox);
            }
        }
        /// <summary>
        /// 移動距離（パルス単位）
        /// </summary>
        public string networkdistanceTextBox
        {
            get
            {
                return this.networkdistanceTextBox_;
            }
            set
            {
                // Blanked by the distance setter when accepted distance text does not parse.
                this.networkdistanceTextBox_ = value;
                this.RaisePropertyChanged(() => this.networkdistanceTextBox);
            }
        }

        /// <summary>
        /// 移動距離単位(パルス単位）
        /// </summary>
        public string networkdistanceUnitTextBlock
        {
            get
            {
                return this.networkdistanceUnitTextBlock_;
            }
            set
            {
                // A unit label for the pulse-unit distance, stored without checks.
                this.networkdistanceUnitTextBlock_ = value;
                this.RaisePropertyChanged(() => this.networkdistanceUnitTextBlock);
            }
        }

        /// <summary>
        /// 移動速度（パルス単位）
        /// </summary>
        public string networkspeedTextBox
        {
            get
            {
                return this.networkspeedTextBox_;
            }
            set
            {
                // Blanked by both the main speed setter and the start speed setter on accepted but
                // unparsable input.
                this.networkspeedTextBox_ = value;
                this.RaisePropertyChanged(() => this.networkspeedTextBox);
            }
        }

        /// <summary>
        /// 最高速度単位（パルス単位）
        /// </summary>
        public string networkspeedUnitTextBlock
        {
            get
            {
                return this.networkspeedUnitTextBlock_;
            }
            set
            {
                // A unit label for the pulse-unit speed, stored without checks.
                this.networkspeedUnitTextBlock_ = value;
                this.RaisePropertyChanged(() => this.networkspeedUnitTextBlock);
            }
        }

        public bool SelectPN1
        {
            get
            {
                return this.SelectPN1_;
            }
            set
            {
                this.NiEATlog = "SelectPN1" + value.ToString();
                // The flag is stored before the deviation fields are updated, so any code that
                // reads SelectPN1 during those updates sees the new choice.
                this.SelectPN1_ = value;
                // PN1 selects the deviation source. True uses ReadP653 in feedback pulses. False
                // uses ReadP661 in pulses and shows the encoder range row. DeviationRangeTextBlock
                // goes through CheckInputRange with 0 to 99999999, so a read value outside that
                // range is not applied.
                if (value)
                {
                    // ReadP653 is turned into text and validated like user input. If the range
                    // check accepts it, EncoderDeviationRangeTextBlock is recalculated from
                    // preDeviationRangeText. Example: 500 with FBpulsetoPulse at 2 would give
                    // "1000.00".
                    this.DeviationRangeTextBlock = this.ReadP653.ToString();
                    this.DeviationUnitTextBlock = this.COMMON_FB_PULSE;
                }
                else
                {
                    this.DeviationRangeTextBlock = this.ReadP661.ToString();
                    this.DeviationUnitTextBlock = this.COMMON_PULSE;
                }
                // The encoder range row shows only when pulses are selected. Through that setter,
                // this also sets EncoderDeviationHeight to 30 or 0.
                this.EncoderDeviationRangeVisibility = !value;
                this.RaisePropertyChanged(() => this.SelectPN1);
            }
        }

        public bool SelectPNR1
        {
            get
            {
                return this.SelectPNR1_;
            }
            set
            {
                this.NiEATlog = "SelectPNR1" + value.ToString();
                // Logged and stored only. No other property in this file depends on this flag.
                this.SelectPNR1_ = value;
                this.RaisePropertyChanged(() => this.SelectPNR1);
            }
        }

        public bool StopperCheckChange
        {
            get
            {
                return this.StopperCheckChange_;
            }
            set
            {
                // Clearing the flag always selects "No". Setting it selects "Yes" only on a real
                // false-to-true change, so setting true again does not override a "No" the user
                // chose.
                if (!value)
                {
                    // The No choice is assigned even when the flag was already false, so each
                    // repeated false writes a log line and selects No again.
                    this.StopperCheckNo = true;
                }
                else
                {
                    if (this.StopperCheckChange_ != value)
                    {
                        this.StopperCheckYes = true;
                    }
                }
                // The new value is stored only after the comparison, because the false-to-true
                // test has to read the old value.
                this.StopperCheckChange_ = value;
                this.RaisePropertyChanged(() => this.StopperCheckChange);
            }
        }

        public bool StopperCheckYes
        {
            get
            {
                return this.StopperCheckYes_;
            }
            set
            {
                this.NiEATlog = "StopperCheckYes" + value.ToString();
                // Logs and stores only. StopperCheckNo is not changed here, so the view or another
                // caller must keep the pair consistent.
                this.StopperCheckYes_ = value;
                this.RaisePropertyChanged(() => this.StopperCheckYes);
            }
        }

        public bool StopperCheckNo
        {
            get
            {
                return this.StopperCheckNo_;
            }
            set
            {
                this.NiEATlog = "StopperCheckNo" + value.ToString();
                // Logs and stores only, independent of StopperCheckYes.
                this.StopperCheckNo_ = value;
                this.RaisePropertyChanged(() => this.StopperCheckNo);
            }
        }

        public bool InertiaCheckYes
        {
            get
            {
                return this.InertiaCheckYes_;
            }
            set
            {
                this.NiEATlog = "InertiaCheckYes" + value.ToString();
                // Logs and stores only. InertiaCheckNo is not changed by this setter.
                this.InertiaCheckYes_ = value;
                this.RaisePropertyChanged(() => this.InertiaCheckYes);
            }
        }

        public bool InertiaCheckNo
        {
            get
            {
                return this.InertiaCheckNo_;
            }
            set
            {
                this.NiEATlog = "InertiaCheckNo" + value.ToString();
                // Logs and stores only, independent of InertiaCheckYes.
                this.InertiaCheckNo_ = value;
                this.RaisePropertyChanged(() => this.InertiaCheckNo);
            }
        }

        /// <summary>
        /// ウィザード操作説明パネル有効
        /// </summary>
        public bool ExplainPanelEnable
        {
            get
            {
                return this.ExplainPanelEnable_;
            }
            set
            {
                this.ExplainPanelEnable_ = value;
                // The explain panel and the chart panel are kept mutually exclusive. Enabling one
                // disables the other.
                this.ChartsPanelEnable = !value;
                // The chart panel's change is raised before this property's own change.
                this.RaisePropertyChanged(() => this.ExplainPanelEnable);
            }
        }

        /// <summary>
        /// 位置決め測定チャートグラフ描画更新
        /// </summary>
        public bool PositioningGraphRedraw
        {
            get
            {
                return this.PositioningGraphRedraw_;
            }
            set
            {
                this.PositioningGraphRedraw_ = value;
                // A plain notifying flag. Nothing here clears it after a redraw.
                this.RaisePropertyChanged(() => this.PositioningGraphRedraw);
            }
        }

        /// <summary>
        /// グラフ描画更新
        /// </summary>
        public bool GraphUpdateEnable
        {
            get
            {
                return this.GraphUpdateEnable_;
            }
            set
            {
                this.GraphUpdateEnable_ = value;
                // A plain notifying flag with no side effects.
                this.RaisePropertyChanged(() => this.GraphUpdateEnable);
            }
        }

        /// <summary>
        /// 描画データ変更通知
        /// </summary>
        public bool GraphUpdateColor
        {
            get
            {
                return this.GraphUpdateColor_;
            }
            set
            {
                this.GraphUpdateColor_ = value;
                // A plain notifying flag. The code here gives it no meaning beyond storing and
                // announcing.
                this.RaisePropertyChanged(() => this.GraphUpdateColor);
            }
        }

        /// <summary>
        /// グラフ描画パネル有効
        /// </summary>
        public bool ChartsPanelEnable
        {
            get
            {
                return this.ChartsPanelEnable_;
            }
            set
            {
                // Setting this directly does not change ExplainPanelEnable. The exclusivity holds
                // only when ExplainPanelEnable is the one assigned.
                this.ChartsPanelEnable_ = value;
                this.RaisePropertyChanged(() => this.ChartsPanelEnable);
            }
        }

        /// <summary>
        /// ウィザード説明用ステータスのタイトル
        /// </summary>
        public string ExplainSettingTitleTextBlock
        {
            get
            {
                return this.ExplainSettingTitleTextBlock_;
            }
            set
            {
                // Title text for the explain panel, stored as given.
                this.ExplainSettingTitleTextBlock_ = value;
                this.RaisePropertyChanged(() => this.ExplainSettingTitleTextBlock);
            }
        }

        /// <summary>
        /// ウィザード説明用ステータス項目値
        /// </summary>
        public string ExplainSettingTextBlock
        {
            get
            {
                return this.ExplainSettingTextBlock_;
            }
            set
            {
                // Value text for the explain panel, stored as given.
                this.ExplainSettingTextBlock_ = value;
                this.RaisePropertyChanged(() => this.ExplainSettingTextBlock);
            }
        }

        /// <summary>
        /// 設定(テキスト)の表示
        /// </summary>
        public bool SettingPanelVisibility
        {
            get
            {
                return this.SettingPanelVisibility_;
            }
            set
            {
                this.SettingPanelVisibility_ = value;
                // The settings text panel and the draw panel are kept mutually exclusive in the
                // same way.
                this.DrawPanelEnable = !value;
                // The draw panel's change is raised before this property's own change.
                this.RaisePropertyChanged(() => this.SettingPanelVisibility);
            }
        }

        /// <summary>
        /// ウィザードの説明文
        /// </summary>
        public bool SettingPanelEnable
        {
            get
            {
                return this.SettingPanelEnable_;
            }
            set
            {
                // Independent of SettingPanelVisibility. Changing it affects no other property.
                this.SettingPanelEnable_ = value;
                this.RaisePropertyChanged(() => this.SettingPanelEnable);
            }
        }

        public bool DrawPanelEnable
        {
            get
            {
                return this.DrawPanelEnable_;
            }
            set
            {
                // Setting this directly does not change SettingPanelVisibility. The pairing runs
                // only from that property.
                this.DrawPanelEnable_ = value;
                this.RaisePropertyChanged(() => this.DrawPanelEnable);
            }
        }

        /// <summary>
        /// グラフコンボボックスのスケール切替用
        /// </summary>
        public string[] scaleswitch { get; set; }

        /// <summary>
        /// グラフコンボボックスの時間範囲切替用
        /// </summary>
        public string[] timeswitch { get; set; }

        /// <summary>
        /// 「速度」の倍率 Scale（Scale_spd）
        /// </summary>
        public int spdIndex
        {
            get
            {
                return this.spdIndex_;
            }
            set
            {
                // Any scale or time-range change raises DrawStart on the shared ObdeLor_AI_Instance
                // before it stores the index, so the graph is redrawn with the new axis.
                ObdeLor_AI_Instance.DrawStart = true;
                // DrawStart is set even when the same index is chosen again, because no equality
                // check comes first.
                this.spdIndex_ = value;
                this.RaisePropertyChanged(() => this.spdIndex);
            }
        }

        public int trqIndex
        {
            get
            {
                return this.trqIndex_;
            }
            set
            {
                // Same redraw rule for the torque scale: DrawStart is raised before the index is
                // stored.
                ObdeLor_AI_Instance.DrawStart = true;
                this.trqIndex_ = value;
                this.RaisePropertyChanged(() => this.trqIndex);
            }
        }

        public int devIndex
        {
            get
            {
                return this.devIndex_;
            }
            set
            {
                // Same redraw rule for the deviation scale.
                ObdeLor_AI_Instance.DrawStart = true;
                this.devIndex_ = value;
                this.RaisePropertyChanged(() => this.devIndex);
            }
        }

        /// <summary>
        /// 横軸時間切り替え
        /// </summary>
        public int timeIndex
        {
            get
            {
                return this.timeIndex_;
            }
            set
            {
                // The time-axis range follows the same rule, so any of the four graph indices can
                // start a redraw.
                ObdeLor_AI_Instance.DrawStart = true;
                this.timeIndex_ = value;
                this.RaisePropertyChanged(() => this.timeIndex);
            }
        }

        public int DeviationHeight
        {
            get
            {
                return this.DeviationHeight_;
            }
            set
            {
                // An int height, unlike the double row heights above, so it cannot hold NaN for
                // auto sizing.
                this.DeviationHeight_ = value;
                this.RaisePropertyChanged(() => this.DeviationHeight);
            }
        }


        public string TargetDeviation
        {
            get
            {
                return this.TargetDeviation_;
            }
            set
            {
                // Stored as given. Nothing in this file parses or checks it.
                this.TargetDeviation_ = value;
                this.RaisePropertyChanged(() => this.TargetDeviation);
            }
        }

        /// <summary>
        /// チェック位置と実際に設定した位置
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ZalroRo.DataEditingSoftware.WindowSettings.Wizard.CheckPositiondataset> CheckPositionList
        {
            get
            {
                return this.CheckPositionList_;
            }
            set
            {
                // As with ListViewDataContext, only replacing the whole collection is announced
                // here. Changes to its items are reported by the ObservableCollection.
                this.CheckPositionList_ = value;
                this.RaisePropertyChanged(() => this.CheckPositionList);
            }
        }
    }
}
