/*
 * Holds the wizard view model's texts, its screen state and its constructor. The texts are read by
 * key through LanguageXmlSettings.getValue. The screen state covers enable and visibility flags,
 * entry-box strings that mostly come in pairs with a pre... copy, result strings, and fixed
 * frequency tables. Field initializers run before the constructor body, so every text is already
 * loaded when the constructor splits the '|'-separated candidate and range texts into option
 * arrays. The constructor first attaches the ObdeLorData instance and the Usb object, and it calls
 * CheckSwitchSelect and MakeCheckParaDevList only after all of that is in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using dw = ZalroRo.DataEditingSoftware.WindowSettings.Wizard;

using Microsoft.Practices.Prism.Commands;
using nw = ZalroRo.Application.Windows;

using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Data;
using ZalroRo.Service.IOData;
using ZalroRo.Common.Command;
using ZalroRo.DeviceControls;
using ZalroRo.Common.Data;
using ZalroRo.GraphDataConverter;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;

using System.Drawing;
using ZalroRo.Common.Config;
using dv = ZalroRo.DeviceValue;
using Wo =ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using System.Windows.Forms;
using ZalroRo.Common.Xml;
using System.ComponentModel.Design;
using ZalroRo.Common.Graph;

using ZalroRo.Application.Xml;
namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase {

        #region Readonlyの変数
        //-------------------------------------------------
        //---Readonlyの変数（文字列/文言以外）を作る時は、「ReadOnly.cs」に／
        //---文言を作る場合は、「LanguageXmlSettings内の「LanguageXml.cs」と「▼Language_ja_jp.xml」と「▼Language_en_us.xml」に加えること
        //---------------------------------------------


        //共通 ここから
        #region This Class work paramaeters , Can be moved to ReadOny.cs
        private readonly string USB_OPEN_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");
        /// <summary>
        /// Each readonly text is fetched by key once, while the instance is built, and it is never
        /// reassigned. A language switch after construction therefore does not reach an existing
        /// WizardViewModel; only a new instance picks up the new texts.
        /// </summary>
        private readonly string WIZARD_UNSUPPORTED_AI = LanguageXmlSettings.getValue("WizardUnsupportedAI");
        private readonly string WIZARD_EXPLAIN_NETWORK = LanguageXmlSettings.getValue("WizardExplainNetWork");
        private readonly string WIZARD_CURRENTPULSE = LanguageXmlSettings.getValue("WizardCurrentPulse");
        private readonly string WIZARD_REALPULSE = LanguageXmlSettings.getValue("WizardRealPulse");
        /// <summary>
        /// The field name and the key differ here: this field reads WizardCommError.
        /// WIZARD_NETWORK_CABLE and WIZARD_HARD_SWITCH below likewise read WizardDisconnectCable
        /// and WizardHardMaintenance, and WIZARD_NEED_NOT reads WizardMaintenanceNow. Search the
        /// language files by the key, not by the field name.
        /// </summary>
        private readonly string WIZARD_USB_DISCONNECT = LanguageXmlSettings.getValue("WizardCommError");
        private readonly string WIZARD_NETWORK_CABLE = LanguageXmlSettings.getValue("WizardDisconnectCable");
        private readonly string WIZARD_HARD_SWITCH = LanguageXmlSettings.getValue("WizardHardMaintenance");

        private readonly string WIZARD_MTON_NOW = LanguageXmlSettings.getValue("WizardMTONnow");
        private readonly string WIZARD_CHANGE_DONE = LanguageXmlSettings.getValue("WizardMaintenanceDone");
        private readonly string WIZARD_NEED_NOT = LanguageXmlSettings.getValue("WizardMaintenanceNow");
        private readonly string WIZARD_SN_MISMATCH = LanguageXmlSettings.getValue("WizardSNmismatch");
        /// <summary>
        /// This key belongs to the unitGearSetting group, not the Wizard group, so editing this
        /// text also changes every other place that reads the same key.
        /// </summary>
        private readonly string WIZARD_POSITION_RANGE = LanguageXmlSettings.getValue("unitGearSetting_PositionRange");
        private readonly string WIZARD_INPUT_SIMT = LanguageXmlSettings.getValue("WizardPulseInputSimResult");



        /// <summary>
        /// The output result texts form three families. The plain and INV families each have one OK
        /// text and four NG variants (NG to NG4); the HARD family has only one OK and one NG. Code
        /// choosing a message has to know which family it is in, because HARD has no NG2 to NG4
        /// entries.
        /// </summary>
        private readonly string WIZARD_OUTPUT_SIMT_OK = LanguageXmlSettings.getValue("WizardPulseOutputDivisionResultOK");
        private readonly string WIZARD_OUTPUT_SIMT_NG = LanguageXmlSettings.getValue("WizardPulseOutputDivisionResultNG");
        private readonly string WIZARD_OUTPUT_SIMT_NG2 = LanguageXmlSettings.getValue("WizardPulseOutputDivisionResultNG2");
        private readonly string WIZARD_OUTPUT_SIMT_NG3 = LanguageXmlSettings.getValue("WizardPulseOutputDivisionResultNG3");
        private readonly string WIZARD_OUTPUT_SIMT_NG4 = LanguageXmlSettings.getValue("WizardPulseOutputDivisionResultNG4");
        private readonly string WIZARD_OUTPUT_SIMT_INV_OK = LanguageXmlSettings.getValue("WizardPulseOutputInvDivisionResultOK");
        private readonly string WIZARD_OUTPUT_SIMT_INV_NG = LanguageXmlSettings.getValue("WizardPulseOutputInvDivisionResultNG");
        private readonly string WIZARD_OUTPUT_SIMT_INV_NG2 = LanguageXmlSettings.getValue("WizardPulseOutputInvDivisionResultNG2");
        private readonly string WIZARD_OUTPUT_SIMT_INV_NG3 = LanguageXmlSettings.getValue("WizardPulseOutputInvDivisionResultNG3");
        private readonly string WIZARD_OUTPUT_SIMT_INV_NG4 = LanguageXmlSettings.getValue("WizardPulseOutputInvDivisionResultNG4");
        private readonly string WIZARD_OUTPUT_HARD_SIMT_OK = LanguageXmlSettings.getValue("WizardPulseOutputHardDivisionResultOK");
        private readonly string WIZARD_OUTPUT_HARD_SIMT_NG = LanguageXmlSettings.getValue("WizardPulseOutputHardDivisionResultNG");
        private readonly string WIZARD_OUTPUT_SIMT = LanguageXmlSettings.getValue("WizardPulseOutputSimResult");
        private readonly string WIZARD_OUTPUT_SOFT_DIV = LanguageXmlSettings.getValue("WizardPulseOutSoftDivision");



        private readonly string WIZARD_AITUNING_FIN = LanguageXmlSettings.getValue("WizardAITuningFin");
        private readonly string WIZARD_POSITIONING_OK = LanguageXmlSettings.getValue("WizardPositioningOK");


        private readonly string WIZARD_ADJUST_DATA_WRITE = LanguageXmlSettings.getValue("WizardAdjustDataWrite");

        private readonly string QUERY_DATA_FILE = LanguageXmlSettings.getValue("WizardQueryDataFile");
        private readonly string QUERY_DATA_EXT = LanguageXmlSettings.getValue("WizardQueryDataFileExt");
        private readonly string NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCurrentMotorNotSupportAutoAdjustmentFuncMessage");
       
        private readonly string MESSAGE_POS_OPERATE_ERROR = LanguageXmlSettings.getValue("ObdeLorPosOperateError");
        private readonly string MESSAGE_AFR_OPERATE_ERROR = LanguageXmlSettings.getValue("WizardAFROperateError");
        private readonly string MESSAGE_AI_OPERATE_ERROR = LanguageXmlSettings.getValue("NiEATAIOperateError");
        private readonly string Wizard_SS_Operate_Error = LanguageXmlSettings.getValue("WizardSSOperateError");
        private readonly string MESSAGE_CHECK_SETTING = LanguageXmlSettings.getValue("ObdeLorCheckSetting");
        /// <summary>
        /// The constructor splits each of these three texts on '|' and joins pieces 0, 1 and 2.
        /// Every language entry for these keys must therefore contain at least two '|' separators,
        /// or construction fails with IndexOutOfRangeException.
        /// </summary>
        private readonly string START_DISTANCE_RANGE = LanguageXmlSettings.getValue("NiEATstartDisatanceRange");
        private readonly string DISTANCE_RANGE = LanguageXmlSettings.getValue("NiEATdisatanceRange");
        private readonly string MAXSPEED_RANGE = LanguageXmlSettings.getValue("NiEATmaxspeedRange");
        private readonly string ASK_APCData_CHANGE = LanguageXmlSettings.getValue("parameterSettingAskAPCDataChange");

        private readonly string WIZARD_TUNE_SETTING = LanguageXmlSettings.getValue("WizardTuneSetting");
        private readonly string WIZARD_AITUNE_SETTING = LanguageXmlSettings.getValue("WizardAITuneSetting");
        private readonly string WIZARD_AITUNE_ONLY_SETTING = LanguageXmlSettings.getValue("WizardAITuneOnlySetting");
        private readonly string WIZARD_FILTER_TUNE_SETTING = LanguageXmlSettings.getValue("WizardFilterTuneSetting");
        private readonly string WIZARD_POS_TUNE_SETTING = LanguageXmlSettings.getValue("WizardPosTuneSetting");
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string NOTCH_ALL_CLEAR_MESSAGE = LanguageXmlSettings.getValue("WizardAFRreAdjustAllNotchClear");
        private readonly string WIZARD_DATA_COPY_RETURN = LanguageXmlSettings.getValue("WizardDataCopyReturn");
        private readonly string WIZARD_RETURN_OBDELOR_MAIN = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");
        private readonly string COMMON_COMMUNICATION_FUNCTION_RESTRICTION_MESSAGE = LanguageXmlSettings.getValue("commonCommunicationFunctionRestrictionMessage");


        #endregion
        //共通 ここまで

        //NiEATIV ここから
        #region NiEATIV Using text
        //  Test Stop Button, testStop Method being used
        private readonly string WIZARD_CHECK_WRITE_PARADATAS_BACK = LanguageXmlSettings.getValue("WizardCheckWriteParadatasBack");
        //  ObdeLor Start Button
        private readonly string OBDELOR_START = LanguageXmlSettings.getValue("ObdeLorStart");
        //  UC.NiEATIV.FIN.cs , NiEATIV read file SelfMode, MACMode
        private readonly string WIZARD_OBDELOR_END_CHECK = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
        private readonly string WIZARD_OBDELOR_END_CHECK_SELFMODE = LanguageXmlSettings.getValue("WizardObdeLorEndCheckSelfMode");
        private readonly string WIZARD_OBDELOR_END_CHECK_MACMODE = LanguageXmlSettings.getValue("WizardObdeLorEndCheckMACMode");
        private readonly string WIZARD_OBDELOR_END_CHECK_SELFMODE_MACMODE = LanguageXmlSettings.getValue("WizardObdeLorEndCheckSelfModeMACMode");
        private readonly string WIZARD_OBDELOR_END_CHECK_RESTART = LanguageXmlSettings.getValue("WizardObdeLorEndCheckRestart");
        //  Return to The main screen caption , Back button
        private readonly string WIZARD_INTERRUPT_RESULT_TO_MAIN = LanguageXmlSettings.getValue("WizardInterruptResultToMain");
        //  End the ObdeLor wizard without ObdeLor execution
        private readonly string WizardInterruptObdeLorMain = LanguageXmlSettings.getValue("WizardInterruptObdeLorMain");

        private readonly string COMMON_INPUT_FILETYPE_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage");

      private readonly string COMMON_OPEN_FILEERROR = LanguageXmlSettings.getValue("commonOpenFileError");
        //  Drop Down , Explanation
        private readonly string WIZARD_EXPLAIN_HOME_INVALID = LanguageXmlSettings.getValue("WizardExplainHomeInvalid");
        /// <summary>
        /// This text and the seven after it are '|'-separated candidate lists. The constructor
        /// turns each one into an option array with Split('|'), so the option count is the
        /// separator count plus one. For example, "x|y|z" gives three options, and a text with no
        /// '|' gives one option holding the whole text.
        /// </summary>
        private readonly string OBDELOR_START_POSITION_CANDIDATE = LanguageXmlSettings.getValue("ObdeLorStartPositionCandidate");
        private readonly string TEST_OPERATION_DIRECTION_CANDIDATE = LanguageXmlSettings.getValue("testOperationDirectionCandidate");
        /// <summary>
        /// The dots belong to the key itself; only the field name swaps them for underscores. When
        /// searching the language files, use the dotted form.
        /// </summary>
        private readonly string PARAMETER_A_DISC_CANDIDATE_P477_0 = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P477.0");
        private readonly string PARAMETER_A_DISC_CANDIDATE_P478_1 = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P478.1");
        private readonly string PARAMETER_A_DISC_CANDIDATE_P478_4 = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P478.4");
        private readonly string PARAMETER_A_DISC_CANDIDATE_P470_1 = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P470.1");
        private readonly string PARAMETER_A_DISC_CANDIDATE_P470_2 = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P470.2");
        private readonly string WIZARD_PULSE_OUTPUT_SELECTION = LanguageXmlSettings.getValue("WizardPulseOutputSelection");
        //  Scale Scale Switching , Switching meas unit conversion meas unit decision
        private readonly string WIZARD_MEASUREMENT_SCALE_COMBO = LanguageXmlSettings.getValue("WizardMeasurementScaleCombo");
        //  Scale time toggle , Switching meas unit conversion meas time determined
        private readonly string WIZARD_MEASUREMENTTIME_COMBO = LanguageXmlSettings.getValue("WizardMeasurementTimeCombo");
        //  Update OSC Graph Perform the following steps after Retrieving OSC Graph Data and Displaying dialog
        private readonly string WIZARD_CHECK_WRITE_PARADATAS = LanguageXmlSettings.getValue("WizardCheckWriteParadatas");
        private readonly string COMMON_DIALOG_WARNING_RESTART = LanguageXmlSettings.getValue("commonDialogWarningReStart");
        //  After ObdeLor execution , When comparing parameters before and after , When no difference is found
        private readonly string WIZARD_PARADIFF_FAIL = LanguageXmlSettings.getValue("WizardParadifffail");
        private readonly string COMPARE_NO_DIFFERENCE_DIALOGTEXT = LanguageXmlSettings.getValue("compareNoDifferenceDialogText");
        //  Parameter comparison information caption
        private readonly string WIZARD_PARA_NO_DIFF = LanguageXmlSettings.getValue("WizardParaNodiff");
        //  Query data acquisition system popup when it is saved " .OK.
        private readonly string WIZARD_SAVED_QUERY_DATA = LanguageXmlSettings.getValue(   "WizardSavedQueryData");
        //  Query data acquisition system , pop-up if save fails
        private readonly string WIZARD_SAVED_QUERY_DATA_FAIL = LanguageXmlSettings.getValue(   "WizardSavedQueryDataFail");
        private readonly string COMMON_DIALOG_ERROR_READ_XML = LanguageXmlSettings.getValue("commonDialogErrorReadXml");

        /// <summary>
        /// Most fields from here down to WIZARD_EXPLAIN_TIMEOUT come in pairs: a caption text
        /// followed by a WIZARD_EXPLAIN_ text for the same setting. The keys do not share one
        /// prefix (ObdeLor, NiEAT and Wizard all occur), so each key has to be matched in the
        /// language file on its own.
        /// </summary>
        private readonly string OBDELOR_START_POSITION_SET = LanguageXmlSettings.getValue("ObdeLorStartPositionSet");
        private readonly string WIZARD_EXPLAIN_START_POSITION_SET = LanguageXmlSettings.getValue("WizardExplainStartPositionSet");
        private readonly string OBDELOR_HCPCHECK = LanguageXmlSettings.getValue("NiEATHCPCheck");
        private readonly string WIZARD_EXPLAIN_HCPCHECK = LanguageXmlSettings.getValue("WizardExplainHCPCheck");
        private readonly string OBDELOR_MOTION_START_POSITION = LanguageXmlSettings.getValue("ObdeLorMotionStartPosition");
        private readonly string WIZARD_EXPLAIN_MOTION_START_POSITION = LanguageXmlSettings.getValue("WizardExplainMotionStartPosition");
        private readonly string OBDELOR_START_MOVEMENT_SPEED = LanguageXmlSettings.getValue("ObdeLorStartMovementSpeed");
        private readonly string WIZARD_EXPLAIN_START_MOVEMENT_SPEED = LanguageXmlSettings.getValue("WizardExplainStartMovementSpeed");

        private readonly string OBDELOR_HOMETYPE = LanguageXmlSettings.getValue("ObdeLorHomeType");
        private readonly string WIZARD_EXPLAIN_HOMETYPE = LanguageXmlSettings.getValue("WizardExplainHomeType");
        private readonly string OBDELOR_HOMEMARKER = LanguageXmlSettings.getValue("ObdeLorHomeMarker");
        private readonly string WIZARD_EXPLAIN_HOMEMARKER = LanguageXmlSettings.getValue("WizardExplainHomeMarker");
        private readonly string OBDELOR_HOMEDIRECTION = LanguageXmlSettings.getValue("ObdeLorHomeDirection");
        private readonly string WIZARD_EXPLAIN_HOMEDIRECTION = LanguageXmlSettings.getValue("WizardExplainHomeDirection");
        private readonly string OBDELOR_HOMEACCTIME = LanguageXmlSettings.getValue("ObdeLorHomeAccTime");
        private readonly string WIZARD_EXPLAIN_HOMEACCTIME = LanguageXmlSettings.getValue("WizardExplainHomeAccTime");
        private readonly string OBDELOR_HOMEDECTIME = LanguageXmlSettings.getValue("ObdeLorHomeDecTime");
        private readonly string WIZARD_EXPLAINH_OMEDECTIME = LanguageXmlSettings.getValue("WizardExplainHomeDecTime");
        private readonly string OBDELOR_HOMESPEED = LanguageXmlSettings.getValue("ObdeLorHomeSpeed");
        private readonly string WIZARD_EXPLAIN_HOMESPEED = LanguageXmlSettings.getValue("WizardExplainHomeSpeed");
        private readonly string OBDELOR_HOMECREEPSPEED = LanguageXmlSettings.getValue("ObdeLorHomeCreepSpeed");
        private readonly string WIZARD_EXPLAIN_HOMECREEPSPEED = LanguageXmlSettings.getValue("WizardExplainHomeCreepSpeed");
        private readonly string OBDELOR_HOMECONST = LanguageXmlSettings.getValue("ObdeLorHomeConst");
        private readonly string WIZARD_EXPLAIN_HOMECONST = LanguageXmlSettings.getValue("WizardExplainHomeConst");
        private readonly string OBDELOR_HOMESETDISTANCE = LanguageXmlSettings.getValue("ObdeLorHomeSetDistance");
        private readonly string WIZARD_EXPLAIN_HOMESETDISTANCE = LanguageXmlSettings.getValue("WizardExplainHomeSetDistance");
        private readonly string OBDELOR_DIRECTION = LanguageXmlSettings.getValue("ObdeLorDirection");
        private readonly string WIZARD_EXPLAIN_DIRECTION = LanguageXmlSettings.getValue("WizardExplainDirection");
        /// <summary>
        /// The pairing is not by identical words: the positioning amount is explained by
        /// WizardExplainDistance, and the positioning speed further down by WizardExplainMaxSpeed.
        /// </summary>
        private readonly string OBDELOR_POSITIONING_AMOUNT = LanguageXmlSettings.getValue("ObdeLorPositioningAmount");
        private readonly string WIZARD_EXPLAIN_DISTANCE = LanguageXmlSettings.getValue("WizardExplainDistance");
        private readonly string OBDELOR_POSITIONING_TARGET_TIME = LanguageXmlSettings.getValue("ObdeLorPositioningTargetTime");
        private readonly string WIZARD_EXPLAIN_TARGET_TIME = LanguageXmlSettings.getValue("WizardExplainTargetTime");
        private readonly string OBDELOR_POSITIONING_SETTLING_TIME = LanguageXmlSettings.getValue("ObdeLorPositioningSettlingTime");
        private readonly string WIZARD_EXPLAIN_SETTLING_TIME = LanguageXmlSettings.getValue("WizardExplainSettlingTime");
        private readonly string OBDELOR_STOPPING_TIME = LanguageXmlSettings.getValue("ObdeLorStoppingTime");
        private readonly string WIZARD_EXPLAIN_STOPTIME = LanguageXmlSettings.getValue("WizardExplainStopTime");
        private readonly string OBDELOR_POSITIONING_SPEED = LanguageXmlSettings.getValue("ObdeLorPositioningSpeed");
        private readonly string WIZARD_EXPLAIN_MAXSPEED = LanguageXmlSettings.getValue("WizardExplainMaxSpeed");
        private readonly string WIZARD_POSITION_SIGNAL_SELECT = LanguageXmlSettings.getValue("WizardPositionSignalSelect");
        private readonly string WIZARD_EXPLAIN_POSITION_SIGNAL_SELECT = LanguageXmlSettings.getValue("WizardExplainPositionSignalSelect");
        /// <summary>
        /// This caption has two explanation texts, a plain one and a PNR one, so the pairing here
        /// is one caption to two explanations.
        /// </summary>
        private readonly string WIZARD_POSITIONING_RANGE = LanguageXmlSettings.getValue("WizardPositioningRange");
        private readonly string WIZARD_EXPLAIN_DEVIATION = LanguageXmlSettings.getValue("WizardExplainDeviation");
        private readonly string WIZARD_EXPLAIN_DEVIATION_PNR = LanguageXmlSettings.getValue("WizardExplainDeviationPNR");
        /// <summary>
        /// The caption reads NiEATSLevel and its explanation reads WizardExplainSpc; the two keys
        /// share no common stem.
        /// </summary>
        private readonly string OBDELOR_SLEVEL = LanguageXmlSettings.getValue("NiEATSLevel");
        private readonly string WIZARD_EXPLAIN_SPC = LanguageXmlSettings.getValue("WizardExplainSpc");
        private readonly string OBDELOR_CHECKNUM = LanguageXmlSettings.getValue("ObdeLorCheckNum");
        private readonly string WIZARD_EXPLAIN_CHECKNUM = LanguageXmlSettings.getValue("WizardExplainCheckNum");
        private readonly string OBDELOR_MAXIMUM_TORQUE = LanguageXmlSettings.getValue("ObdeLorMaximumTorque");
        private readonly string WIZARD_EXPLAIN_MAXIMUM_TORQUE = LanguageXmlSettings.getValue("WizardExplainMaximumTorque");
        private readonly string OBDELOR_EXTRA_TORQUE = LanguageXmlSettings.getValue("ObdeLorExtraTorque");
        private readonly string WIZARD_EXPLAIN_EXTRA_TORQUE = LanguageXmlSettings.getValue("WizardExplainExtraTorque");
        private readonly string OBDELOR_CHECK_STOPPER = LanguageXmlSettings.getValue("ObdeLorCheckStopper");
        private readonly string WIZARD_EXPLAIN_STOPPER_CHECK_2 = LanguageXmlSettings.getValue("WizardExplainStopperCheck_2");
        private readonly string WIZARD_INERTIA_ESTIMATE = LanguageXmlSettings.getValue("WizardInertiaEstimate");
        private readonly string WIZARD_EXPLAIN_INERTIA_CHECK = LanguageXmlSettings.getValue("WizardExplainInertiaCheck");
        private readonly string OBDELOR_TIMEOUT = LanguageXmlSettings.getValue("ObdeLorTimeOut");
        private readonly string WIZARD_EXPLAIN_TIMEOUT = LanguageXmlSettings.getValue("WizardExplainTimeOut");
        /// <summary>
        /// The write texts from here on are separate entries: writing, written, and not received
        /// each have their own key.
        /// </summary>
        private readonly string WIZARD_WRITE_PARADATAS = LanguageXmlSettings.getValue("WizardWriteParadatas");
        private readonly string WIZARD_WROTE_PARA = LanguageXmlSettings.getValue("WizardWrotePara");
        private readonly string WIZARD_PARANO_RECEIVE = LanguageXmlSettings.getValue("WizardParaNoReceive");
        private readonly string COMMON_MULTI_FILES_SELECTING_ERROR_MESSAGE = LanguageXmlSettings.getValue("_@_commonMultiFilesSelectingErrorMessage");
        private readonly string COMMON_FILE_SELECT_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonFileSelectErrorMessage");
        private readonly string WIZARD_SPECIAL_PARA_P029 = LanguageXmlSettings.getValue("WizardSpecialParaP029");
        private readonly string WIZARD_WRITE_SPECIAL_PARA = LanguageXmlSettings.getValue("WizardWriteSpecialPara");
        private readonly string WIZARD_SPECIAL_PARA_WRONG = LanguageXmlSettings.getValue("WizardSpecialParaWrong");
        private readonly string WIZARD_SPECIAL_PARA_INVALID = LanguageXmlSettings.getValue("WizardSpecialParaInvalid");
        private readonly string WIZARD_SPECIAL_PARA_CHECK = LanguageXmlSettings.getValue("WizardSpecialParaCheck");
        private readonly string WIZARD_SPECIAL_PARA_L001 = LanguageXmlSettings.getValue("WizardSpecialParaL001");
        private readonly string WIZARD_SPECIAL_PARA_L002 = LanguageXmlSettings.getValue("WizardSpecialParaL002");
        private readonly string WIZARD_SPECIAL_PARA_NOT_WRITE = LanguageXmlSettings.getValue("WizardSpecialParaNotWrite");
        private readonly string COMPARE_RECEIVE_PARAMETER = LanguageXmlSettings.getValue("compareReceiveParameter");

        #endregion
        //NiEATIV Here



        //NiEATⅡ From here
        #region NiEATII Using Text
        //  Parameter Exchange Sequence , Select Operation Amount / Time Determine
        private readonly string[] SETTINGS_XXMCI_FUNCTION = new String[]
        {
                LanguageXmlSettings.getValue("settings.xxmci_function_VA") ,
                LanguageXmlSettings.getValue("settings.xxmci_function_VB") ,
                LanguageXmlSettings.getValue("settings.xxmci_function_VC") ,
                LanguageXmlSettings.getValue("settings.xxmci_function_VD") ,
                LanguageXmlSettings.getValue("settings.xxmci_function_VE")
        };
        /// <summary>
        /// A 5×2 table. Row r holds one of the A to E lists in key order (A_DISC through E_DISC);
        /// column 0 is the P670.1 list and column 1 the P674.1 list. Its five rows match the five
        /// SETTINGS_XXMCI_FUNCTION entries VA to VE above in count and order, so one index from 0
        /// to 4 fits both; 5 or more throws IndexOutOfRangeException.
        /// </summary>
        private readonly string[,] PARAMETER_INPUT_OUTPUT_CANDIDATE = new String[,] 
        {
                {LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P670.1") , LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P674.1")},
                {LanguageXmlSettings.getValue("parameter.B_DISC_candidate_P670.1") ,LanguageXmlSettings.getValue("parameter.B_DISC_candidate_P674.1") } ,
                {LanguageXmlSettings.getValue("parameter.C_DISC_candidate_P670.1") ,LanguageXmlSettings.getValue("parameter.C_DISC_candidate_P674.1") },
                {LanguageXmlSettings.getValue("parameter.D_DISC_candidate_P670.1") ,LanguageXmlSettings.getValue("parameter.D_DISC_candidate_P674.1") },
                {LanguageXmlSettings.getValue("parameter.E_DISC_candidate_P670.1") ,LanguageXmlSettings.getValue("parameter.E_DISC_candidate_P674.1") },
            };

        private readonly string WIZARD_ATFILTER_FIN = LanguageXmlSettings.getValue("WizardATFilterFin");
        private readonly string WIZARD_NOTWRITEPARA = LanguageXmlSettings.getValue("WizardNotWritePara") ;
        private readonly string WIZARD_STATUS14 =  LanguageXmlSettings.getValue("WizardStatus14");
        private readonly string OBDELOR_SELECT_STARTEASY = LanguageXmlSettings.getValue("ObdeLorSelectStartEasy");
        private readonly string OBDELOR_SELECT_IS_OK = LanguageXmlSettings.getValue("ObdeLorSelectIsOK");
        private readonly string OBDELOR_SELECT_STARTALL = LanguageXmlSettings.getValue("ObdeLorSelectStartAll");
        private readonly string WIZARD_PREDICTIVE_RUN = LanguageXmlSettings.getValue("WizardPredictiveRun");
        private readonly string OBDELOR_STARTADJUST = LanguageXmlSettings.getValue("ObdeLorStartAdjust");
        private readonly string WIZARD_ADJUST_EXPLAIN = LanguageXmlSettings.getValue("WizardAdjustExplain");
        private readonly string WIZARD_ADJUST_EXPLAIN_SIMPLE = LanguageXmlSettings.getValue("WizardAdjustExplainSimple");
        private readonly string WIZARD_ADJUST_EXPLAIN_FILTER = LanguageXmlSettings.getValue("WizardAdjustExplainFilter");
        private readonly string WIZARD_ADJUST_EXPLAIN_NIEATPOS = LanguageXmlSettings.getValue("WizardAdjustExplainObdeLorPos");
        private readonly string WIZARD_ADJUST_EXPLAIN_NIEATAIPOS = LanguageXmlSettings.getValue("WizardAdjustExplainNiEATAIPos");
        private readonly string WIZARD_ADJUST_EXPLAIN_PRE = LanguageXmlSettings.getValue("WizardAdjustExplainPre");
        private readonly string WIZARD_ADJUST_EXPLAIN_RESTART = LanguageXmlSettings.getValue("WizardAdjustExplainRestart");
        private readonly string WIZARD_ADJUST_EXPLAIN_HOME = LanguageXmlSettings.getValue("WizardAdjustExplainHome");
        /// <summary>
        /// Both counts are 4. They are readonly instance fields, not const, so after construction
        /// no code can change them, but a constructor of this partial class still could.
        /// </summary>
        private readonly int CommonNotchFilterCount = 4;
        private readonly int GainNoNotchFilterCount = 4;
        /// <summary>
        /// This flag is public and writable from outside, and it starts true. StartAdjust further
        /// down is a separate private field that starts false; nothing in this file keeps the two
        /// in step.
        /// </summary>
        public bool startAdjustflag = true;
        private int reflectflag = 2;
        private readonly string OSC_STOP = LanguageXmlSettings.getValue("oscStop") ;

        /// <summary>
        /// These four lists are created empty with each instance. They are not readonly, so other
        /// code can replace the list objects as well as fill them. CheckParaDevList is created here
        /// before the constructor's last call, MakeCheckParaDevList, runs.
        /// </summary>
        private List<tabselect> AdjustWindows = new List<tabselect>();
        private List<string> CheckParaDevList = new List<string>();
        private List<int> WriteParaindexList = new List<int>();
        private List<int> DiffParaindexList = new List<int>();
        /// <summary>
        /// The status texts are identified only by the number in their key, so the matching message
        /// can only be found by looking up that key in the language file.
        /// </summary>
        private readonly string WIZARD_STATUS25 = LanguageXmlSettings.getValue("WizardStatus25");
        private readonly string WIZARD_STATUS18 = LanguageXmlSettings.getValue("WizardStatus18");
        private readonly string WIZARD_STATUS21 = LanguageXmlSettings.getValue("WizardStatus21");
        private readonly string WIZARD_STATUS04 = LanguageXmlSettings.getValue("WizardStatus04");
        private readonly string MAINTOOLBAR_AUTOADJUSTMENT_TEXTTOOLTIP = LanguageXmlSettings.getValue("mainToolBarAutoAdjustmentTextTooltip");
        private readonly string WIZARD_TRQ_MAY_HIGHALL = LanguageXmlSettings.getValue("WizardTrqMayHighAll");
        private readonly string WIZARD_STATUS20 = LanguageXmlSettings.getValue("WizardStatus20");
        private readonly string WIZARD_ADJUSTGRAPH_FAIL = LanguageXmlSettings.getValue("WizardAdjustGraphfail");
        /// <summary>
        /// The value 300 also starts prePulseUserMaxspeedText_ and PulseUserMaxspeedText_, but
        /// there as the text "300.0". This double is an independent copy; no initializer derives
        /// one from the other.
        /// </summary>
        double PulseSampleMaxrpm = 300;
        private readonly string COMMON_PULSE = LanguageXmlSettings.getValue("commonPulse");
        private readonly string COMMON_FB_PULSE = LanguageXmlSettings.getValue("commonFBPulse");
        /// <summary>
        /// The five frequency arrays each hold six values, so an index from 0 to 5 picks one entry
        /// from each, and 6 or more throws. In every array the values fall from first to last, for
        /// example 26.67 down to 0.64 here and 20.00 down to 0.54 in VDSamplingFreq_soft.
        /// </summary>
        readonly double[] VASamplingFreq_soft = { 26.67, 11.43, 5.33, 2.58, 1.29, 0.64 };
        readonly double[] VDSamplingFreq_soft = { 20.00, 8.89, 4.45, 2.17, 1.07, 0.54 };
        readonly double[] SamplingFreq_hard = { 26.67, 13.34, 6.67, 3.34, 1.67, 0.84 };
        /// <summary>
        /// At every index, each output maximum is below the soft sampling value for the same
        /// letter. For example, at index 0, 20.46 &lt; 26.67 for VA and 16.36 &lt; 20.00 for VD; at
        /// index 5, 0.62 &lt; 0.64 and 0.49 &lt; 0.54.
        /// </summary>
        readonly double[] VAOutputFreq_Max = { 20.46, 10.22, 5.10, 2.54, 1.26, 0.62 };
        readonly double[] VDOutputFreq_Max = { 16.36, 8.17, 4.08, 2.03, 1.00, 0.49 };
        /// <summary>
        /// The eight numbers are not a continuous range (1 to 4, then 7, 8, 11 and 20), so a
        /// Contains test is true only for those exact values; 5, for example, is not in the list.
        /// readonly fixes only the list reference; Add and Remove still change its contents.
        /// </summary>
        readonly List<int> hwEncNo = new List<int> { 1, 2, 3, 4, 7, 8, 11, 20 };
        #endregion
        //NiEATII ここまで

        //---Readonly変数作成ここまで 
        #endregion

        
        //UI and XMLValue 


        //---Window
        public double Top { get; set; } = double.NaN;
        /// <summary>
        /// double.NaN is the unset default of WPF Window.Top and Window.Left, so these start with
        /// no explicit position rather than at 0.
        /// </summary>
        public double Left { get; set; } = double.NaN;

        #region Wizard Set Feild
        /// <summary>
        /// An instance field initializer cannot read instance members, so TITLE has to be a static
        /// or const member for this line to compile.
        /// </summary>
        private string windowTitle_ = TITLE;

       
        private string MotorType = "";
        private String AutoTuningsTextBox_ = "";
        /// <summary>
        /// An initializer cannot read the instance field WIZARD_TUNE_SETTING, so the same key is
        /// looked up a second time. StartTextbox_, UnitTextbox_ and DeviationUnitTextBlock_ below
        /// repeat the keys of OBDELOR_START, COMMON_PULSE and COMMON_FB_PULSE in the same way.
        /// </summary>
        private string WizardTuneSetting_ = LanguageXmlSettings.getValue("WizardTuneSetting");
        /// <summary>
        /// Every bool from here through SettingUnitEnable_ starts true; a flag that no code ever
        /// clears stays true for the object's lifetime.
        /// </summary>
        private bool NextbuttonEnable_ = true;
        private bool BackbuttonEnable_ = true;
        private bool StartVisibility_ = true;
        private bool StartbuttonEnable_ = true;
        private bool ParadiffinibuttonEnable_ = true;
        private bool PredictiveLogbuttonEnable_ = true;
        private bool CheckPositionbuttonEnable_ = true;
        private string StartTextbox_ = LanguageXmlSettings.getValue("ObdeLorStart");
        private bool ClosebuttonEnable_ = true;
        private bool ParadiffiniVisibility_ = true;
        private bool ParadiffbuttonEnable_ = true;
        private bool PredictiveLogVisibility_ = true;
        private bool AdjustGraphbuttonEnable_ = true;
        private bool DataCopybuttonEnable_ = true;
        /// <summary>
        /// The tuning mode starts at AllAdjust until something else assigns it.
        /// </summary>
        private tuneselect SelectedMode_ = tuneselect.AllAdjust;
        private bool SettingUnitEnable_ = true;

        #region Motor Setting Field
        private bool SettingIOEnable_ = true;
        private bool SettingAutotune1Enable_ = true;
        /// <summary>
        /// SettingAutotune1Enable_ and SettingAutotune1EnableUI_ are separate fields that both
        /// start true; setting one leaves the other unchanged.
        /// </summary>
        private bool SettingAutotune1EnableUI_ = true;
        private bool SettingAutotune2Enable_ = true;
        private bool SettingAutotune3Enable_ = true;
        private bool SettingAutotune4Enable_ = true;
        private bool PredictiveDataEnable_ = true;
        private bool PredictiveDataCheckChangeEnable_ = true;
        #endregion
        #region Unit setting field
        /// <summary>
        /// This is a public field, unlike the private backing fields around it, so outside code can
        /// write it directly. A plain field write raises no change notification by itself.
        /// </summary>
        public Boolean MainDropEnable_ = true;
        /// <summary>
        /// Both direction flags start true, and so do UnitUseOneRoundYes_ and UnitUseOneRoundNo_
        /// below; the initializers do not make either pair exclusive.
        /// </summary>
        private bool UnitMotorCCWYes_ = true;
        private bool UnitMotorCWYes_ = true;
        private string UnitTextbox_= LanguageXmlSettings.getValue("commonPulse"); 
        /// <summary>
        /// Each entry value is kept as a string pair: the ...TextBox_ field and a pre... field
        /// starting with the identical text ("0" and "0" here). Comparing the two as strings
        /// therefore shows no change at construction. Changing one default without the other makes
        /// the pair start unequal.
        /// </summary>
        private string machinemoveTextBox_ = "0";
        private string premachinemoveText = "0";
        private string positionrangeTextBox_ = "0";
        private string prepositionrangeText = "0";
        private string positionrangeswitchTextBox_ = "0";
        private string prepositionrangeswitchText = "0";
        /// <summary>
        /// Numerator and denominator both start as "1", so a ratio of the two starts at 1 ÷ 1 = 1,
        /// and the denominator text does not start as "0".
        /// </summary>
        private string numeratorTextBox_ = "1";
        private string prenumeratorText = "1";
        private string denominatorTextBox_ = "1";
        private string predenominatorText = "1";
        private string UnitAboutNetworkTextbox_ = "";
        private bool UnitABSEncoderVisible_ = true;
        private bool UnitUseOneRoundYes_ = true;
        private bool UnitUseOneRoundNo_ = true;
        private string UnitSettingEncoderTextbox_ = "";
        private string UnitMachineMoveTextbox_ = "";



        #endregion
        #region IO Setting Field
        /// <summary>
        /// ObservableCollection raises notifications when Canvas items are added, removed or
        /// cleared, but not when a property inside an existing Canvas changes.
        /// </summary>
        private ObservableCollection<System.Windows.Controls.Canvas> children_ = new ObservableCollection<System.Windows.Controls.Canvas>();
        private bool IOSettingYes_ = true;
        private bool IOinput5Visibility_ = true;
        private bool IOinput6Visibility_ = true;
        private bool IOinput7Visibility_ = true;
        private bool IOinput8Visibility_ = true;
        private bool IOoutput3Visibility_ = true;
        private bool IOoutput4Visibility_ = true;
        /// <summary>
        /// In this group the start movement speed is the only default that is a non-zero whole
        /// number, "10000"; its pre copy repeats that exact text.
        /// </summary>
        private string StartdistanceTextBox_ = "0";
        private string prestartdistanceText = "0";
        private string StartMovementSpeedTextBox_ = "10000";
        private string preStartMovementSpeedText = "10000";


        /// <summary>
        /// The home times are written with one decimal, "500.0", while the move, settling and stop
        /// times below use three, "1.000" and "0.200". The pre copies repeat each format exactly,
        /// so "500.0" and "500" would not compare equal as strings.
        /// </summary>
        private string HomeAccTimeTextBox_ = "500.0";
        private string preHomeAccTimeText = "500.0";

        private string HomeDecTimeTextBox_ = "500.0";
        private string preHomeDecTimeText = "500.0";

        private string HomeSpeedTextBox_ = "0";
        private string preHomeSpeedText = "0";

        private string HomeCreepSpeedTextBox_ = "0";
        private string preHomeCreepSpeedText = "0";

        private string HomeConstTextBox_ = "0";
        private string preHomeConstText = "0";

        private string HomeSetDistanceTextBox_ = "0";
        private string preHomeSetDistanceText = "0";

        private string distanceTextBox_ = "0";
        private string predistanceText = "0";
        private string speedTextBox_ = "0";
        private string prespeedText = "0";
        /// <summary>
        /// RatedspeedTextBox_ has no pre... partner, unlike the distance, speed and time fields on
        /// either side of it.
        /// </summary>
        private string RatedspeedTextBox_ = "0";
        private string movetimeTextBox_ = "1.000";
        private string premovetimeText = "1.000";
        private string settlingtimeTextBox_ = "0.200";
        private string presettlingtimeText = "0.200";
        private string stoptimeTextBox_ = "1.000";
        private string prestoptimeText = "1.000";
        private string speedUnitTextBlock_ = LanguageXmlSettings.getValue("settings.common_unit_pulse_per_s");
        #endregion

        //UC PositionSetting 位置決め設定　ここから

        private double StartEasyTuneHeight_ = double.NaN;
        /// <summary>
        /// Visibility.Collapsed takes no layout space, unlike Hidden. A double.NaN height matches
        /// the WPF default of an unset Height, which gives automatic sizing.
        /// </summary>
        private Visibility StartPositionSetVisibility_ = Visibility.Collapsed;
        private double StartPositionSetHeight_ = double.NaN;
        private Visibility HCPVisibility_ = Visibility.Collapsed;
        /// <summary>
        /// HCPChecked_ starts true even though HCPVisibility_ starts collapsed; the two are
        /// independent fields.
        /// </summary>
        private bool HCPChecked_ = true;

        private Visibility HomeVisibility_ = Visibility.Collapsed;
        private double HomeHeight_ = double.NaN;
        /// <summary>
        /// Status, inertia, positioning time and chattering start as the literal "---", not as an
        /// empty string.
        /// </summary>
        private String StatusTextBlock_ = "---";

        private String InertiaTextBlock_ = "---";

        private String PositioningTimeTextBlock_ = "---";

        private String DeviationChatteringTextBlock_ = "---";

        /// <summary>
        /// The deviation range starts at "10", and its pre copy holds the same "10".
        /// </summary>
        private String DeviationRangeTextBlock_ = "10";
        private string preDeviationRangeText = "10";

        private string DeviationUnitTextBlock_ = LanguageXmlSettings.getValue("commonFBPulse");

        private string EncoderDeviationRangeTextBlock_ = string.Empty;

        private String SshapeLevelTextBlock_ = "5.0";
        private string preSshapeLevelTextBlock = "5.0";

        private String CheckNumTextBlock_ = "2";
        private string preCheckNumText = "2";

        /// <summary>
        /// MaximumTorqueTextBlock_ has no pre partner, while ExtraTorqueTextBlock_ and
        /// TimeOutTextBlock_ below do.
        /// </summary>
        private String MaximumTorqueTextBlock_ = "300.0";

        private String ExtraTorqueTextBlock_ = "10.0";
        private string preExtraTorqueTextBlock = "10.0";

        private String TimeOutTextBlock_ = "5000";
        private string preTimeOutTextBlock = "5000";
        #endregion

        /// <summary>
        /// A new object is created for each instance, so a lock taken on it can only exclude other
        /// threads using the same WizardViewModel, never a second instance.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// The builder starts empty for each instance.
        /// </summary>
        private System.Text.StringBuilder NiEATlog_ = new System.Text.StringBuilder();

        private string StartDistanceRange_ = "";
        private string DistanceRange_ = "";
        private string MaxspeedRange_ = "";
        private string networkstartdistanceTextBox_ = "";
        private string networkstartspeedTextBox_ = "";
        private string networkdistanceTextBox_ = "";
        private string networkdistanceUnitTextBlock_ = "";
        private string networkspeedTextBox_ = "";
        private string networkspeedUnitTextBlock_ = "";
        private bool SelectPN1_ = true;
        private bool StopperCheckChange_ = true;
        private bool StopperCheckYes_ = true;
        /// <summary>
        /// StopperCheck, StopperCheckYes_ and StopperCheckChange_ are three separate fields that
        /// all start true; none is derived from another.
        /// </summary>
        private bool StopperCheck = true;
        private bool InertiaCheckYes_ = true;
        private bool ExplainPanelEnable_ = true;
        private bool GraphUpdateEnable_ = true;
        private string ExplainSettingTitleTextBlock_ = "";
        private string ExplainSettingTextBlock_ = "";
        private bool SettingPanelVisibility_ = true;
        private bool SettingPanelEnable_ = true;
        /// <summary>
        /// DeviationHeight_ is an int starting at 20, while the other heights in this file are
        /// doubles that start as double.NaN or 30.0.
        /// </summary>
        private int DeviationHeight_ = 20;

        #region Positioning Check Method field
       
        /// <summary>
        /// TargetDeviation_ is a public field, and its initializer can read WIZARD_DEVIATION only
        /// if that member is static or const.
        /// </summary>
        public string TargetDeviation_ = WIZARD_DEVIATION;
        /// <summary>
        /// The element type is spelt out in full, although the dw and Wo aliases name the same
        /// namespace.
        /// </summary>
        private ObservableCollection<ZalroRo.DataEditingSoftware.WindowSettings.Wizard.CheckPositiondataset> CheckPositionList_ = new ObservableCollection<ZalroRo.DataEditingSoftware.WindowSettings.Wizard.CheckPositiondataset>();
        #endregion


        #region Finish Position Field
        private String ResultAutotuningTextBox_ = "";
        private string ResultPosTimeTextBox_ = "";
        private string ResultInertiaTextBox_ = "";
        private string ResultInertiaRatioTextBox_ = "";
        private string ResultChatTextBox_ = "";
        private string ResultAveLoadTextBox_ = "";
        private string ResultPeakTorqueTextBox_ = "";
        private string ResultReferenceTextBox_ = "";
        #endregion


        //被っていない変数
        //-UC  PulseSetting
        #region Pulse Setting Field
        private bool WriteParaEnable_ = true;
        /// <summary>
        /// In this group each pre... field comes first, with its current partner directly below it;
        /// numerator and denominator pairs again start at "1", and the sample frequency pair at
        /// "2.000".
        /// </summary>
        private string NetChangeseqText_ = "";
        private string SpecialParafilepath_ = "";
        private bool SpecialEnable_ = true;
        private string prePulseSELNumerator_ = "1";
        private string PulseSELNumerator_ = "1";
        private string prePulseSELDenominator_ = "1";
        private string PulseSELDenominator_ = "1";
        private string prePulseInputsim_ = "1";
        private string PulseInputsim_ = "1";
        private string PulseInputSimresult_ = "";
        private string prePulseSampleFreqText_ = "2.000";
        private string PulseSampleFreqText_ = "2.000";
        private string prePulseUserMaxspeedText_ = "300.0";
        private string PulseUserMaxspeedText_ = "300.0";
        /// <summary>
        /// These two heights start at a fixed 30.0, not at NaN like the positioning heights, so
        /// they have a set size from the start.
        /// </summary>
        private double PulseOutputTypeHeight_ = 30.0;
        private double PulseOutputNumdenHeight_ = 30.0;
        private string prePulseOutNumerator_ = "1";
        private string PulseOutNumerator_ = "1";
        private string prePulseOutDenominator_ = "1";
        private string PulseOutDenominator_ = "1";
        private string PulseOutputSimresult_ = "";
        private string prePulseOutputmove_ = "1";
        private string PulseOutputmove_ = "1";
        private string PulseOutputSimMoveResult_ = "";
        #endregion

        //-UC DataCopy
        #region DataCopy field
        private string datacopyPLSNETText_ = "";
        /// <summary>
        /// All three copy flags start true.
        /// </summary>
        private bool Gain0to1Copied = true;
        private bool Gain0to2Copied = true;
        private bool Gain0to3Copied = true;
        #endregion

        //-UCAdjustGraph内で宣言した変数 AdjustGraph　ここから
        #region AdjustGraph内で宣言した変数 AdjustGraph　ここから
        private string WizardGainDataWrite_ = "";




        #endregion

        //-UC PositionSetting

        //被っていない変数　ここまで


        #region このクラス用変数


        //このクラスで使用される変数

        List<int[]> DatacopyReadGainDatas = new List<int[]>();


        //-リストビュー関係
        ObservableCollection<posdata> ListViewDatas = new ObservableCollection<posdata>();


        //グローバル変数(フラグ等)
        public string ModelNamemainWindow;

        /// <summary>
        /// Public flag that tells whether ObdeLor data can be used.
        /// </summary>
        public bool NiEATdataavailable;

        //-色関係

        bool colordir = true;

        //-その他

        //その他処理用

        bool inistart;
        /// <summary>
        /// inistart above has no initializer and so starts false, while these three first-time
        /// flags start true.
        /// </summary>
        bool ObdeLorFirstOpen = true;
        bool firstread = true;
        bool firstdraw = true;


        /// <summary>
        /// The type is spelt out in full because System.Drawing, also imported, has its own Image
        /// type. With no initializer the list is null until assigned, so reading it before then
        /// throws NullReferenceException.
        /// </summary>
        public List<System.Windows.Controls.Image> booleanState;

        #endregion

        /// <summary>
        /// StartAdjust has no initializer, so it starts false, the opposite of the public
        /// startAdjustflag.
        /// </summary>
        bool StartAdjust;
        /// <summary>
        /// 2000000000 fits in int, whose maximum is 2147483647. Adding more than 147483647 to it in
        /// an unchecked context wraps to a negative number.
        /// </summary>
        int PermitSpeedMax = 2000000000;

        /// <summary>
        /// The singleton is read once in the initializer, before the constructor body runs, and
        /// this field keeps that reference.
        /// </summary>
        GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// nd stays null until the constructor body assigns it, so it is unusable in any field
        /// initializer.
        /// </summary>
        ObdeLorData nd;

        bool RLDataNeed = true;


        #region NiEATwindow Public Flied
        //-I/O設定






        //-送受信処理 
        ZalroRo.Application.Usb.Usb usb;
        #endregion

        //-コンストラクタ
        public WizardViewModel()
        {
            // CreateInstance runs on every construction, before Instance is read, so nd receives
            // whatever instance exists after that call.
            ObdeLorData.CreateInstance();
            nd = ObdeLorData.Instance;
            // A new double array starts with all 20 entries at 0, so valid indexes are 0 to 19.
            AdjustWindowsVisibility = new double[20];
            // All eight I/O arrays share the length 16, so one index addresses the same
            // signal's text, number, negative flag and enable flag. Any change to that length has
            // to apply to all eight together.
            IOinputInitial = new String[16];
            IOinputSignalNum = new int[16];
            IOinputNegative = new bool[16];
            IOinputNegativeEnable = new bool[16];
            IOoutputInitial = new String[16];
            IOoutputSignalNum = new int[16];
            IOoutputNegative = new bool[16];
            IOoutputNegativeEnable = new bool[16];
            //**** 自己診断モードの回数 ****
            usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
            // This runs on every construction, so creating a WizardViewModel always performs this
            // count-up on the shared Usb object.
            usb.SelfDiagnosisCountUp();
            // These splits can run here because the field initializers have already loaded every
            // text, and they run before the two calls at the end of the constructor.
            StartPositionSetText = OBDELOR_START_POSITION_CANDIDATE.Split('|');
            operationDirectionText = TEST_OPERATION_DIRECTION_CANDIDATE.Split('|');
            HomeTypeText = PARAMETER_A_DISC_CANDIDATE_P477_0.Split('|');
            HomeMarkerText = PARAMETER_A_DISC_CANDIDATE_P478_1.Split('|');//P478.1
            HomeDirectionText = PARAMETER_A_DISC_CANDIDATE_P478_4.Split('|');
            PulseInputTypeText = PARAMETER_A_DISC_CANDIDATE_P470_1.Split('|');
            PulseDirectionText = PARAMETER_A_DISC_CANDIDATE_P470_2.Split('|');
            PulseOutputTypeText = WIZARD_PULSE_OUTPUT_SELECTION.Split('|');

            // The scale and time combo texts are split like the candidate lists; each option count
            // is again the number of '|' plus one.
            scaleswitch = WIZARD_MEASUREMENT_SCALE_COMBO.Split('|');

            timeswitch = WIZARD_MEASUREMENTTIME_COMBO.Split('|');


            // These three arrays keep every piece of the range texts, while the lines below use
            // only the first three.
            startRangesplit = START_DISTANCE_RANGE.Split('|');
            distanceRangesplit = DISTANCE_RANGE.Split('|');
            SpeedRangesplit = MAXSPEED_RANGE.Split('|');

            // The first three pieces are joined without any separator, so "a|b|c" becomes "abc". A
            // fourth piece or more is dropped, and fewer than three pieces throws
            // IndexOutOfRangeException from the constructor.
            StartDistanceRange = startRangesplit[0] + startRangesplit[1] + startRangesplit[2];
            DistanceRange = distanceRangesplit[0] + distanceRangesplit[1] + distanceRangesplit[2];
            MaxspeedRange = SpeedRangesplit[0] + SpeedRangesplit[1] + SpeedRangesplit[2];

            // ListViewDatas is an ObservableCollection, which raises notifications when items are
            // added, removed or cleared.
            ListViewDataContext = ListViewDatas;

            // These two calls come last, so they see nd, usb, every split option array and the
            // three range texts already assigned.
            CheckSwitchSelect();
            MakeCheckParaDevList();
        }

    }
}
