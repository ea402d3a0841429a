/*
 * Holds the bindable state of a settings wizard as properties that store a backing field and raise
 * change notifications. Numeric text-box setters reject text longer than 12 characters and store
 * the raw text. When that text parses as a double, they clamp it to a range and write a formatted
 * copy into a matching "pre" field. For position-type values, the number of decimals and the
 * limits come from CommandUnit, which only the UnitDecimalpointIndex setter recomputes before it
 * reformats three of those text boxes through their own setters. Almost every setter also appends
 * an entry to the NiEATlog text. The I/O signal-number getters and IOSettingYes keep the
 * negative-logic enable and value arrays in step.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Collections.ObjectModel;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.Application.Xml;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// 設定ウィザードViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain notifying width value. Like most properties here, the setter raises
        /// PropertyChanged on every assignment, even when the value has not changed.
        /// </summary>
        public int UnitMoveUnitnonWidth
        {
            get
            {
                return UnitMoveUnitnonWidth_;
            }
            set
            {
                UnitMoveUnitnonWidth_ = value;
                RaisePropertyChanged(() => UnitMoveUnitnonWidth);
            }
        }


        /// <summary>
        /// 移動単位 ° 表の幅設定
        /// </summary>
        public int UnitMoveUnitdegWidth
        {
            get
            {
                return UnitMoveUnitdegWidth_;
            }
            set
            {
                UnitMoveUnitdegWidth_ = value;
                RaisePropertyChanged(() => UnitMoveUnitdegWidth);
            }
        }

        public int UnitMoveUnitlinearWidth
        {
            get
            {
                return UnitMoveUnitlinearWidth_;
            }
            set
            {
                UnitMoveUnitlinearWidth_ = value;
                RaisePropertyChanged(() => UnitMoveUnitlinearWidth);
            }
        }

        /// <summary>
        /// 小数点位置
        /// </summary>
        public Settingdecimalnum UnitDecimalpointIndex
        {
            get
            {
                return UnitDecimalpointIndex_;
            }
            set
            {
                // The requested index is logged before any validation, so a rejected change still
                // leaves an entry in NiEATlog.
                NiEATlog = "UnitDecimalpointIndex" + value.ToString();

                int number = 0;
                double parsedValue;
                bool isgoto = false;
                // The enum's integer value becomes the digit count of a fixed-point format: an
                // index that casts to 3 gives "f3", meaning three fractional digits.
                string formatstr = "f" + ((int)value).ToString();

                //入力値チェック
                string machinemoveTextBox_Calcu = double.TryParse(machinemoveTextBox, out parsedValue) ? parsedValue.ToString(formatstr) : "";
                // Each text is rounded to the new number of decimals and the point is removed, so
                // the remaining digits are the value in the new integer command units; it must fit
                // an int. Example with "f3": "12.5" becomes "12.500", then "12500", which parses.
                // "3000000" becomes "3000000000", which overflows int and sets isgoto. Text that
                // is not a number yields "", and int.TryParse fails on that too.
                if (!int.TryParse(machinemoveTextBox_Calcu.Replace(".", ""), out number))
                {
                    isgoto = true;
                }
                else if (number < 0)
                {
                    isgoto = true;
                }
                // The distance range gets only the parse and int-fit check, because negative
                // values are allowed for it.
                string positionrangeTextBox_Calcu = double.TryParse(positionrangeTextBox, out parsedValue) ? parsedValue.ToString(formatstr) : "";
                if (!int.TryParse(positionrangeTextBox_Calcu.Replace(".", ""), out number))
                {
                    isgoto = true;
                }

                // The switch point is checked the same way as the distance range: it may be
                // negative but must fit an int once scaled.
                string positionrangeswitchTextBox_Calcu = double.TryParse(positionrangeswitchTextBox, out parsedValue) ? parsedValue.ToString(formatstr) : "";
                if (!int.TryParse(positionrangeswitchTextBox_Calcu.Replace(".", ""), out number))
                {
                    isgoto = true;
                }

                // If any of the three texts fails, a warning is shown and the setter returns. The
                // index, CommandUnit and all three texts are left untouched, and the log records
                // the index that was kept.
                if (isgoto)
                {
                    ShowTaskModalMessage(
                        LanguageXmlSettings.getValue("unitGearSetting_MachineMovementCulculationError"),
                        VPH_COMMON_DIALOGTITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    NiEATlog = "UnitDecimalpointIndex_NG_return" + UnitDecimalpointIndex_.ToString();
                    return;
                }
                // The inverse unit is 10 to the power of the index, for example 3 gives 1000, so
                // CommandUnit becomes 0.001. Both values must be set before the texts are written
                // back, because those setters derive their format digits and limits from
                // CommandUnit.
                CommandUnitInv = Math.Pow(10, (int)value);       // 指令値単位の逆数
                CommandUnit = 1 / CommandUnitInv;               // 指令値単位

                // The rounded texts are written back through their setters, which recompute the
                // clamped "pre" values with the new CommandUnit. The LostFocus handlers are then
                // called for all three fields.
                machinemoveTextBox = machinemoveTextBox_Calcu;
                positionrangeTextBox = positionrangeTextBox_Calcu;
                positionrangeswitchTextBox = positionrangeswitchTextBox_Calcu;
                LostFocusmachinemove();
                LostFocuspositionrange();
                LostFocuspositionrangeswitch();

                // The backing field is updated only after the texts and LostFocus handlers have
                // run, so during those calls the getter still returns the previous index.
                UnitDecimalpointIndex_ = value;
                RaisePropertyChanged(() => UnitDecimalpointIndex);
            }
        }

        /// <summary>
        /// Notifying flag. Its setter does not change UnitSimplekpulse or UnitSimpleother.
        /// </summary>
        public bool UnitSimplepulse
        {
            get
            {
                return UnitSimplepulse_;
            }
            set
            {
                UnitSimplepulse_ = value;
                RaisePropertyChanged(() => UnitSimplepulse);
            }
        }

        public bool UnitSimplekpulse
        {
            get
            {
                return UnitSimplekpulse_;
            }
            set
            {
                UnitSimplekpulse_ = value;
                RaisePropertyChanged(() => UnitSimplekpulse);
            }
        }

        public bool UnitSimpleother
        {
            get
            {
                return UnitSimpleother_;
            }
            set
            {
                UnitSimpleother_ = value;
                RaisePropertyChanged(() => UnitSimpleother);
            }
        }

        /// <summary>
        /// インデックス可／不可
        /// </summary>
        public bool UnitINDXEnable
        {
            get
            {
                return UnitINDXEnable_;
            }
            set
            {
                UnitINDXEnable_ = value;
                RaisePropertyChanged(() => UnitINDXEnable);
            }
        }

        /// <summary>
        /// インデックス有り
        /// </summary>
        public bool UnitINDXEnableYes
        {
            get
            {
                return UnitINDXEnableYes_;
            }
            // Setting this flag also sets UnitINDXEnableNo to the opposite value, which keeps the
            // pair complementary. Setting UnitINDXEnableNo directly does not update this flag.
            set
            {
                NiEATlog = "UnitINDXEnableYes" + value.ToString();
                UnitINDXEnableYes_ = value;
                RaisePropertyChanged(() => UnitINDXEnableYes);
                UnitINDXEnableNo = !value;

                // These assignments go through the text-box setters, so the 360 values are also
                // clamped and formatted into the "pre" fields with the current CommandUnit.
                if (value)
                {
                    // インデックス設定時は回転量と距離範囲を360固定
                    machinemoveTextBox = "360";
                    positionrangeTextBox = "360";
                }
                else
                {
                    // When indexing is turned off, the rotation amount is reset to "0" unless the
                    // move-unit selection is Settingselectnum.two, in which case it keeps its
                    // text. The distance range is always reset to "0".
                    if (UnitMoveUnitIndex != Settingselectnum.two)
                    {
                        machinemoveTextBox = "0";
                    }
                    positionrangeTextBox = "0";
                }

                // All three LostFocus handlers run even though this setter never changes the
                // switch-point text.
                LostFocusmachinemove();
                LostFocuspositionrange();
                LostFocuspositionrangeswitch();
            }
        }

        /// <summary>
        /// インデックス無し
        /// </summary>
        public bool UnitINDXEnableNo
        {
            get
            {
                return UnitINDXEnableNo_;
            }
            set
            {
                // Unlike the Yes flag, this setter only stores and logs; it does not update
                // UnitINDXEnableYes or any text box.
                NiEATlog = "UnitINDXEnableNo" + value.ToString();
                UnitINDXEnableNo_ = value;
                RaisePropertyChanged(() => UnitINDXEnableNo);
            }
        }

        /// <summary>
        /// 移動単位のテキスト
        /// </summary>
        public string UnitMoveUnitTextbox
        {
            get
            {
                return UnitMoveUnitTextbox_;
            }
            set
            {
                UnitMoveUnitTextbox_ = value;
                RaisePropertyChanged(() => UnitMoveUnitTextbox);
            }
        }

        /// <summary>
        /// 回転量
        /// </summary>
        public string machinemoveTextBox
        {
            get
            {
                return machinemoveTextBox_;
            }
            set
            {
                // The value is logged even when it is then rejected for length.
                NiEATlog = "machinemoveTextBox" + value;
                // Text longer than 12 characters is dropped: no field changes and no notification
                // is raised.
                if (value.Length > 12)
                {
                    return;
                }

                // The raw text is stored even when it is not numeric. The "pre" copy below changes
                // only on a successful parse, so it keeps the last valid clamped value.
                machinemoveTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The digit count is the absolute base-10 logarithm of CommandUnit. For
                    // example, 0.001 gives Log10 of -3 and the format "f3"; a CommandUnit of 1
                    // gives "f0".
                    string formatstr = "f" + Math.Abs(Math.Log10(CommandUnit)).ToString();

                    // The upper limit is the largest value that still fits an int in command
                    // units, for example 2147483.647 when CommandUnit is 0.001. Negative input is
                    // clamped to zero.
                    if (parseVal > int.MaxValue * CommandUnit)
                    {
                        premachinemoveText = (int.MaxValue * CommandUnit).ToString(formatstr);
                    }
                    else if (parseVal < 0)
                    {
                        premachinemoveText = 0.ToString(formatstr);
                    }
                    else
                    {
                        premachinemoveText = parseVal.ToString(formatstr);
                    }
                }
                RaisePropertyChanged(() => machinemoveTextBox);
            }
        }

        /// <summary>
        /// 距離範囲
        /// </summary>
        public string positionrangeTextBox
        {
            get
            {
                return positionrangeTextBox_;
            }
            set
            {
                NiEATlog = "positionrangeTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                // The distance range uses the same length check, raw-text storage and parse-only
                // update of its "pre" copy as the rotation amount.
                positionrangeTextBox_ = value;


                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    string formatstr = "f" + Math.Abs(Math.Log10(CommandUnit)).ToString();
                    // Unlike the rotation amount, the distance range may be negative, down to
                    // int.MinValue scaled by CommandUnit (-2147483.648 at 0.001).
                    if (parseVal > int.MaxValue * CommandUnit)
                    {
                        prepositionrangeText = (int.MaxValue * CommandUnit).ToString(formatstr);
                    }
                    else if (parseVal < int.MinValue * CommandUnit)
                    {
                        prepositionrangeText = (int.MinValue * CommandUnit).ToString(formatstr);
                    }
                    else
                    {
                        prepositionrangeText = parseVal.ToString(formatstr);
                    }

                }

                RaisePropertyChanged(() => positionrangeTextBox);
            }
        }

        /// <summary>
        /// 距離範囲切換り点
        /// </summary>
        public string positionrangeswitchTextBox
        {
            get
            {
                return positionrangeswitchTextBox_;
            }
            set
            {
                NiEATlog = "positionrangeswitchTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                positionrangeswitchTextBox_ = value;


                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    string formatstr = "f" + Math.Abs(Math.Log10(CommandUnit)).ToString();
                    // The switch point has the same symmetric int-based limits as the distance
                    // range, formatted to CommandUnit's number of decimals.
                    if (parseVal > int.MaxValue * CommandUnit)
                    {
                        prepositionrangeswitchText = (int.MaxValue * CommandUnit).ToString(formatstr);
                    }
                    else if (parseVal < int.MinValue * CommandUnit)
                    {
                        prepositionrangeswitchText = (int.MinValue * CommandUnit).ToString(formatstr);
                    }
                    else
                    {
                        prepositionrangeswitchText = parseVal.ToString(formatstr);
                    }

                }

                RaisePropertyChanged(() => positionrangeswitchTextBox);
            }
        }

        /// <summary>
        /// 分子
        /// </summary>
        public string numeratorTextBox
        {
            get
            {
                return numeratorTextBox_;
            }
            set
            {
                NiEATlog = "numeratorTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                numeratorTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The numerator is kept between 1 and max99999999 and formatted with no
                    // decimals, so 2.6 is stored as "3" and 0.5 as "1".
                    if (parseVal > max99999999)
                    {
                        prenumeratorText = max99999999.ToString("f0");
                    }
                    else if (parseVal < 1)
                    {
                        prenumeratorText = 1.ToString("f0");
                    }
                    else
                    {
                        prenumeratorText = parseVal.ToString("f0");
                    }
                }
                RaisePropertyChanged(() => numeratorTextBox);
            }
        }

        /// <summary>
        /// 分母
        /// </summary>
        public string denominatorTextBox
        {
            get
            {
                return denominatorTextBox_;
            }
            set
            {
                NiEATlog = "denominatorTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                denominatorTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The lower limit of 1 keeps zero and negative values out of the denominator's
                    // "pre" copy; the raw text itself can still hold them.
                    if (parseVal > max99999999)
                    {
                        predenominatorText = max99999999.ToString("f0");
                    }
                    else if (parseVal < 1)
                    {
                        predenominatorText = 1.ToString("f0");
                    }
                    else
                    {
                        predenominatorText = parseVal.ToString("f0");
                    }
                }
                RaisePropertyChanged(() => denominatorTextBox);
            }
        }

        /// <summary>
        /// Plain notifying height value with no validation.
        /// </summary>
        public double NetworkHBHeight
        {
            get
            {
                return NetworkHBHeight_;
            }
            set
            {
                NetworkHBHeight_ = value;
                RaisePropertyChanged(() => NetworkHBHeight);
            }
        }

        public double NetworkHDHEHeight
        {
            get
            {
                return NetworkHDHEHeight_;
            }
            set
            {
                NetworkHDHEHeight_ = value;
                RaisePropertyChanged(() => NetworkHDHEHeight);
            }
        }

        /// <summary>
        /// ネットワークの説明文のテキスト
        /// </summary>
        public string UnitAboutNetworkTextbox
        {
            get
            {
                return UnitAboutNetworkTextbox_;
            }
            set
            {
                UnitAboutNetworkTextbox_ = value;
                RaisePropertyChanged(() => UnitAboutNetworkTextbox);
            }
        }

        /// <summary>
        /// ABSエンコーダの説明文の非表示可／不可
        /// </summary>
        public bool UnitABSEncoderVisible
        {
            get
            {
                return UnitABSEncoderVisible_;
            }
            set
            {
                UnitABSEncoderVisible_ = value;
                RaisePropertyChanged(() => UnitABSEncoderVisible);
            }
        }

        public bool UnitUseOneRoundYes
        {
            get
            {
                return UnitUseOneRoundYes_;
            }
            set
            {
                // This setter only stores, logs and notifies; it does not update
                // UnitUseOneRoundNo, unlike the index Yes flag with its pair.
                NiEATlog = "UnitUseOneRoundYes" + value.ToString();
                UnitUseOneRoundYes_ = value;
                RaisePropertyChanged(() => UnitUseOneRoundYes);
            }
        }

        public bool UnitUseOneRoundNo
        {
            get
            {
                return UnitUseOneRoundNo_;
            }
            set
            {
                NiEATlog = "UnitUseOneRoundNo" + value.ToString();
                UnitUseOneRoundNo_ = value;
                RaisePropertyChanged(() => UnitUseOneRoundNo);
            }
        }

        /// <summary>
        /// エンコーダ分解能設定１のテキスト
        /// </summary>
        public string UnitSettingEncoderTextbox
        {
            get
            {
                return UnitSettingEncoderTextbox_;
            }
            set
            {
                UnitSettingEncoderTextbox_ = value;
                RaisePropertyChanged(() => UnitSettingEncoderTextbox);
            }
        }

        public string UnitMachineMoveTextbox
        {
            get
            {
                return UnitMachineMoveTextbox_;
            }
            set
            {
                UnitMachineMoveTextbox_ = value;
                RaisePropertyChanged(() => UnitMachineMoveTextbox);
            }
        }

        public Brush UnitMachineMoveColor
        {
            get
            {
                return UnitMachineMoveColor_;
            }
            set
            {
                UnitMachineMoveColor_ = value;
                RaisePropertyChanged(() => UnitMachineMoveColor);
            }
        }

        /// <summary>
        /// I/O設定_入力有無設定
        /// </summary>
        public bool IOSettingYes
        {

            get
            {
                return IOSettingYes_;
            }

            // Each setter call is logged before the enable arrays are recomputed.
            set
            {
                NiEATlog = "IOSettingYes" + value.ToString();

                IOSettingYes_ = value;
                // For each input slot, a signal number of 0 disables the negative-logic option and
                // clears its value; any other number makes the option's enabled state follow the
                // new flag. The loop runs over IOinputNegativeEnable's length and indexes
                // iOinputSignalNum and IOinputNegative, so those arrays must be at least as long.
                // It reads the field iOinputSignalNum directly, so the getter's side effects do
                // not run here.
                for (int i = 0; i < IOinputNegativeEnable.Length; i++)
                {
                    if (iOinputSignalNum[i] == 0)
                    {
                        IOinputNegativeEnable[i] = false;
                        IOinputNegative[i] = false;
                    }
                    else
                    {
                        IOinputNegativeEnable[i] = value;
                    }
                }
                // The output arrays follow the same rule, with the same length requirement on
                // iOoutputSignalNum and IOoutputNegative.
                for (int i = 0; i < IOoutputNegativeEnable.Length; i++)
                {

                    if (iOoutputSignalNum[i] == 0)
                    {
                        IOoutputNegativeEnable[i] = false;
                        IOoutputNegative[i] = false;
                    }
                    else
                    {
                        IOoutputNegativeEnable[i] = value;
                    }
                }
                // Changing array elements does not notify the binding by itself, so the arrays are
                // announced explicitly after the loops.
                RaisePropertyChanged(() => IOSettingYes);
                RaisePropertyChanged(() => IOinputNegative);
                RaisePropertyChanged(() => IOinputNegativeEnable);
                RaisePropertyChanged(() => IOoutputNegative);
                RaisePropertyChanged(() => IOoutputNegativeEnable);
            }
        }

        /// <summary>
        /// 入力プロファイルのメッセージ
        /// </summary>
        public string[] IOinputInitial
        {

            get
            {
                return IOinputInitial_;
            }

            // These array setters store the reference without raising any change notification.
            set
            {
                IOinputInitial_ = value;
            }
        }

        /// <summary>
        /// 　入力プロファイルの項目名
        /// </summary>
        public string[] IOinputSignal
        {

            get
            {
                return IOinputSignal_;
            }

            set
            {
                IOinputSignal_ = value;
            }
        }

        /// <summary>
        ///  入力プロファイルの値
        /// </summary>
        public int[] IOinputSignalNum
        {
            // Reading this property has side effects. Every get recomputes the enable and value
            // arrays and raises notifications for them. Enable becomes true for any nonzero slot
            // regardless of IOSettingYes, so a read after IOSettingYes is set to false turns those
            // slots back on.
            get
            {
                for (int i = 0; i < iOinputSignalNum.Length; i++)
                {
                    if (iOinputSignalNum[i] == 0)
                    {
                        IOinputNegativeEnable[i] = false;
                        IOinputNegative[i] = false;
                    }
                    else
                    {
                        IOinputNegativeEnable[i] = true;
                    }
                }
                RaisePropertyChanged(() => IOinputNegative);
                RaisePropertyChanged(() => IOinputNegativeEnable);
                return iOinputSignalNum;
            }

            // The setter only replaces the array reference. The enable arrays are brought in line
            // on the next read of the getter, not here.
            set
            {
                iOinputSignalNum = value;
            }
        }

        /// <summary>
        ///  入力プロファイルの1（負論理）
        /// </summary>
        public bool[] IOinputNegative
        {

            get
            {
                return IOinputNegative_;
            }

            set
            {
                IOinputNegative_ = value;
            }
        }

        /// <summary>
        ///  　入力プロファイルの１（負論理）の有効切替
        /// </summary>
        public bool[] IOinputNegativeEnable { get; set; }

        /// <summary>
        /// 出力プロファイルのメッセージ
        /// </summary>
        public string[] IOoutputInitial
        {

            get
            {
                return IOoutputInitial_;
            }

            set
            {
                IOoutputInitial_ = value;
            }
        }

        /// <summary>
        /// 　出力プロファイルの項目名
        /// </summary>
        public string[] IOoutputSignal
        {

            get
            {
                return IOoutputSignal_;
            }

            set
            {
                IOoutputSignal_ = value;
            }
        }

        /// <summary>
        ///  出力プロファイルの値
        /// </summary>
        public int[] IOoutputSignalNum
        {
            // The output getter has the same read-time side effects as the input one: nonzero
            // signal numbers enable their negative-logic option, and zero clears and disables it.
            get
            {
                for (int i = 0; i < iOoutputSignalNum.Length; i++)
                {
                    if (iOoutputSignalNum[i] == 0)
                    {
                        IOoutputNegativeEnable[i] = false;
                        IOoutputNegative[i] = false;
                    }
                    else
                    {
                        IOoutputNegativeEnable[i] = true;
                    }
                }
                RaisePropertyChanged(() => IOoutputNegative);
                RaisePropertyChanged(() => IOoutputNegativeEnable);
                return iOoutputSignalNum;
            }

            // Like the input version, this setter stores the reference without recomputing or
            // notifying.
            set
            {
                iOoutputSignalNum = value;
            }
        }

        /// <summary>
        ///  出力プロファイルの1（負論理）
        /// </summary>
        public bool[] IOoutputNegative
        {

            get
            {
                return IOoutputNegative_;
            }

            set
            {
                IOoutputNegative_ = value;
            }
        }

        /// <summary>
        ///  　出力プロファイルの１（負論理）の有効切替
        /// </summary>
        public bool[] IOoutputNegativeEnable { get; set; }

        /// <summary>
        /// RTEX入力端子数5以上か
        /// </summary>
        public bool IOinput5Visibility
        {
            // Plain notifying visibility flag.
            get
            {
                return IOinput5Visibility_;
            }
            set
            {
                IOinput5Visibility_ = value;
                RaisePropertyChanged(() => IOinput5Visibility);
            }
        }

        /// <summary>
        /// RTEX入力端子数6以上か
        /// </summary>
        public bool IOinput6Visibility
        {

            get
            {
                return IOinput6Visibility_;
            }

            set
            {
                IOinput6Visibility_ = value;
                RaisePropertyChanged(() => IOinput6Visibility);
            }
        }

        /// <summary>
        /// RTEX入力端子数7以上か
        /// </summary>
        public bool IOinput7Visibility
        {

            get
            {
                return IOinput7Visibility_;
            }

            set
            {
                IOinput7Visibility_ = value;
                RaisePropertyChanged(() => IOinput7Visibility);
            }
        }

        /// <summary>
        /// RTEX入力端子数8以上か
        /// </summary>
        public bool IOinput8Visibility
        {

            get
            {
                return IOinput8Visibility_;
            }

            set
            {
                IOinput8Visibility_ = value;
                RaisePropertyChanged(() => IOinput8Visibility);
            }
        }

        /// <summary>
        /// RTEX出力端子数3以上か
        /// </summary>
        public bool IOoutput3Visibility
        {
            get
            {
                return IOoutput3Visibility_;
            }
            set
            {
                IOoutput3Visibility_ = value;
                RaisePropertyChanged(() => IOoutput3Visibility);
            }
        }

        /// <summary>
        /// RTEX出力端子数4以上か
        /// </summary>
        public bool IOoutput4Visibility
        {

            get
            {
                return IOoutput4Visibility_;
            }

            set
            {
                IOoutput4Visibility_ = value;
                RaisePropertyChanged(() => IOoutput4Visibility);
            }
        }

        /// <summary>
        /// 固定値：左回転、右回転
        /// </summary>
        public string[] operationDirectionText { get; set; }

        /// <summary>
        /// 動作確認>方向コンボボックス
        /// </summary>
        public int DirectionIndex
        {
            get
            {
                return DirectionIndex_;
            }
            set
            {
                // The new index is stored before checkrotormove runs, so that method sees the
                // updated direction; the notification follows afterwards.
                NiEATlog = "DirectionIndex" + value.ToString();
                DirectionIndex_ = value;
                checkrotormove();
                RaisePropertyChanged(() => DirectionIndex);
            }
        }

        /// <summary>
        /// 1,2軸位置/移動量 移動量
        /// </summary>
        public string distanceTextBox
        {
            get
            {
                return distanceTextBox_;
            }
            set
            {
                NiEATlog = "distanceTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                distanceTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The digit count comes from CommandUnit, as in the rotation-amount setter.
                    string formatstr = "f" + Math.Abs(Math.Log10(CommandUnit)).ToString();

                    // The upper limit is int.MaxValue command units. The lower limit is
                    // PermitAdjust command units scaled by CommandUnit, so smaller input is raised
                    // to that amount.
                    if (parseVal > int.MaxValue * CommandUnit)
                    {
                        predistanceText = (int.MaxValue * CommandUnit).ToString(formatstr);

                    }
                    else if (parseVal < PermitAdjust * CommandUnit)
                    {
                        predistanceText = (PermitAdjust * CommandUnit).ToString(formatstr);
                    }
                    else
                    {
                        predistanceText = parseVal.ToString(formatstr);
                    }
                    // After a valid parse, the network values are refreshed, the update flag is
                    // set and the rotor move is rechecked, in that order.
                    networkvalueupdate();
                    SetUpdateflag();
                    checkrotormove();
                }
                else
                {
                    // Text that is not numeric clears the network distance text and resets the
                    // update flag, but leaves predistanceText with its last valid value.
                    networkdistanceTextBox = "";
                    ResetUpdateflag();
                }

                RaisePropertyChanged(() => distanceTextBox);

            }
        }

        /// <summary>
        /// 1,2軸位置/移動量 速度
        /// </summary>
        public string speedTextBox
        {
            get
            {
                return speedTextBox_;
            }
            set
            {
                NiEATlog = "speedTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                speedTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    string formatstr = "f" + Math.Abs(Math.Log10(CommandUnit)).ToString();
                    // The upper limit is the current rated speed, parsed from RatedspeedTextBox
                    // with double.Parse on each call. That text must therefore hold a number
                    // whenever a numeric speed is entered.
                    if (parseVal > double.Parse(RatedspeedTextBox))
                    {
                        prespeedText = double.Parse(RatedspeedTextBox).ToString(formatstr);
                    }
                    else if (parseVal < 0)
                    {
                        // Negative speeds are clamped to zero and formatted with CommandUnit's
                        // number of decimals.
                        prespeedText = 0.ToString(formatstr);
                    }
                    else
                    {
                        prespeedText = parseVal.ToString(formatstr);
                    }
                    networkvalueupdate();
                    SetUpdateflag();
                }
                else
                {
                    // Text that is not numeric clears the network speed text and resets the update
                    // flag; prespeedText keeps its last value.
                    networkspeedTextBox = "";
                    ResetUpdateflag();
                }
                RaisePropertyChanged(() => speedTextBox);
            }
        }

        /// <summary>
        /// 1,2軸位置/移動量 定格速度
        /// </summary>
        public string RatedspeedTextBox
        {
            get
            {
                return RatedspeedTextBox_;
            }
            set
            {
                // Changing the rated speed does not re-clamp a speed that has already been
                // entered; the new limit applies only on the next speed edit.
                NiEATlog = "RatedspeedTextBox" + value;
                RatedspeedTextBox_ = value;
                RaisePropertyChanged(() => RatedspeedTextBox);
            }
        }

        /// <summary>
        /// 動作時間
        /// </summary>
        public string movetimeTextBox
        {
            get
            {
                return movetimeTextBox_;
            }
            set
            {
                NiEATlog = "movetimeTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                movetimeTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The move time is kept between 0.1 and 99.999 with three decimals, for
                    // example 0.05 becomes "0.100" and 120 becomes "99.999".
                    if (parseVal > 99.999)
                    {
                        premovetimeText = 99.999.ToString("F3");
                    }
                    else if (parseVal < 0.1)
                    {
                        premovetimeText = 0.1.ToString("F3");
                    }
                    else
                    {
                        premovetimeText = parseVal.ToString("F3");
                    }
                    SetUpdateflag();
                }
                else
                {
                    ResetUpdateflag();
                }
                RaisePropertyChanged(() => movetimeTextBox);
            }
        }

        /// <summary>
        /// 整定時間
        /// </summary>
        public string settlingtimeTextBox
        {
            get
            {
                return settlingtimeTextBox_;
            }
            set
            {
                NiEATlog = "settlingtimeTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                settlingtimeTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The settling time may be zero, unlike the move time; its range is 0 to
                    // 99.999 with three decimals.
                    if (parseVal > 99.999)
                    {
                        presettlingtimeText = 99.999.ToString("F3");
                    }
                    else if (parseVal < 0)
                    {
                        presettlingtimeText = 0.ToString("F3");
                    }
                    else
                    {
                        presettlingtimeText = parseVal.ToString("F3");
                    }
                    SetUpdateflag();
                }
                else
                {
                    ResetUpdateflag();
                }
                RaisePropertyChanged(() => settlingtimeTextBox);
            }
        }

        /// <summary>
        /// 停止時間
        /// </summary>
        public string stoptimeTextBox
        {
            get
            {
                return stoptimeTextBox_;
            }
            set
            {
                NiEATlog = "stoptimeTextBox" + value;
                if (value.Length > 12)
                {
                    return;
                }
                stoptimeTextBox_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The stop time is kept between 0.05 and 99.999. Unlike the move and settling
                    // times, this setter never sets or resets the update flag.
                    if (parseVal > 99.999)
                    {
                        prestoptimeText = 99.999.ToString("F3");
                    }
                    else if (parseVal < 0.05)
                    {
                        prestoptimeText = 0.05.ToString("F3");
                    }
                    else
                    {
                        prestoptimeText = parseVal.ToString("F3");
                    }
                }
                RaisePropertyChanged(() => stoptimeTextBox);
            }
        }

        /// <summary>
        /// 1,2軸位置/移動量 移動量 単位（データ作成）
        /// </summary>
        public string distanceUnitTextBlock
        {
            get
            {
                return distanceUnitTextBlock_;
            }
            set
            {
                distanceUnitTextBlock_ = value;
                RaisePropertyChanged(() => distanceUnitTextBlock);
            }
        }

        /// <summary>
        /// 1,2軸位置/移動量 速度 単位（データ作成）
        /// </summary>
        public string speedUnitTextBlock
        {
            get
            {
                return speedUnitTextBlock_;
            }
            set
            {
                speedUnitTextBlock_ = value;
                RaisePropertyChanged(() => speedUnitTextBlock);
            }
        }

        /// <summary>
        /// 動作確認>位置/移動量設定グループ表示状態
        /// </summary>
        public bool SettingVisibility
        {
            get
            {
                return SettingVisibility_;
            }
            set
            {
                SettingVisibility_ = value;
                // Showing the settings group also shows or hides the network section according to
                // NetworkType. Hiding the group leaves NetworkVisibility unchanged.
                if (value)
                {
                    if (NetworkType)
                    {
                        NetworkVisibility = true;
                    }
                    else
                    {
                        NetworkVisibility = false;
                    }
                }
                RaisePropertyChanged(() => SettingVisibility);
            }
        }

        /// <summary>
        /// 動作確認>位置/移動量設定グループ(グラフ)表示状態
        /// </summary>
        public bool GraphredrawVisibility
        {
            get
            {
                return GraphredrawVisibility_;
            }
            set
            {
                GraphredrawVisibility_ = value;
                RaisePropertyChanged(() => GraphredrawVisibility);
            }
        }

        /// <summary>
        /// 動作確認>方向設定表示状態
        /// </summary>
        public bool SettingDirVisibility
        {
            get
            {
                return SettingDirVisibility_;
            }
            set
            {
                SettingDirVisibility_ = value;
                RaisePropertyChanged(() => SettingDirVisibility);
            }
        }

        /// <summary>
        /// ドライバ状態の内容
        /// </summary>
        public string StatusTextBlock
        {
            get
            {
                return StatusTextBlock_;
            }
            set
            {
                StatusTextBlock_ = value;
                RaisePropertyChanged(() => StatusTextBlock);
            }
        }
        /// <summary>
        /// 等価慣性モーメントの内容
        /// </summary>
        public string InertiaTextBlock
        {
            get
            {
                return InertiaTextBlock_;
            }
            set
            {
                InertiaTextBlock_ = value;
                RaisePropertyChanged(() => InertiaTextBlock);
            }
        }
        /// <summary>
        /// 位置決め時間の内容
        /// </summary>
        public string PositioningTimeTextBlock
        {
            get
            {
                return PositioningTimeTextBlock_;
            }
            set
            {
                PositioningTimeTextBlock_ = value;
                RaisePropertyChanged(() => PositioningTimeTextBlock);
            }
        }
        /// <summary>
        /// 偏差振動[%]
        /// </summary>
        public string DeviationChatteringTextBlock
        {
            get
            {
                return DeviationChatteringTextBlock_;
            }
            set
            {
                DeviationChatteringTextBlock_ = value;
                RaisePropertyChanged(() => DeviationChatteringTextBlock);
            }
        }
        /// <summary>
        /// 偏差範囲[pulse]
        /// </summary>
        public string DeviationRangeTextBlock
        {
            get
            {
                return DeviationRangeTextBlock_;
            }
            set
            {
                // This setter logs and applies the 12-character limit like the editable text boxes
                // do.
                NiEATlog = "DeviationRangeTextBlock" + value;
                if (value.Length > 12)
                {
                    return;
                }
                DeviationRangeTextBlock_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The deviation range is kept between 0 and max99999999 with no decimals.
                    if (parseVal > max99999999)
                    {
                        preDeviationRangeText = max99999999.ToString("F0");
                    }
                    else if (parseVal < 0)
                    {
                        preDeviationRangeText = 0.ToString("F0");
                    }
                    else
                    {
                        preDeviationRangeText = parseVal.ToString("F0");
                    }
                }
                RaisePropertyChanged(() => DeviationRangeTextBlock);
            }
        }
        /// <summary>
        /// S字加減速時間率[%]
        /// </summary>
        public string SshapeLevelTextBlock
        {
            get
            {
                return SshapeLevelTextBlock_;
            }
            set
            {
                NiEATlog = "SshapeLevelTextBlock" + value;
                if (value.Length > 12)
                {
                    return;
                }
                SshapeLevelTextBlock_ = value;

                double parseVal;
                if (double.TryParse(value, out parseVal))
                {
                    // The S-curve percentage is kept between 0 and 100 with one decimal, for
                    // example 150 becomes "100.0". It writes the backing field
                    // preSshapeLevelTextBlock_ directly rather than a property.
                    if (parseVal > 100)
                    {
                        preSshapeLevelTextBlock_ = 100.ToString("F1");
                    }
                    else if (parseVal < 0)
                    {
                        preSshapeLevelTextBlock_ = 0.ToString("F1");
                    }
                    else
                    {
                        preSshapeLevelTextBlock_ = parseVal.ToString("F1");
                    }
                    // As with the move and settling times, a valid parse sets the update flag and
                    // a failed parse resets it.
                    SetUpdateflag();
                }
                else
                {
                    ResetUpdateflag();
                }
                RaisePropertyChanged(() => SshapeLevelTextBlock);
            }
        }

        public string LogTextBlock
        {
            get
            {
                return LogTextBlock_;
            }
            set
            {
                LogTextBlock_ = value;
                RaisePropertyChanged(() => LogTextBlock);
            }
        }

        /// <summary>
        /// defaultファイル生成用デバッグログ用
        /// </summary>
        public string NiEATlog
        {
            get
            {
                return NiEATlog_;
            }
            set
            {
                // Assigning an empty string clears the log. Any other value appends one line made
                // of the current time (DateTime.Now in the current culture's format), a tab, the
                // message and CRLF. The log therefore grows with every logged setter call until it
                // is cleared.
                if (value == "")
                {
                    NiEATlog_ = "";
                }
                else
                {
                    NiEATlog_ = NiEATlog_ + DateTime.Now.ToString() + "\t" + value + "\r\n";
                }
                // A notification is raised on every append, so anything bound to the log refreshes
                // on each logged setter call.
                RaisePropertyChanged(() => NiEATlog);
            }
        }

        /// <summary>
        /// ポジション調整オシロスコープ自動保存
        /// </summary>
        public bool OscAutoSaveEnable
        {
            get
            {
                return OscAutoSaveEnable_;
            }
            set
            {
                // Plain notifying flag with no validation or logging.
                OscAutoSaveEnable_ = value;
                RaisePropertyChanged(() => OscAutoSaveEnable);
            }
        }
        /// <summary>
        /// ポジション調整移動距離
        /// </summary>
        public string DistanceRange
        {
            get
            {
                return DistanceRange_;
            }
            set
            {
                DistanceRange_ = value;
                RaisePropertyChanged(() => DistanceRange);
            }
        }

        /// <summary>
        /// ポジション調整移動最高速度
        /// </summary>
        public string MaxspeedRange
        {
            get
            {
                return MaxspeedRange_;
            }
            set
            {
                MaxspeedRange_ = value;
                RaisePropertyChanged(() => MaxspeedRange);
            }
        }

        /// <summary>
        /// モード切換時の電源再投入を促すメッセージの表示用文字列
        /// </summary>
        public string modeChangeTextBlock
        {
            get
            {
                return modeChangeTextBlock_;
            }
            set
            {
                modeChangeTextBlock_ = value;
                RaisePropertyChanged(() => modeChangeTextBlock);
            }
        }

        public ObservableCollection<posdata> ListViewDataContext
        {
            get
            {
                return ListViewDataContext_;
            }
            // Replacing the whole collection raises a notification; changes to items inside it
            // rely on ObservableCollection's own events.
            set
            {
                ListViewDataContext_ = value;
                RaisePropertyChanged(() => ListViewDataContext);
            }
        }

        public string networkdistanceTextBox
        {
            get
            {
                return networkdistanceTextBox_;
            }
            // The distance setter clears this text when the distance input is not numeric.
            set
            {
                networkdistanceTextBox_ = value;
                RaisePropertyChanged(() => networkdistanceTextBox);

            }
        }
        public string networkdistanceUnitTextBlock
        {
            get
            {
                return networkdistanceUnitTextBlock_;
            }
            set
            {
                networkdistanceUnitTextBlock_ = value;
                RaisePropertyChanged(() => networkdistanceUnitTextBlock);
            }
        }

        public string networkspeedTextBox
        {
            get
            {
                return networkspeedTextBox_;
            }
            set
            {
                // The speed setter clears this text when the speed input is not numeric.
                networkspeedTextBox_ = value;
                RaisePropertyChanged(() => networkspeedTextBox);
            }
        }
        public string networkspeedUnitTextBlock
        {
            get
            {
                return networkspeedUnitTextBlock_;
            }
            set
            {
                networkspeedUnitTextBlock_ = value;
                RaisePropertyChanged(() => networkspeedUnitTextBlock);
            }
        }

        public bool NetworkVisibility
        {
            get
            {
                return NetworkVisibility_;
            }
            set
            {
                // Visibility also sets NetworktextHeight, to 30 when shown and 0 when hidden. This
                // happens before this property's own notification is raised.
                NetworkVisibility_ = value;
                if (value)
                {
                    NetworktextHeight = 30;
                }
                else
                {
                    NetworktextHeight = 0;
                }
                RaisePropertyChanged(() => NetworkVisibility);
            }
        }
    }
}
