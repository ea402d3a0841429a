/*
 * Backs the electronic gear and axis-unit settings screen. It reads per-unit rules from an XML
 * settings file, derives the gear ratio, machine movement, position range and code switching from
 * them, and hands the edited values back as a new GearSettingParamData. Initialize must run after
 * construction, because file-derived values are all 0 until unitList_ is filled. In Auto mode,
 * values come from each param's auto_setting_value, which is a literal, an R0/R1/R2 formula or an
 * init value. In Manual mode they come from the GearParamData passed in, and a command unit change
 * rescales the stored counts inside CheckRound. CheckGearParameterRevise, CheckUnitsRevise and
 * CheckSettingUnitRevise propose corrected units plus a message key, button and icon, while
 * out-of-range values raise ZalroRoException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;

using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Xml;


using ParameterSettingDataSet = ZalroRo.Application.Data.ParameterSettingDataSet;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 電子ギア・軸体パラメータ設定画面に使用するModelクラス
    /// </summary>
    internal class UnitAndElectronicGearSettingModel : ModelBase
    {
        #region 定数

        /// <summary>
        /// 設定ファイル読み込み結果（0：正常）
        /// </summary>
        private enum FILE_RET
        {
            /// <summary>
            /// Numeric result codes of the file read. ReadSettingFile(string) returns them as int,
            /// and ReadSettingFile() turns every code other than SETTING_FILE_VALID into a
            /// ZalroRoException.
            /// </summary>
            SETTING_FILE_VALID = 0,
            /// <summary>
            /// Returned when a required attribute (unit_value, no or auto_setting_value) is missing
            /// or empty.
            /// </summary>
            SETTING_FILE_NO,
            /// <summary>
            /// Returned when a value parses but is not accepted: a unit_value outside Non..Kpulse,
            /// a no outside 0..5, or an is_read_only other than "0" or "1".
            /// </summary>
            SETTING_FILE_INVALID,
            /// <summary>
            /// Returned for any exception during the read. This includes a non-numeric unit_value
            /// or no, because int.Parse throws FormatException inside the try block.
            /// </summary>
            SETTING_FILE_CANNOT_OPEN,
        }

        /// <summary>
        /// XMLファイルの「ファイルタイプ」キー定義
        /// </summary>
        private const string XML_SETTING_UNIT_NODE = "setting_unit";
        /// <summary>
        /// XMLファイルの「userX」キー定義
        /// </summary>
        private const string XML_PARAM_NODE = "param";
        /// <summary>
        /// XMLファイルの「ユニット値」キー定義
        /// </summary>
        private const string XML_UNIT_VALUE_ATTRIBUTE = "unit_value";
        /// <summary>
        /// XMLファイルの「番号」キー定義
        /// </summary>
        private const string XML_NO_ATTRIBUTE = "no";
        /// <summary>
        /// XMLファイルの「読み取り専用」キー定義
        /// </summary>
        private const string XML_IS_READ_ONLY_ATTRIBUTE = "is_read_only";
        /// <summary>
        /// XMLファイルの「自動設定値」キー定義
        /// </summary>
        private const string XML_AUTO_SETTING_VALUE_ATTRIBUTE = "auto_setting_value";
        /// <summary>
        /// XMLファイルの「グラフ」キー定義
        /// </summary>
        private const string XML_IMAGE_NODE = "image";
        /// <summary>
        /// XMLファイルの「グラフ」キー定義(キー1)
        /// </summary>
        private const string XML_IMG1_ATTRIBUTE = "img1";
        /// <summary>
        /// XMLファイルの「グラフ」キー定義(キー2)
        /// </summary>
        private const string XML_IMG2_ATTRIBUTE = "img2";
        /// <summary>
        /// Motor type strings are compared with ==, so matching is exact and case-sensitive. LINER
        /// drops position range and code switching from most calculations and checks, and it forces
        /// the index-table flag on in Initialize.
        /// </summary>
        private const string CLASSIFICATION_ENG_DISC = "DISC";
        private const string CLASSIFICATION_ENG_LINER = "LINER";
        /// <summary>
        /// SERVO COMPASS is tested only in SetFromGearParamData, where it stops position range and
        /// code switching from being copied out of GearParamData.
        /// </summary>
        private const string CLASSIFICATION_ENG_SERVO_COMPASS = "SERVO COMPASS";
        /// <summary>
        /// 軸体移動量ラベルのContent
        /// </summary>
        private readonly string MACHINE_MOVEMENT_CONTENT = LanguageXmlSettings.getValue("unitGearSetting_MachineMovementContent");
        /// <summary>
        /// 分子ラベルのContent
        /// </summary>
        private readonly string NUMERATOR_CONTENT = LanguageXmlSettings.getValue("unitGearSetting_gearNumerator");
        /// <summary>
        /// 分母ラベルのContent
        /// </summary>
        private readonly string DENOMINATOR_CONTENT = LanguageXmlSettings.getValue("unitGearSetting_gearDenominator");
        /// <summary>
        /// 位置範囲ラベルのContent
        /// </summary>
        private readonly string POSITION_RANGE_CONTENT = LanguageXmlSettings.getValue("unitGearSetting_PositionRangeContent");
        /// <summary>
        /// コード切替ラベルのContent
        /// </summary>
        private readonly string CODE_SWITCH_CONTENT = LanguageXmlSettings.getValue("unitGearSetting_CodeSwitchContent");
        #endregion

        #region フィールド

        /// <summary>
        /// グラフ画像ファイルパス
        /// </summary>
        private string IMG_PASS_EXIST = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
        /// <summary>
        /// Source data supplied to the constructor. Its OrgValue, OrgMinValue, OrgMaxValue and init
        /// values feed Manual mode values, every range check and the init formula.
        /// GetNewGearSettingParameter writes the edited values back into its items.
        /// </summary>
        private GearSettingParamData gearParamData_;
        private string motorType_;
        /// <summary>
        /// One entry per setting_unit element read from the file, matched by UnitValue. Each entry
        /// holds params numbered 0 to 5: command unit, numerator, denominator, machine movement,
        /// position range and code switching.
        /// </summary>
        private List<Unit> unitList_ = new List<Unit>();                 //!< ユニット
        /// <summary>
        /// Setting units listed in the file, in file order. Index 0 is the fallback unit proposed
        /// when the current unit is not offered in Auto mode.
        /// </summary>
        private List<SettingUnitType> autoUnitVisibilityList_ = new List<SettingUnitType>();         //!< autoモードの場合に表示されるユニットリスト
        /// <summary>
        /// Shared by IsIndexTableChecked and IsIndexTable. When true, position range joins the Auto
        /// rounding check, and SetParameterOthers skips the reset of position range and code
        /// switching.
        /// </summary>
        private bool isIndexTableChecked_ = false;   //!< インデックステーブルを使用するか否か
        private SettingMode settingMode_ = SettingMode.Auto;                  //!< 設定モード
        /// <summary>
        /// Written directly by SetGearParameter, which skips the revision checks that the property
        /// setters run first.
        /// </summary>
        private SettingUnitType selectSettingUnit_;  //!< 設定単位
        private CommandUnitType selectCommandUnit_;  //!< 指令単位
        /// <summary>
        /// Full paths built from img1 and img2. Both stay null if the file has no image element.
        /// </summary>
        private string rorateDataRangeImagePath_;   //!< 送りデータ範囲を設定する必要がある機構グラフ画像
        private string maximumAreaImagePath_;   //!< 送りデータ範囲が最大になる様に設定する機構グラフ画像
        /// <summary>
        /// Stored as a count of the selected command unit, not in display units. The setter divides
        /// by ConvertCommandUnitType, so 1.5 entered with TwoChar (0.01) is stored as 150. Position
        /// range and code switching follow the same rule.
        /// </summary>
        private double machineMovement_ = 0;					//!< 軸体移動量
        /// <summary>
        /// Numerator and denominator are stored as entered, with no command unit scaling.
        /// </summary>
        private double gearNumerator_ = 0;						//!< 減速比分子
        private double gearDenominator_ = 0;					//!< 減速比分母
        private double positionRange_ = 0;						//!< 位置範囲
        private double codeSwitching_ = 0;						//!< コード切替
        #endregion

        #region プロパティ
        /// <summary>
        /// ギアとパラメーターデータを表示する列
        /// </summary>
        public GearSettingParamData GearParamData
        {
            get { return gearParamData_; }
        }
        /// <summary>
        /// 機種タイプ
        /// </summary>
        public string MotorType
        {
            get
            {
                return motorType_;
            }
        }

        /// <summary>
        /// Returns the model's own list object, so a caller that changes it changes the model's
        /// state.
        /// </summary>
        public List<SettingUnitType> AutoUnitVisibilityList
        {
            get
            {
                return autoUnitVisibilityList_;
            }
        }

        public double CounterDistance
        {
            // Base distance for the R1 and R2 formulas. It is read on every evaluation, so a later
            // change in GearParamData shows up in recalculated values.
            get { return gearParamData_.CounterDistance.OrgValue; }
        }

        public bool IsIndexTableChecked
        {
            get
            {
                return isIndexTableChecked_;
            }
            set
            {
                // Only a real change does any work. Turning the flag on recomputes values from the
                // file. Turning it off resets position range and code switching through the
                // validating setters, which throw if 0 lies outside their allowed range.
                if (this.isIndexTableChecked_ != value)
                {
                    this.isIndexTableChecked_ = value;

                    if (value == true)
                    {
                        SetFromSettingFile();
                    }
                    else
                    {
                        this.SetGearParamDataInit();

                    }
                }
            }
        }
        public bool IsIndexTable
        {
            get
            {
                return isIndexTableChecked_;
            }
            set
            {
                // Sets the same field as IsIndexTableChecked, but runs no recalculation.
                this.isIndexTableChecked_ = value;
            }
        }
        /// <summary>
        /// 設定モード
        /// </summary>
        public SettingMode SettingMode
        {
            get
            {
                return this.settingMode_;
            }
            set
            {
                // The out values from CheckUnitsRevise replace the current units; its message,
                // button and image are discarded here. In Manual mode that call runs CheckRound,
                // which can reformat the stored counts or throw before the mode changes.
                SettingUnitType newSettingUnit = SettingUnitType.Non;
                CommandUnitType newCommandUnit = CommandUnitType.ZeroChar;
                string messageId = "";
                MessageBoxButton button;
                MessageBoxImage image;

                CheckUnitsRevise(value, out newSettingUnit, out newCommandUnit, out messageId, out button, out image);

                // isMode is false, so switching to Manual keeps the current field values instead
                // of reloading them from GearParamData. Switching to Auto recomputes them from the
                // file.
                settingMode_ = value;
                SetGearParameter(value, newSettingUnit, newCommandUnit, false);

            }
        }
        /// <summary>
        /// 設定単位
        /// </summary>
        public SettingUnitType SelectSettingUnit
        {
            get
            {
                return this.selectSettingUnit_;
            }
            set
            {
                CommandUnitType newCommandUnit;
                string messageId = "";
                MessageBoxButton button;
                MessageBoxImage image;

                // In Manual mode this call runs CheckRound for the current command unit, which can
                // reformat the stored counts or throw before anything is assigned.
                CheckSettingUnitRevise(value, out newCommandUnit, out messageId, out button, out image);

                this.selectSettingUnit_ = value;
                this.selectCommandUnit_ = newCommandUnit;

                //自動設定モード時は、簡易Paramの値を表示する。
                if (SettingMode == SettingMode.Auto)
                {
                    SetGearParameter(this.SettingMode, value, newCommandUnit, false);
                }


            }
        }
        /// <summary>
        /// 指令単位
        /// </summary>
        public CommandUnitType SelectCommandUnit
        {
            get
            {
                return this.selectCommandUnit_;
            }
            set
            {
                // No validation here. Manual values are rescaled to a new command unit only inside
                // CheckRound, which CheckSelectCommandUnit runs for a candidate unit.
                this.selectCommandUnit_ = value;
                SetGearParameter(this.SettingMode, this.SelectSettingUnit, value, false);
            }
        }
        /// <summary>
        /// なしユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitNonVisibility
        {
            // Each visibility flag below is true in Manual mode. In Auto mode it is true only for
            // units that have a setting_unit entry in the file.
            get { return this.GetUnitVisibility(SettingUnitType.Non); }
        }
        /// <summary>
        /// degユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitDegVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Deg); }
        }
        /// <summary>
        /// mユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitMVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.M); }
        }
        /// <summary>
        /// mmユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitMmVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Mm); }
        }
        /// <summary>
        /// umユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitUmVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Um); }
        }
        /// <summary>
        /// inchユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitInchVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Inch); }
        }
        /// <summary>
        /// pulseユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitPulseVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Pulse); }
        }
        /// <summary>
        /// kpulseユニットの表示/非表示フラグ
        /// </summary>
        public bool IsUnitKpulseVisibility
        {
            get { return this.GetUnitVisibility(SettingUnitType.Kpulse); }
        }
        /// <summary>
        /// 指令単位"1"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitZeroEnable
        {
            // Each enable flag below asks IsCommandUnitEnable. In Auto mode that method allows
            // only the file's command unit for the selected setting unit, unless param 0 of that
            // unit is editable.
            get { return this.IsCommandUnitEnable(CommandUnitType.ZeroChar); }
        }
        /// <summary>
        /// 指令単位"0.1"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitOneEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.OneChar); }
        }
        /// <summary>
        /// 指令単位"0.01"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitTwoEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.TwoChar); }
        }
        /// <summary>
        /// 指令単位"0.001"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitThreeEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.ThreeChar); }
        }
        /// <summary>
        /// 指令単位"0.0001"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitFourEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.FourChar); }
        }
        /// <summary>
        /// 指令単位"0.00001"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitFiveEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.FiveChar); }
        }
        /// <summary>
        /// 指令単位"0.000001"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitSixEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.SixChar); }
        }
        /// <summary>
        /// 指令単位"0.0000001"の活性/非活性フラグ
        /// </summary>
        public bool IsCommandUnitSevenEnable
        {
            get { return this.IsCommandUnitEnable(CommandUnitType.SevenChar); }
        }
        public string RotateDataRangeImagePath
        {
            get { return rorateDataRangeImagePath_; }
        }
        public string MaximumAreaImagePath
        {
            get { return maximumAreaImagePath_; }
        }

        /// <summary>
        /// 軸体移動量
        /// </summary>
        public double MachineMovement
        {
            get
            {
                return machineMovement_;
            }
            set
            {
                // Min and max are in stored counts, so the entered value is converted first. For
                // example, 12.5 with OneChar becomes 125 before the range check. The getter then
                // returns that count, not the entered value.
                double minValue = this.GearParamData.MachineMovement.OrgMinValue;
                double maxValue = this.GearParamData.MachineMovement.OrgMaxValue;
                double machineValue = value / this.ConvertCommandUnitType(this.SelectCommandUnit);
                if (!CheckInputFormat(machineValue, minValue, maxValue))
                {
                    // Throwing happens before the assignment, so a rejected entry keeps the
                    // previous stored value.
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_ParamError",
                                                  ZalroRoException.ButtonTypes.OK);
                }

                machineMovement_ = machineValue;
            }

        }
        /// <summary>
        /// 減速比分子
        /// </summary>
        public double GearNumerator
        {
            get
            {
                return gearNumerator_;
            }
            set
            {
                // Gear ratio terms are not scaled by the command unit; the value is checked and
                // stored exactly as entered.
                double minValue = this.GearParamData.GearNumerator.OrgMinValue;
                double maxValue = this.GearParamData.GearNumerator.OrgMaxValue;
                if (!CheckInputFormat(value, minValue, maxValue))
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_ParamError",
                                                  ZalroRoException.ButtonTypes.OK);
                }

                gearNumerator_ = value;
            }
        }
        /// <summary>
        /// 減速比分母
        /// </summary>
        public double GearDenominator
        {
            get
            {
                return gearDenominator_;
            }
            set
            {
                double minValue = this.GearParamData.GearDenominator.OrgMinValue;
                double maxValue = this.GearParamData.GearDenominator.OrgMaxValue;
                if (!CheckInputFormat(value, minValue, maxValue))
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_ParamError",
                                                  ZalroRoException.ButtonTypes.OK);
                }

                gearDenominator_ = value;
            }
        }
        /// <summary>
        /// 位置範囲
        /// </summary>
        public double PositionRange
        {
            get
            {
                return positionRange_;
            }
            set
            {
                // Same conversion as MachineMovement: 0.5 entered with ThreeChar (0.001) is stored
                // as 500. SetGearParamDataInit sends 0 through here.
                double minValue = this.GearParamData.PositionRange.OrgMinValue;
                double maxValue = this.GearParamData.PositionRange.OrgMaxValue;
                double positionRangeValue = value / this.ConvertCommandUnitType(this.SelectCommandUnit);
                if (!CheckInputFormat(positionRangeValue, minValue, maxValue))
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_ParamError",
                                                  ZalroRoException.ButtonTypes.OK);
                }

                positionRange_ = positionRangeValue;
            }
        }
        /// <summary>
        /// コード切替
        /// </summary>
        public double CodeSwitching
        {
            get
            {
                return codeSwitching_;
            }
            set
            {
                double minValue = this.GearParamData.CodeSwitching.OrgMinValue;
                double maxValue = this.GearParamData.CodeSwitching.OrgMaxValue;
                // The value is divided by the command unit multiplier before the range check, as
                // for machine movement and position range.
                double codeSwitchingValue = value / this.ConvertCommandUnitType(this.SelectCommandUnit);
                if (!CheckInputFormat(codeSwitchingValue, minValue, maxValue))
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_ParamError",
                                                  ZalroRoException.ButtonTypes.OK);
                }

                codeSwitching_ = codeSwitchingValue;
            }
        }
        #endregion

        /// <summary>
        /// Overrides ModelBase to report this screen's GUI_UnitAndElectronicGear resource file
        /// type.
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_UnitAndElectronicGear;
        }
        /// <summary>
        /// Overrides ModelBase to report Function.ALL, the same function that ReadSettingFile
        /// selects before the file read.
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settingParamData"></param>
        public UnitAndElectronicGearSettingModel(GearSettingParamData settingParamData)
        {
            // Only stores the reference. unitList_ stays empty until Initialize reads the settings
            // file, so every file-derived calculation returns 0 before then.
            gearParamData_ = settingParamData;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="motorType"></param>
        public void Initialize(string motorType)
        {            
            // Only the visibility list is recreated. unitList_ is not cleared, so the file read
            // appends to whatever that list already holds.
            autoUnitVisibilityList_ = new List<SettingUnitType>();
            motorType_ = motorType;
            if (motorType == CLASSIFICATION_ENG_LINER)
            {
                // Set on the field rather than the property, so no recalculation runs here, before
                // the file is read.
                this.isIndexTableChecked_ = true;
            }

            // The motor classification is handed to the base class before the settings file is
            // read. A read failure escapes Initialize as a ZalroRoException.
            SetFileTypeMotorClassification(MotorType);
            ReadSettingFile();
        }

        /// <summary>
        /// 設定モードとユニットを指定して減速比等を再計算する
        /// </summary>
        /// <param name="settingMode"></param>
        /// <param name="unitType"></param>
        /// <param name="commandUnitType"></param>
        /// <param name="isMode"></param>
        public void SetGearParameter(SettingMode settingMode, SettingUnitType unitType, CommandUnitType commandUnitType, bool isMode)
        {
            // Writes the three selections straight to the fields, skipping the property setters
            // and their revision checks, then recomputes. Passing isMode true is the only way
            // Manual mode reloads values from GearParamData.
            settingMode_ = settingMode;
            selectSettingUnit_ = unitType;
            selectCommandUnit_ = commandUnitType;
            SetParameterOthers(isMode);
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        /// <returns>YES：初期化成功、NO：エラー</returns>
        public bool OnUnInitialize()
        {
            // Always returns true; nothing is released.
            return true;
        }

        /// <summary>
        /// 軸体単位の値を修正すべきか確認する
        /// </summary>
        /// <returns></returns>
        public bool CheckGearParameterRevise(SettingMode settingMode, SettingUnitType settingUnit, CommandUnitType commandUnit
                                                , out SettingUnitType newSettingUnit, out CommandUnitType newCommandUnit
                                                , out string message, out MessageBoxButton button, out MessageBoxImage image)
        {
            // Defaults returned when no revision is needed: Non, ZeroChar, an empty message, the
            // OK button and the Asterisk icon.
            newSettingUnit = SettingUnitType.Non;
            newCommandUnit = CommandUnitType.ZeroChar;
            message = "";
            button = MessageBoxButton.OK;
            image = MessageBoxImage.Asterisk;

            // Case 1 is Auto mode with a unit the file does not offer. It proposes the first
            // listed unit and a command unit for it, and steps to a non-rounding command unit if
            // needed. Indexing [0] needs at least one setting_unit in the file; otherwise List
            // throws ArgumentOutOfRangeException.
            if (settingMode == SettingMode.Auto && CheckUnits(settingMode, settingUnit, commandUnit) == 1)
            {
                newSettingUnit = this.AutoUnitVisibilityList[0];
                // 設定単位を修正すると同時に指令単位も修正する
                newCommandUnit = SelectCommandUnitForUnit(settingMode, newSettingUnit, commandUnit);

                if (CheckRound(settingMode, newSettingUnit, newCommandUnit, this.IsIndexTableChecked))
                {
                    newCommandUnit = SelectCommandUnitNotRound(settingMode, newSettingUnit);
                }

                button = System.Windows.MessageBoxButton.YesNo;
                image = System.Windows.MessageBoxImage.Asterisk;
                message = "unitGearSetting_ParameterUnitChangeInfo";

                return true;
            }
            else if (settingMode == SettingMode.Auto && CheckUnits(settingMode, settingUnit, commandUnit) == 2)
            {
                // Case 2 is a listed unit whose read-only command unit differs from the request.
                // The unit is kept and only the command unit is corrected, the same way as in case
                // 1.
                newSettingUnit = settingUnit;
                newCommandUnit = SelectCommandUnitForUnit(settingMode, settingUnit, commandUnit);

                if (CheckRound(settingMode, newSettingUnit, newCommandUnit, this.IsIndexTableChecked))
                {
                    newCommandUnit = SelectCommandUnitNotRound(settingMode, newSettingUnit);
                }

                button = System.Windows.MessageBoxButton.YesNo;
                image = System.Windows.MessageBoxImage.Asterisk;
                message = "unitGearSetting_ParameterUnitChangeInfo";

                return true;
            }
            else if (CheckRound(settingMode, settingUnit, commandUnit, this.IsIndexTableChecked))
            {
                // In Manual mode CheckRound never returns true; it rescales the stored counts to
                // commandUnit or throws. This branch is therefore reached only for Auto rounding.
                newSettingUnit = settingUnit;
                newCommandUnit = SelectCommandUnitNotRound(settingMode, settingUnit);

                button = System.Windows.MessageBoxButton.OK;
                image = System.Windows.MessageBoxImage.Asterisk;
                message = "unitGearSetting_DecimalUnitChangeInfo";

                return true;
            }

            // false means the given units can be kept as they are.
            return false;
        }
        /// <summary>
        /// 設定モード変更時に軸体単位をチェックする
        /// </summary>
        /// <param name="settingMode"></param>
        /// <param name="settingUnit"></param>
        /// <param name="commandUnit"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool CheckUnitsRevise(SettingMode settingMode
                                        , out SettingUnitType settingUnit, out CommandUnitType commandUnit
                                        , out string message, out MessageBoxButton button, out MessageBoxImage image)
        {
            // Same decision as CheckGearParameterRevise, but made against the current selections.
            // Unlike that method, cases 1 and 2 do not check rounding of the proposed command
            // unit, and they use an OKCancel prompt.
            message = "";
            button = MessageBoxButton.OK;
            image = MessageBoxImage.None;

            if (settingMode == SettingMode.Auto && CheckUnits(settingMode, SelectSettingUnit, SelectCommandUnit) == 1)
            {
                settingUnit = this.AutoUnitVisibilityList[0];
                commandUnit = SelectCommandUnitForUnit(settingMode, this.AutoUnitVisibilityList[0], this.SelectCommandUnit);

                message = "unitGearSetting_ModeChangeInfo";
                button = MessageBoxButton.OKCancel;
                image = MessageBoxImage.Asterisk;

                return true;
            }
            else if (settingMode == SettingMode.Auto && CheckUnits(settingMode, SelectSettingUnit, SelectCommandUnit) == 2)
            {
                settingUnit = SelectSettingUnit;
                commandUnit = SelectCommandUnitForUnit(settingMode, SelectSettingUnit, SelectCommandUnit);

                message = "unitGearSetting_ModeChangeInfo";
                button = MessageBoxButton.OKCancel;
                image = MessageBoxImage.Asterisk;
                return true;
            }
            else if (CheckRound(settingMode, SelectSettingUnit, SelectCommandUnit, this.IsIndexTableChecked))
            {
                settingUnit = SelectSettingUnit;
                commandUnit = SelectCommandUnitNotRound(settingMode, SelectSettingUnit);

                message = "unitGearSetting_DecimalUnitChangeInfo";
                button = MessageBoxButton.OK;
                image = MessageBoxImage.Asterisk;

                return true;
            }
            else
            {
                // No revision: the outs echo the current selections, which the SettingMode setter
                // then applies unchanged.
                settingUnit = SelectSettingUnit;
                commandUnit = SelectCommandUnit;

                return false;
            }
        }

        /// <summary>
        /// 設定単位変更時に指令単位をチェックする
        /// </summary>
        /// <param name="settingUnit"></param>
        /// <param name="commandUnit"></param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool CheckSettingUnitRevise(SettingUnitType settingUnit
                                        , out CommandUnitType commandUnit
                                        , out string message, out MessageBoxButton button, out MessageBoxImage image)
        {
            message = "";
            // Starts from the current command unit, which is what the caller keeps when this
            // method returns false.
            commandUnit = SelectCommandUnit;
            button = MessageBoxButton.OKCancel;
            image = MessageBoxImage.Asterisk;

            // In Auto mode with a listed unit whose read-only command unit differs, the file's
            // command unit is taken. The method can return true with an empty message, so true
            // does not always come with a message key.
            if (this.SettingMode == SettingMode.Auto && CheckUnits(this.SettingMode, settingUnit, SelectCommandUnit) == 2)
            {
                commandUnit = SelectCommandUnitForUnit(this.SettingMode, settingUnit, SelectCommandUnit);
                //指令単位で丸められない場合は、丸め可能な指令単位を選択する
                if (CheckRound(this.SettingMode, settingUnit, commandUnit, this.IsIndexTableChecked))
                {
                    commandUnit = SelectCommandUnitNotRound(this.SettingMode, settingUnit);

                    message = "unitGearSetting_DecimalUnitChangeInfo";
                    button = MessageBoxButton.OK;
                    image = MessageBoxImage.Asterisk;
                    return true;
                }

                message = "";
                button = MessageBoxButton.OKCancel;
                image = MessageBoxImage.Asterisk;
                return true;
            }
            //丸め可能な指令単位が必要な場合
            else if (CheckRound(this.SettingMode, settingUnit, SelectCommandUnit, this.IsIndexTableChecked))
            {
                // In Auto mode, for a unit missing from the file, IsRoundedForAutoMode reports
                // rounding for every command unit. SelectCommandUnitNotRound then falls back to
                // ZeroChar.
                commandUnit = SelectCommandUnitNotRound(this.SettingMode, settingUnit);

                message = "unitGearSetting_DecimalUnitChangeInfo";
                button = MessageBoxButton.OK;
                image = MessageBoxImage.Asterisk;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// SP-GA31-0017
        /// 適用可能な指令単位か計算する
        /// 軸体移動量、位置範囲、コード切替が適用可能な場合はtrueが返る
        /// </summary>
        /// <returns></returns>
        public bool CheckMachineMovementRevise(SettingMode mode, SettingUnitType settingUnit, CommandUnitType commandUnit, out string target)
        {
            // In Auto mode, compares file-derived values for the given units with the current
            // ones. Through target it reports the first label that differs, in this order: machine
            // movement, numerator, denominator, position range, code switching. Manual passes; any
            // other mode fails with an empty target.
            bool flag = true;
            target = "";

            if (mode == SettingMode.Auto)
            {
                double machineMovement;
                double positionRange;
                string formatDecimalType = "";

                formatDecimalType = ConvertCommandUnitFormat(commandUnit);
                machineMovement = CalculateOutSettingMachineMovement(settingUnit, commandUnit);
                // Round-trips through the command unit's format string, such as "0.00" for
                // TwoChar, so the comparison uses the same decimals as the stored count.
                machineMovement = double.Parse(machineMovement.ToString(formatDecimalType));

                if (machineMovement != this.MachineMovement)
                {
                    target = MACHINE_MOVEMENT_CONTENT;
                    return false;
                }

                if (CalculateOutSettingGearNumerator(settingUnit) != this.GearNumerator)
                {
                    target = NUMERATOR_CONTENT;
                    return false;
                }

                if (CalculateOutSettingGearDenominator(settingUnit) != this.GearDenominator)
                {
                    target = DENOMINATOR_CONTENT;
                    return false;
                }

                if (this.MotorType != CLASSIFICATION_ENG_LINER)
                {
                    positionRange = CalculateOutSettingPositionRange(settingUnit, commandUnit);
                    positionRange = double.Parse(positionRange.ToString(formatDecimalType));

                    // A stored position range of 0 is never reported as a mismatch, and linear
                    // motors skip this check. Code switching is still compared for linear motors.
                    if (positionRange != this.PositionRange && this.PositionRange != 0)
                    {
                        target = POSITION_RANGE_CONTENT;
                        return false;
                    }
                }

                if (CalculateOutSettingCodeSwitching(settingUnit) != this.CodeSwitching)
                {
                    target = CODE_SWITCH_CONTENT;
                    return false;
                }
            }
            else if (SettingMode.Manual == mode)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }


            return flag;
        }

        /// <summary>
        /// 設定モードを設定
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool IsValidSettingMode(SettingMode mode)
        {

            // Runs the full range check for a candidate mode with the current units; no state
            // changes.
            return CheckValueInRange(mode, this.selectSettingUnit_, this.selectCommandUnit_);
        }
        /// <summary>
        /// 設定単位を設定
        /// </summary>
        /// <param name="unitType"></param>
        /// <returns></returns>
        public bool IsValidSettingUnit(SettingUnitType unitType)
        {
            // Runs the same range check for a candidate setting unit with the current mode and
            // command unit.
            return this.CheckValueInRange(this.settingMode_, unitType, this.selectCommandUnit_);
        }
        /// <summary>
        /// 指令単位のチェック(Auto時、丸め計算可能チェック、Range可能チェック、Manual時、Range可能チェック)
        /// </summary>
        /// <param name="commandUnit"></param>
        public void CheckSelectCommandUnit(CommandUnitType commandUnit)
        {
            //丸め計算失敗の場合、Range可能チェック
            if (CheckRound(this.SettingMode, this.SelectSettingUnit, commandUnit, IsIndexTableChecked)
                || !CheckValueInRange(this.SettingMode, commandUnit))
            {
                // Both checks test the candidate before it is selected. In Manual mode, CheckRound
                // has already rescaled the stored counts to the candidate before the range check
                // reads them. Failure of either check raises the calculation error.
                throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                              "unitGearSetting_MachineMovementCulculationError",
                                              ZalroRoException.ButtonTypes.OK);
            }

            return;
        }

        /// <summary>
        /// インデックステーブル（指補AC軸）　適用チェック
        /// </summary>
        /// <param name="value">bool</param>
        public void CheckIndexTableChange(bool value)
        {
            // Only turning the index table on is validated. The passed flag is used instead of the
            // stored one, so position range joins the Auto rounding check before the flag changes.
            if (value)
            {
                //丸め計算し、Range可能チェック
                if (CheckRound(this.SettingMode, this.SelectSettingUnit, this.SelectCommandUnit, value)
                    || !(CheckValueInRange(this.SettingMode, this.SelectCommandUnit)))
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_MachineMovementCulculationError",
                                                  ZalroRoException.ButtonTypes.OK);
                }
            }
        }


        /// <summary>
        /// 数字をSettingModeに変更する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SettingMode ConvertDoubleToSettingMode(double index)
        {
            // Exactly 0 maps to Auto; every other value, including NaN, maps to Manual.
            if (index == 0)
            {
                return SettingMode.Auto;
            }
            else
            {
                return SettingMode.Manual;
            }
        }

        /// <summary>
        /// 数字をSettingUnitTypeに変更する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SettingUnitType ConvertDoubleToSettingUnitType(double index)
        {
            // Formatting with "0" rounds to the nearest integer, so 2.6 becomes "3". Enum.Parse
            // accepts the numeric string even when no member has that value.
            string value = index.ToString("0");

            return (SettingUnitType)Enum.Parse(typeof(SettingUnitType), value);
        }

        /// <summary>
        /// 数字をCommandUnitTypeに変更する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CommandUnitType ConvertDoubleToCommandUnitType(double index)
        {
            // Same rounding and parse as ConvertDoubleToSettingUnitType, applied to
            // CommandUnitType.
            string value = index.ToString("0");

            return (CommandUnitType)Enum.Parse(typeof(CommandUnitType), value);
        }

        /// <summary>
        /// 指令単位(enum型->数字型)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double ConvertCommandUnitType(CommandUnitType type)
        {
            // Multiplier for one count of the command unit. ZeroChar is 1, and each further digit
            // divides by 10, down to 0.0000001 for SevenChar. An unlisted value yields 0.0, and
            // the property setters divide by this result.
            double value = 0.0;

            switch (type)
            {
                case CommandUnitType.ZeroChar:
                    value = 1.0;
                    break;
                case CommandUnitType.OneChar:
                    value = 0.1;
                    break;
                case CommandUnitType.TwoChar:
                    value = 0.01;
                    break;
                case CommandUnitType.ThreeChar:
                    value = 0.001;
                    break;
                case CommandUnitType.FourChar:
                    value = 0.0001;
                    break;
                case CommandUnitType.FiveChar:
                    value = 0.00001;
                    break;
                case CommandUnitType.SixChar:
                    value = 0.000001;
                    break;
                case CommandUnitType.SevenChar:
                    value = 0.0000001;
                    break;
                default:
                    break;
            }

            return value;
        }

        /// <summary>
        /// 指令単位(enum型->フォーマット指定)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string ConvertCommandUnitFormat(CommandUnitType type)
        {
            // Format string with as many decimals as the command unit. Used with ToString and
            // double.Parse to round values; an unlisted value falls back to "0".
            string value = "0";
            switch (type)
            {
                case CommandUnitType.ZeroChar:
                    value = "0";
                    break;
                case CommandUnitType.OneChar:
                    value = "0.0";
                    break;
                case CommandUnitType.TwoChar:
                    value = "0.00";
                    break;
                case CommandUnitType.ThreeChar:
                    value = "0.000";
                    break;
                case CommandUnitType.FourChar:
                    value = "0.0000";
                    break;
                case CommandUnitType.FiveChar:
                    value = "0.00000";
                    break;
                case CommandUnitType.SixChar:
                    value = "0.000000";
                    break;
                case CommandUnitType.SevenChar:
                    value = "0.0000000";
                    break;
                default:
                    break;
            }

            return value;
        }
        /// <summary>
        /// Paramater Setting画面に保存されるGearSettingParamDataの取得
        /// </summary>
        /// <returns></returns>
        public GearSettingParamData GetNewGearSettingParameter(out string message)
        {
            message = "";

            // 元データを取得
            ParameterSettingDataSet.DataGridItem settingModeItem = this.GearParamData.SettingMode;
            ParameterSettingDataSet.DataGridItem settingUnitItem = this.GearParamData.SettingUnit;
            ParameterSettingDataSet.DataGridItem settingDecimalUnit = this.GearParamData.SettingDecimalUnit;
            ParameterSettingDataSet.DataGridItem counterDistanceItem = this.GearParamData.CounterDistance;
            ParameterSettingDataSet.DataGridItem gearNumerator = this.GearParamData.GearNumerator;
            ParameterSettingDataSet.DataGridItem gearDenominator = this.GearParamData.GearDenominator;
            ParameterSettingDataSet.DataGridItem machineMovement = this.GearParamData.MachineMovement;
            ParameterSettingDataSet.DataGridItem positionRange = this.GearParamData.PositionRange;
            ParameterSettingDataSet.DataGridItem codeSwitching = this.GearParamData.CodeSwitching;

            // 設定単位、指令単位が変更した場合にメッセージを出す
            if (settingUnitItem.OrgValue != (int)this.SelectSettingUnit || settingDecimalUnit.OrgValue != (int)this.SelectCommandUnit)
            {
                message = LanguageXmlSettings.getValue("parameterSettingSettingCommandUnitChanged");
            }


            // Must follow the comparison above, because that check reads the same OrgValue fields
            // these lines overwrite.
            settingModeItem.OrgValue = (double)this.SettingMode;
            settingUnitItem.OrgValue = (double)this.SelectSettingUnit;
            settingDecimalUnit.OrgValue = (double)this.SelectCommandUnit;
            gearNumerator.OrgValue = this.GearNumerator;
            gearDenominator.OrgValue = this.GearDenominator;
            // Machine movement, position range and code switching are written as stored counts of
            // the selected command unit.
            machineMovement.OrgValue = this.MachineMovement;
            positionRange.OrgValue = this.PositionRange;
            codeSwitching.OrgValue = this.CodeSwitching;

            // CounterDistance is passed through unchanged.
            GearSettingParamData calGearParamData = new GearSettingParamData(settingModeItem,
                                                                                settingUnitItem,
                                                                                settingDecimalUnit,
                                                                                counterDistanceItem,
                                                                                gearNumerator,
                                                                                gearDenominator,
                                                                                machineMovement,
                                                                                positionRange,
                                                                                codeSwitching);

            return calGearParamData;
        }
        /// <summary>
        /// 機種分類を設定します。
        /// </summary>
        /// <param name="motorType"></param>
        private void SetFileTypeMotorClassification(String motorType)
        {
            // Forwards to the base class method of the same name.
            base.SetFileTypeMotorClassification(motorType);
        }

        /// <summary>
        /// 単位設定ファイルを読み込む
        /// </summary>
        /// <returns></returns>
        private bool ReadSettingFile()
        {
            // Selects Function.ALL before getSettingsFile is called.
            SetFunction(ResourceUtility.Function.ALL);

            //ファイル読込処理
            bool ret = true;
            int val = 0;
            // Any code other than SETTING_FILE_VALID becomes a ZalroRoException, so this method
            // only ever returns true. Units read before a failing element stay in unitList_.
            val = ReadSettingFile(getSettingsFile());
            if (val == (int)FILE_RET.SETTING_FILE_NO)
            {
                throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                              "commonNoRequiredItemSettingFileError",
                                              ZalroRoException.ButtonTypes.OK);
            }
            else if (val == (int)FILE_RET.SETTING_FILE_INVALID || val == (int)FILE_RET.SETTING_FILE_CANNOT_OPEN)
            {
                throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                              "commonControlSettingFileError",
                                              ZalroRoException.ButtonTypes.OK);
            }

            return ret;
        }

        /// <summary>
        /// 単位設定ファイル読込
        /// </summary>
        /// <param name="path"></param>
        private int ReadSettingFile(string path)
        {
            try
            {
                // Expected layout: setting_unit elements carry a unit_value attribute and hold
                // child elements with no, is_read_only and auto_setting_value attributes. Separate
                // image elements carry img1 and img2. Child element names are not checked, and
                // every attribute value goes through LanguageXmlSettings.getTranslatedValue.
                XmlDocument xmlDocument = XmlDocuments.GetXmlDocument(path);
                XmlNodeList listSettingUnit = xmlDocument.GetElementsByTagName(XML_SETTING_UNIT_NODE);
                XmlNodeList graphList = xmlDocument.GetElementsByTagName(XML_IMAGE_NODE);
                foreach (XmlNode unit in listSettingUnit)
                {
                    string unitValue = "";
                    Unit unitObj = null;
                    foreach (XmlAttribute att in unit.Attributes)
                    {
                        switch (att.Name)
                        {
                            case (XML_UNIT_VALUE_ATTRIBUTE):
                                unitValue = LanguageXmlSettings.getTranslatedValue(att);
                                break;
                        }
                    }
                    // A setting_unit without unit_value ends the read with SETTING_FILE_NO.
                    if (string.IsNullOrEmpty(unitValue))
                    {
                        return (int)FILE_RET.SETTING_FILE_NO;
                    }
                    int value = int.Parse(unitValue);
                    // The accepted range is the numeric span from Non to Kpulse.
                    if (value < (int)SettingUnitType.Non || value > (int)SettingUnitType.Kpulse)
                    {
                        return (int)FILE_RET.SETTING_FILE_INVALID;
                    }
                    unitObj = new Unit(value);
                    // The unit joins the visibility list before its params are read. A later
                    // failure inside this unit leaves it listed there but absent from unitList_.
                    setUnitVisibilityList(value);

                    foreach (XmlNode param in unit)
                    {
                        UnitParam paramObj = null;
                        string noValue = "";
                        string isReadOnlyValue = "";
                        int no = 0;
                        bool isReadOnly = true;
                        string autoSettingValue = "";
                        foreach (XmlAttribute att in param.Attributes)
                        {
                            switch (att.Name)
                            {
                                case (XML_NO_ATTRIBUTE):
                                    noValue = LanguageXmlSettings.getTranslatedValue(att);
                                    break;
                                case (XML_IS_READ_ONLY_ATTRIBUTE):
                                    isReadOnlyValue = LanguageXmlSettings.getTranslatedValue(att);
                                    break;
                                case (XML_AUTO_SETTING_VALUE_ATTRIBUTE):
                                    autoSettingValue = LanguageXmlSettings.getTranslatedValue(att);
                                    break;
                            }
                        }
                        if (string.IsNullOrEmpty(noValue))
                        {
                            return (int)FILE_RET.SETTING_FILE_NO;
                        }
                        no = int.Parse(noValue);
                        // no selects the parameter: 0 command unit, 1 gear numerator, 2 gear
                        // denominator, 3 machine movement, 4 position range, 5 code switching, as
                        // used by the CalculateOutSetting methods.
                        if (no < 0 || no > 5)
                        {
                            return (int)FILE_RET.SETTING_FILE_INVALID;
                        }
                        // A missing is_read_only counts as read-only.
                        if (string.IsNullOrEmpty(isReadOnlyValue))
                        {
                            isReadOnly = true;
                        }
                        else
                        {
                            if (isReadOnlyValue != "0" && isReadOnlyValue != "1")
                            {
                                return (int)FILE_RET.SETTING_FILE_INVALID;
                            }
                            isReadOnly = (isReadOnlyValue == "1") ? true : false;
                        }
                        // auto_setting_value is required. It is kept as text and interpreted later
                        // by CalculateOutSettingValue.
                        if (string.IsNullOrEmpty(autoSettingValue))
                        {
                            return (int)FILE_RET.SETTING_FILE_NO;
                        }
                        paramObj = new UnitParam(no, isReadOnly, autoSettingValue);
                        unitObj.UnitParamList.Add(paramObj);
                    }
                    unitList_.Add(unitObj);
                }
                // When several image elements exist, the last img1 and img2 seen win. Each path is
                // joined to the image directory under the executable.
                foreach (var graphNode in graphList)
                {
                    foreach (XmlAttribute property in ((XmlNode)graphNode).Attributes)
                    {
                        switch (property.Name)
                        {
                            case (XML_IMG1_ATTRIBUTE):
                                string img1 = LanguageXmlSettings.getTranslatedValue(property);
                                rorateDataRangeImagePath_ = Path.Combine(IMG_PASS_EXIST, img1);
                                break;

                            case (XML_IMG2_ATTRIBUTE):
                                string img2 = LanguageXmlSettings.getTranslatedValue(property);
                                maximumAreaImagePath_ = Path.Combine(IMG_PASS_EXIST, img2);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every exception raised while reading, including parse errors, becomes
                // SETTING_FILE_CANNOT_OPEN.
                return (int)FILE_RET.SETTING_FILE_CANNOT_OPEN;
            }
            return (int)FILE_RET.SETTING_FILE_VALID;
        }

        /// <summary>
        /// 軸体に関係するパラメータをセットする
        /// </summary>
        private void SetParameterOthers(bool isMode)
        {
            // Manual mode reloads from GearParamData only when isMode is true; otherwise the
            // stored values stay as they are.
            if (this.SettingMode == SettingMode.Manual)
            {
                if (isMode)
                {
                    this.SetFromGearParamData();
                }
            }
            else //Auto設定
            {
                //インデックステーブル適用有りの場合は、デフォルト値
                if (this.SettingMode == SettingMode.Auto && this.IsIndexTableChecked == true)
                {
                    // Both Auto branches recompute from the file. Without the index table,
                    // position range and code switching are then reset to 0 through their
                    // validating setters.
                    this.SetFromSettingFile();
                }
                else
                {
                    this.SetFromSettingFile();
                    SetGearParamDataInit();
                }
            }
        }

        private void SetFromSettingFile()
        {
            // Nothing changes if the selected unit has no entry. Linear motors keep their previous
            // position range and code switching.
            foreach (var item in this.unitList_)
            {
                if (item.UnitValue == (int)this.SelectSettingUnit)
                {
                    this.gearDenominator_ = CalculateOutSettingGearDenominator(this.SelectSettingUnit);
                    this.gearNumerator_ = CalculateOutSettingGearNumerator(this.SelectSettingUnit);
                    this.machineMovement_ = CalculateOutSettingMachineMovement(this.selectSettingUnit_, this.SelectCommandUnit);

                    if (motorType_ != CLASSIFICATION_ENG_LINER)
                    {
                        this.positionRange_ = CalculateOutSettingPositionRange(this.SelectSettingUnit, this.SelectCommandUnit);
                        this.codeSwitching_ = CalculateOutSettingCodeSwitching(this.SelectSettingUnit);
                    }
                }
            }
        }

        private void SetFromGearParamData()
        {
            // Copies OrgValue directly. These are the same stored counts that
            // GetNewGearSettingParameter writes back.
            gearNumerator_ = GearParamData.GearNumerator.OrgValue;
            gearDenominator_ = GearParamData.GearDenominator.OrgValue;
            machineMovement_ = GearParamData.MachineMovement.OrgValue;

            if (motorType_ != CLASSIFICATION_ENG_SERVO_COMPASS)
            {
                this.positionRange_ = GearParamData.PositionRange.OrgValue;
                this.codeSwitching_ = GearParamData.CodeSwitching.OrgValue;
            }
        }

        private void SetGearParamDataInit()
        {
            // Goes through the property setters, so each 0 is divided by the command unit
            // multiplier and range-checked.
            this.PositionRange = 0;
            this.CodeSwitching = 0;
        }

        /// <summary>
        /// Returns 1 when unitType is not in AutoUnitVisibilityList. Returns 0 when it is listed
        /// and either param 0 is editable or decimalUnitType equals param 0's value. Returns 2 when
        /// param 0 is read-only with a different value.
        /// </summary>
        private int CheckUnits(SettingMode settingMode, SettingUnitType unitType, CommandUnitType decimalUnitType)
        {
            int ret = 0;

            // Autoの設定単位一覧に存在しない場合、Autoの設定単位にないunitの値を修正すべき
            ret = 1;

            foreach (SettingUnitType autoVisUnitType in AutoUnitVisibilityList)
            {
                if (unitType == autoVisUnitType)
                {
                    // The file's command unit is param 0's computed value, formatted as an integer
                    // and parsed as a CommandUnitType. For example, an auto_setting_value of "3"
                    // gives the member whose value is 3.
                    CommandUnitType commandUnitType = (CommandUnitType)Enum.Parse(typeof(CommandUnitType), CalculateOutSettingValue((int)autoVisUnitType, 0).ToString("0"));

                    // 読み取り専用が有効 指令単位に修正なし
                    if (!IsReadOnly((int)unitType, 0))
                    {
                        ret = 0;
                        break;
                    }

                    // 指令単位が当たり前と同じ指令単位 指令単位に修正なし
                    if (decimalUnitType == commandUnitType)
                    {
                        ret = 0;
                        break;
                    }

                    // 指令単位が当たり前と違う指令単位 指令単位を修正すべき
                    ret = 2;
                    break;
                }
            }

            return ret;
        }

        private bool GetUnitVisibility(SettingUnitType type)
        {
            bool visibility = false;
            if (this.SettingMode == SettingMode.Auto)
            {
                foreach (Unit unit in unitList_)
                {
                    if (unit.UnitValue == (int)type)
                    {
                        visibility = true;
                        break;
                    }
                }
            }
            else
            {
                visibility = true;
            }
            return visibility;
        }

        private bool IsCommandUnitEnable(CommandUnitType type)
        {
            // In Auto mode a command unit is enabled when it equals the file's value for the
            // selected unit, or when that unit's param 0 is not read-only. If the selected unit
            // has no entry, every command unit is disabled.
            bool visibility = false;
            if (this.SettingMode == SettingMode.Auto)
            {
                foreach (Unit unit in unitList_)
                {
                    if (unit.UnitValue == (int)this.SelectSettingUnit)
                    {
                        if (CalculateOutSettingCommandUnitType(this.SelectSettingUnit) == type)
                        {
                            visibility = true;
                        }
                        else
                        {
                            if (!IsReadOnly((int)this.SelectSettingUnit, 0))
                            {
                                visibility = true;
                            }
                        }
                    }
                }
            }
            else
            {
                visibility = true;
            }
            return visibility;
        }

        /// <summary>
        /// 指定した指令単位、範囲内に収めるためのオーバーロード
        /// </summary>
        /// <param name="settingMode"></param>
        /// <param name="commandUnit"></param>
        /// <returns></returns>
        private bool CheckValueInRange(SettingMode settingMode, CommandUnitType commandUnit)
        {
            // Pairs the stored setting unit with the candidate command unit.
            return CheckValueInRange(settingMode, selectSettingUnit_, commandUnit);
        }
        /// <summary>
        /// 値が指定された範囲内に収まっていること
        /// </summary>
        /// <param name="settingMode"></param>
        /// <param name="settingUnit"></param>
        /// <param name="commandUnit"></param>
        /// <returns></returns>
        private bool CheckValueInRange(SettingMode settingMode, SettingUnitType settingUnit, CommandUnitType commandUnit)
        {
            // Auto checks the values the file would produce for the given units; Manual checks the
            // stored counts. Linear motors stop after machine movement and Manual stops after
            // position range. Only Auto reaches code switching, which uses the stored
            // codeSwitching_ rather than a recalculated value.
            bool isAuto = (settingMode == SettingMode.Auto);
            bool isLiner = (motorType_ == CLASSIFICATION_ENG_LINER);

            double machineMovementValue = machineMovement_;
            double machineMovementMinValue = GearParamData.MachineMovement.OrgMinValue;
            double machineMovementMaxValue = GearParamData.MachineMovement.OrgMaxValue;
            if (isAuto)
            {
                machineMovementValue = CalculateOutSettingMachineMovement(settingUnit, commandUnit);
            }
            if (!CheckInputFormat(machineMovementValue, machineMovementMinValue, machineMovementMaxValue))
            {
                return false;
            }
            if (isLiner)
            {
                return true;
            }

            double positionRangeValue = positionRange_;
            double positionRangeMinValue = GearParamData.PositionRange.OrgMinValue;
            double positionRangeMaxValue = GearParamData.PositionRange.OrgMaxValue;
            if (isAuto)
            {
                positionRangeValue = CalculateOutSettingPositionRange(settingUnit, commandUnit);
            }
            if (!CheckInputFormat(positionRangeValue, positionRangeMinValue, positionRangeMaxValue))
            {
                return false;
            }
            if (!isAuto)
            {
                return true;
            }

            double codeSwitchingMinValue = GearParamData.CodeSwitching.OrgMinValue;
            double codeSwitchingMaxValue = GearParamData.CodeSwitching.OrgMaxValue;
            if (!CheckInputFormat(codeSwitching_, codeSwitchingMinValue, codeSwitchingMaxValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// マニュアル　→　自動設定
        /// </summary>
        /// <param name="machineMovement"></param>
        /// <param name="positionRange"></param>
        /// <param name="codeSwitching"></param>
        /// <returns></returns>
        private bool CheckValueInRange(double machineMovement, double positionRange, double codeSwitching)
        {
            // Called by Manual CheckRound on the rescaled candidate values. Linear motors check
            // machine movement only.
            double machineMovementMinValue = GearParamData.MachineMovement.OrgMinValue;
            double machineMovementMaxValue = GearParamData.MachineMovement.OrgMaxValue;
            double positionRangeMinValue = GearParamData.PositionRange.OrgMinValue;
            double positionRangeMaxValue = GearParamData.PositionRange.OrgMaxValue;

            if (!CheckInputFormat(machineMovement, machineMovementMinValue, machineMovementMaxValue))
            {
                return false;
            }

            if (this.MotorType != CLASSIFICATION_ENG_LINER)
            {
                if (!CheckInputFormat(positionRange, positionRangeMinValue, positionRangeMaxValue))
                {
                    return false;
                }

                if (!CheckInputFormat(codeSwitching, GearParamData.CodeSwitching.OrgMinValue, GearParamData.CodeSwitching.OrgMaxValue))
                {
                    return false;
                }
            }

            return true;
        }

        private CommandUnitType CalculateOutSettingCommandUnitType(SettingUnitType settingUnit)
        {
            // Param 0 holds the command unit number.
            return ConvertDoubleToCommandUnitType(CalculateOutSettingValue((int)settingUnit, 0));
        }

        private double CalculateOutSettingGearNumerator(SettingUnitType settingUnit)
        {
            // Param 1 is the gear numerator; param 2 below is the denominator.
            return CalculateOutSettingValue((int)settingUnit, 1);
        }

        private double CalculateOutSettingGearDenominator(SettingUnitType settingUnit)
        {
            return CalculateOutSettingValue((int)settingUnit, 2);
        }

        private double CalculateOutSettingMachineMovement(SettingUnitType settingUnit, CommandUnitType commandUnit)
        {
            // Evaluates GetUnitParam(3) with the given command unit and rounds it to
            // (int)commandUnit decimals. Returns 0 when the unit has no entry.
            double machineMovement = 0;

            foreach (var unit in unitList_)
            {
                if (unit.UnitValue == (int)settingUnit)
                {
                    machineMovement = Math.Round(CalculateOutSettingValue(settingUnit, commandUnit, unit.GetUnitParam(3)), (int)commandUnit);
                    break;
                }
            }

            return machineMovement;
        }

        private double CalculateOutSettingPositionRange(SettingUnitType settingUnit, CommandUnitType commandUnit)
        {
            // Same as machine movement, but uses GetUnitParam(4) and no rounding.
            double positionRange = 0;
            foreach (var unit in unitList_)
            {
                if (unit.UnitValue == (int)settingUnit)
                {
                    positionRange = CalculateOutSettingValue(settingUnit, commandUnit, unit.GetUnitParam(4));

                    break;
                }
            }

            return positionRange;
        }

        private double CalculateOutSettingCodeSwitching(SettingUnitType settingUnit)
        {
            // Param 5 is code switching. Like the numerator and denominator, it goes through the
            // int overload, which does not use the selected command unit.
            return CalculateOutSettingValue((int)settingUnit, 5);
        }

        /// <summary>
        /// 入力情報から各設定値を取得する
        /// </summary>
        /// <param name="unitValue"></param>
        /// <param name="unitParamNo"></param>
        private double CalculateOutSettingValue(int unitValue, int unitParamNo)
        {
            // Finds the param whose No is unitParamNo and evaluates it. The param number itself is
            // parsed into a CommandUnitType with the same numeric value, so an R0 or R1 formula
            // here uses that member's multiplier. Returns 0.0 if the unit or param is missing.
            double value = 0.0;
            bool isFound = false;
            foreach (var unit in unitList_)
            {
                if (unitValue == unit.UnitValue)
                {
                    foreach (var param in unit.UnitParamList)
                    {
                        if (param.No == unitParamNo)
                        {
                            value = CalculateOutSettingValue((SettingUnitType)Enum.Parse(typeof(SettingUnitType), unitValue.ToString())
                                                                , (CommandUnitType)Enum.Parse(typeof(CommandUnitType), unitParamNo.ToString())
                                                                , param);
                            isFound = true;
                            break;
                        }
                    }
                }
                if (isFound)
                {
                    break;
                }
            }
            return value;
        }

        private double CalculateOutSettingValue(SettingUnitType settingUnitType, CommandUnitType decimalUnitType, UnitParam unitParam)
        {
            // R0 gives 360 divided by the multiplier (TwoChar: 360 / 0.01 = 36000). R1 gives
            // CounterDistance divided by multiplier times unit coefficient (Mm with ThreeChar:
            // 1000 × 0.001 = 1, so CounterDistance). R2 gives CounterDistance, and init takes
            // GearParamData's init value for the param's No. Any other text goes to double.Parse,
            // which throws FormatException if it is not numeric.
            string autoSettingValue = unitParam.AutoSettingValue;
            double value = 0;
            double commandUnit = ConvertCommandUnitType(decimalUnitType);

            switch (autoSettingValue)
            {
                case ("R0"):
                    value = 360 / commandUnit;
                    break;

                case ("R1"):
                    value = CounterDistance / (commandUnit * GetUnitCoefficient(settingUnitType));
                    break;

                case ("R2"):
                    value = CounterDistance;
                    break;

                case ("init"):
                    switch (unitParam.No)
                    {
                        case (0):
                            // Param 0 uses the numeric OrgInitValue; params 1 to 5 parse their
                            // text InitValue.
                            value = GearParamData.SettingDecimalUnit.OrgInitValue;
                            break;
                        case (1):
                            value = double.Parse(GearParamData.GearNumerator.InitValue);
                            break;
                        case (2):
                            value = double.Parse(GearParamData.GearDenominator.InitValue);
                            break;
                        case (3):
                            value = double.Parse(GearParamData.MachineMovement.InitValue);
                            break;
                        case (4):
                            value = double.Parse(GearParamData.PositionRange.InitValue);
                            break;
                        case (5):
                            value = double.Parse(GearParamData.CodeSwitching.InitValue);
                            break;
                    }
                    break;

                default:
                    value = double.Parse(autoSettingValue);
                    break;
            }
            return value;
        }

        /// <summary>
        /// In Auto mode, only reports whether the values would need rounding, with no side effects.
        /// In Manual mode it never returns true. It converts the stored counts from the current
        /// command unit to commandUnit and range-checks them, then writes them back at the new
        /// unit's decimals or throws.
        /// </summary>
        private bool CheckRound(SettingMode settingMode, SettingUnitType settingUnit, CommandUnitType commandUnit, bool indexTableCheck)
        {
            if (settingMode == SettingMode.Auto)
            {
                return IsRoundedForAutoMode(settingUnit, commandUnit, indexTableCheck);
            }
            else
            {
                double positionRangeValue = 0.0;
                double codeSwitchingValue = 0.0;
                string format = ConvertCommandUnitFormat(commandUnit);
                double pCmdNum = ConvertCommandUnitType(this.SelectCommandUnit);                 // 現在の指令単位
                double cCmdNum = ConvertCommandUnitType(commandUnit);                            // 行きたい指令単位

                // Example: moving from ThreeChar (0.001) to OneChar (0.1) turns 12345 into 123,
                // and moving the other way turns 123 into 12300.
                double machineMovementValue = this.TruncateValue(pCmdNum, cCmdNum, machineMovement_);              // 戻り値は別の変数へ保持 正規のまま保持すると指令単位が狂う
                if (this.MotorType != CLASSIFICATION_ENG_LINER)
                {
                    positionRangeValue = this.TruncateValue(pCmdNum, cCmdNum, positionRange_);
                    codeSwitchingValue = this.TruncateValue(pCmdNum, cCmdNum, codeSwitching_);
                }
                bool isRange = CheckValueInRange(machineMovementValue, positionRangeValue, codeSwitchingValue);

                if (isRange)
                {
                    // These fields are overwritten only after all three values pass the range
                    // check. Linear motors skip position range and code switching, so those two
                    // fields keep their values here.
                    machineMovement_ = double.Parse(machineMovementValue.ToString(format));              // 丸め結果を変数詰め
                    if (this.MotorType != CLASSIFICATION_ENG_LINER)
                    {
                        positionRange_ = double.Parse(positionRangeValue.ToString(format));
                        codeSwitching_ = double.Parse(codeSwitchingValue.ToString(format));
                    }
                }
                else
                {
                    throw new ZalroRoException(ZalroRoException.ExceptionType.Error,
                                                  "unitGearSetting_MachineMovementCulculationError",
                                                  ZalroRoException.ButtonTypes.OK);
                }
            }
            return false;
        }

        /// <summary>
        /// 軸体単位　オートモードの場合　丸められる必要がある場合は設定できない指令単位を選択する必要があるかチェック
        /// </summary>
        /// <param name="settingUnit"></param>
        /// <param name="commandUnit"></param>
        /// <returns></returns>
        private bool IsRoundedForAutoMode(SettingUnitType settingUnit, CommandUnitType commandUnit, bool isCheckIndexTable)
        {
            // A setting unit without an entry counts as rounding, so in Auto mode no command unit
            // is acceptable for it.
            Unit targetUnit = unitList_.Find(u => u.UnitValue == (int)settingUnit);

            if (targetUnit == null)
            {
                return true;
            }

            UnitParam machineParam = targetUnit.GetUnitParam(3);        // MachineMovement 
            string command = machineParam.AutoSettingValue;
            string[] autoSetting = { "R0", "R1", "R2" };

            // Only the R0, R1 and R2 formulas are checked for rounding; literal and init values
            // are not.
            if (autoSetting.Contains(command))
            {
                double machineValue = this.CalculateOutSettingValue(settingUnit, commandUnit, machineParam);
                if (IsRoundedValue(machineValue, settingUnit, commandUnit, machineParam))
                {
                    return true;
                }
            }

            // Position range is tested only for non-linear motors with the index table on, and
            // always at ZeroChar whatever command unit was requested. The single & evaluates both
            // operands.
            if (this.motorType_ != CLASSIFICATION_ENG_LINER & isCheckIndexTable)
            {
                UnitParam positionRangeUnitParam = targetUnit.GetUnitParam(4);  // Position Range
                command = positionRangeUnitParam.AutoSettingValue;

                if (autoSetting.Contains(command))
                {
                    CommandUnitType comUnit = CommandUnitType.ZeroChar;
                    double positionRangeValue = this.CalculateOutSettingPositionRange(settingUnit, comUnit);
                    if (IsRoundedValue(positionRangeValue, settingUnit, comUnit, positionRangeUnitParam))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsRoundedValue(double value, SettingUnitType settingUnit, CommandUnitType commandUnit, UnitParam unitParam)
        {
            // Casts both reverse results to int and compares the value with its ceiling. Example:
            // CounterDistance 1001, Mm and ZeroChar give 1001 / 1000 = 1.001, whose ceiling is 2.
            // Reversing gives 1001 and 2000, which differ, so rounding is reported.
            int roundedValue = (int)this.ReverseCalculateOutSettingValue(settingUnit, commandUnit, unitParam, value);
            int ceiledValue = (int)this.ReverseCalculateOutSettingValue(settingUnit, commandUnit, unitParam, Math.Ceiling(value));

            return roundedValue != ceiledValue;
        }

        private  double TruncateValue(double pCmd, double cCmd, double setVal)
        {
            // Only when moving to a coarser unit are the digits that cannot be kept dropped first;
            // div is how many old counts make one new count. Example: pCmd 0.001, cCmd 0.1 and
            // setVal 12345 give div 100, then 12300, then 12300 × 0.001 / 0.1 = 123.
            if (cCmd > pCmd)
            {
                int div = (int)Math.Round(cCmd / pCmd);
                setVal -= setVal % div;
            }
            return setVal * pCmd / cCmd;
        }


        private CommandUnitType SelectCommandUnitNotRound(SettingMode settingMode, SettingUnitType unitType)
        {
            // Returns the first command unit, counting up from numeric value 0 and stopping before
            // SevenChar's value, for which CheckRound reports no rounding. Returns ZeroChar if
            // none qualifies. In Manual mode each probe goes through CheckRound's rescaling path,
            // which can change the stored counts or throw.
            CommandUnitType ret = CommandUnitType.ZeroChar;

            for (int i = 0; i < (int)CommandUnitType.SevenChar; i++)
            {
                if (!CheckRound(settingMode, unitType, (CommandUnitType)Enum.Parse(typeof(CommandUnitType), i.ToString()), this.IsIndexTableChecked))
                {
                    ret = (CommandUnitType)Enum.Parse(typeof(CommandUnitType), i.ToString());
                    break;
                }
            }

            return ret;
        }
        private CommandUnitType SelectCommandUnitForUnit(SettingMode settingMode, SettingUnitType unitType, CommandUnitType commandUnitType)
        {
            CommandUnitType ret = CommandUnitType.ZeroChar;

            // Returns ZeroChar when the unit has no entry. In Auto mode, the file's command unit
            // from UnitParamList[0] (the first param in file order) wins when it differs from the
            // request. The same value is used if the param numbered like the request is read-only
            // or missing. Otherwise a rounding request is replaced by the first non-rounding unit,
            // or it stands.
            foreach (var unit in this.unitList_)
            {
                // unitの値を取得
                if (unit.UnitValue == (int)unitType)
                {
                    if (settingMode == SettingMode.Auto)
                    {
                        //横選の場合
                        if (commandUnitType != (CommandUnitType)Enum.Parse(typeof(CommandUnitType), this.CalculateOutSettingValue(unitType, commandUnitType, unit.UnitParamList[0]).ToString("0")))
                        {
                            ret = (CommandUnitType)Enum.Parse(typeof(CommandUnitType), this.CalculateOutSettingValue(unitType, commandUnitType, unit.UnitParamList[0]).ToString("0"));
                            break;
                        }
                    }

                    //既存ロジックの場合
                    if (IsReadOnly((int)unitType, (int)commandUnitType))
                    {
                        ret = (CommandUnitType)Enum.Parse(typeof(CommandUnitType), this.CalculateOutSettingValue(unitType, commandUnitType, unit.UnitParamList[0]).ToString("0"));
                        break;
                    }

                    // 丸めできる指令単位を選択
                    if (this.CheckRound(settingMode, unitType, commandUnitType, this.IsIndexTableChecked))
                    {
                        ret = this.SelectCommandUnitNotRound(settingMode, unitType);
                        break;
                    }

                    ret = commandUnitType;
                    break;
                }
            }

            return ret;
        }


        private double ReverseCalculateOutSettingValue(SettingUnitType settingUnit, CommandUnitType decimalUnitType, UnitParam unitParam, double cal)
        {
            // Inverse of the three formula kinds: R0 multiplies back by the multiplier, R1 by
            // multiplier and unit coefficient, and R2 returns the input. (int)commandUnit casts
            // the multiplier, so Math.Round keeps 1 decimal for ZeroChar and 0 for finer units.
            // Any other kind returns 0.
            string autoSettingValue = unitParam.AutoSettingValue;
            double value = 0;
            double commandUnit = ConvertCommandUnitType(decimalUnitType);

            switch (autoSettingValue)
            {
                case ("R0"):
                    value = Math.Round(cal * commandUnit, (int)commandUnit);
                    break;

                case ("R1"):
                    value = Math.Round(commandUnit * GetUnitCoefficient(settingUnit) * cal, (int)commandUnit);
                    break;

                case ("R2"):
                    value = cal;
                    break;
            }
            return value;
        }

        private double GetUnitCoefficient(SettingUnitType settingUnit)
        {
            // Coefficients: M 1000000, Mm 1000, Um 1, Inch 1000. Every other unit, such as Deg or
            // Pulse, gets 0, so an R1 formula for it divides by zero and yields infinity or NaN.
            double coef = 0;
            switch ((int)settingUnit)
            {
                case ((int)SettingUnitType.M):
                    coef = 1000000;
                    break;
                case ((int)SettingUnitType.Mm):
                    coef = 1000;
                    break;
                case ((int)SettingUnitType.Um):
                    coef = 1;
                    break;
                case ((int)SettingUnitType.Inch):
                    coef = 1000;
                    break;
                default:
                    break;
            }
            return coef;
        }

        private bool IsReadOnly(int unitNum, int paramNum)
        {
            // Defaults to read-only when the unit or param is missing. If several params share a
            // number, the last one read decides.
            bool readOnly = true;
            foreach (var unit in unitList_)
            {
                if (unit.UnitValue == unitNum)
                {
                    foreach (var param in unit.UnitParamList)
                    {
                        if (param.No == paramNum)
                        {
                            readOnly = param.IsReadOnly;
                        }
                    }
                }
            }
            return readOnly;
        }

        private void setUnitVisibilityList(int unitNo)
        {
            // Mirrors each accepted unit_value into the Auto visibility list. A unit repeated in
            // the file is added again.
            switch (unitNo)
            {
                case (int)SettingUnitType.Non:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Non);
                        break;
                    }
                case (int)SettingUnitType.Deg:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Deg);
                        break;
                    }
                case (int)SettingUnitType.M:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.M);
                        break;
                    }
                case (int)SettingUnitType.Mm:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Mm);
                        break;
                    }
                case (int)SettingUnitType.Um:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Um);
                        break;
                    }
                case (int)SettingUnitType.Inch:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Inch);
                        break;
                    }
                case (int)SettingUnitType.Pulse:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Pulse);
                        break;
                    }
                case (int)SettingUnitType.Kpulse:
                    {
                        autoUnitVisibilityList_.Add(SettingUnitType.Kpulse);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// 指定したパラメータが最大値、最小値の範囲内に収まっているか判定
        /// SP-GA31-0017
        /// </summary>
        /// <param name="param"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private bool CheckInputFormat(double param, double min, double max)
        {
            if (param < min || param > max)
            {
                return false;
            }

            return true;
        }

        private void LoadAppconfig()
        {
            // When the IndexTableCheckC key exists, its value overrides the index-table flag. The
            // value is cast to bool and assigned to the field directly, so nothing is
            // recalculated.
            if (Settings.ContainsName("IndexTableCheckC"))
            {
                this.isIndexTableChecked_ = (bool)Settings.GetValue("IndexTableCheckC");
            }
        }

        /// <summary>
        /// インデックステーブルかどうかチェック
        /// </summary>
        /// <returns></returns>
        public bool CheckIndexTableSetting(SettingUnitType setUnit, double macDis, double posRange)
        {
            // True only for Deg, when the given machine distance and position range equal the
            // file-derived values at the current command unit. For linear motors posCalc stays 0,
            // so posRange must be 0 to match.
            bool chk = false;
            double unitCalc = 0;
            double posCalc = 0;

            if (SettingUnitType.Deg == setUnit)
            {
                unitCalc = CalculateOutSettingMachineMovement(setUnit, SelectCommandUnit);

                if (motorType_ != CLASSIFICATION_ENG_LINER)
                {
                    posCalc = CalculateOutSettingPositionRange(setUnit, SelectCommandUnit);
                }

                if (macDis == unitCalc
                    && posRange == posCalc)
                {
                    chk = true;
                }
            }
            else
            {
                chk = false;
            }

            return chk;
        }
    }
}
