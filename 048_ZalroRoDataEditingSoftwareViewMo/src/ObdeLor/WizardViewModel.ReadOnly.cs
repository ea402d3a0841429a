/*
 * Holds the wizard's fixed values and working fields. These include number formats, file-name and
 * log suffixes, device addresses for drive parameters and NiEAT result data, input limits, cached
 * parameter reads, and the backing fields for commands and child-window requests. Parameter
 * addresses follow R 5000 + 2 × parameter number, and C parameters 2 × number, so neighbouring
 * parameters sit two words apart. A few members act at run time: CreateInstance reports whether
 * the wizard already existed, ReceiveDeviceCommandSettingUnit reads the command unit from D946,
 * and SetWindowTopLeft places child windows modelessly over the wizard.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using OpenNewWindowNotification = ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// WizardView用ViewModel：定数と変数（ReadOnly.cs）
    /// </summary>
    public partial class WizardViewModel
    {
        #region 定数
        // 数値の書式
        private readonly string F0 = "f0", F1 = "f1", F2 = "f2", F3 = "f3";
        private readonly string NEW_LINE = Environment.NewLine;
        private readonly string SOFTWARE_NAME = LanguageXmlSettings.SOFTWARE_NAME;
        /// <summary>
        /// A sortable stamp running from year to seconds, with an underscore between the date part
        /// and the time part.
        /// </summary>
        private const string DATE_TIME = "yyyyMMdd_HHmmss";
        private const string WIZARD = "_Wizard";
        private const string ZipExtension = ".zip";
        private const string CURRENT_DIRECTORY = "currentdirectory";
        // ログの末尾
        private const string USBERROR = "_USB_ERROR";
        private const string ERROR = "_Error";
        private const string DISC = "DISC";
        private const string LINER = "LINER";
        // データコピー設定ファイルの要素名
        private const string DATAGAINCOPY = "DataCopy_Gain";
        // パラメータのhidden属性：キー項目、非表示
        private const string ParameterKey = "1";
        private const string ParameterHyde = "128";
        /// <summary>
        /// MEM is shorthand for AccessFollow; ReceiveDeviceCommandSettingUnit below uses
        /// AccessForce instead.
        /// </summary>
        private const Usb.AccessModeCheck MEM = Usb.AccessModeCheck.AccessFollow;
        private const int INT_0 = 0, INT_1 = 1, INT_2 = 2;
        private const int VALEU_0 = 0, VALEU_1 = 1, VALEU_2 = 2, VALEU_10 = 10, VALEU_13 = 13, VALEU_19999 = 19999;
        private const int RANGE_MIN_0 = 0, RANGE_0 = 0, RANGE_1 = 1, RANGE_2 = 2, RANGE_3 = 3;
        // 予兆データ（R11000から50語ずつ）の中の位置：ObdeLorPredictiveHistoryViewModelと同じ
        private const int PredictDevicenum = 11000;
        /// <summary>
        /// Offsets inside one 50-word record. With records starting at R11000, the second record
        /// begins at R11050, so its setrslt field sits at R11090.
        /// </summary>
        private const int setnch4 = 14, setUred = 16, setVred = 18, setUind = 22, setVind = 24, setWind = 26, setdirS = 28;
        private const int setTStm = 32, setstop = 34, setmspd = 36, setinps = 38, setrslt = 40, settmp1 = 42;
        // P478の桁（4桁目：原点方向）、S字時間の上限
        private const int ScurveMax = 10000;
        private const int P210default = 1000;
        // 加減速時間の上限（99999.9ms、0.1ms単位）
        private const int AccDecMax = 999999;
        private const int CheckNumMAX = 360;
        private const int TimeOutMAX = 99999;
        private const double stoptimeMIN = 0.0, movetimeMIN = 0.1;
        private readonly double PulseSampleFreqMIN = 0.001, PulseSampleFreqMAX = 9999.999;
        private readonly double PulseUserMaxspeedMIN = 0.1, PulseUserMaxspeedMAX = 9999.9;
        private readonly double PulseOutputmoveMIN = -99999999, PulseOutputmoveMAX = 99999999;
        // シリアル番号
        private const int HighSerialDevicenum = 14200, LowSerialDevicenum = 14202;
        // パラメータのデバイス番号（R、5000 + 2 × パラメータ番号）
        private readonly int P081Devicenum = 5162, P170Devicenum = 5340, P471Devicenum = 5942, P472Devicenum = 5944;
        /// <summary>
        /// Worked example of the address rule: P478 gives 5000 + 2 × 478 = 5956.
        /// </summary>
        private readonly int P477Devicenum = 5954, P478Devicenum = 5956, P482Devicenum = 5964, P483Devicenum = 5966, P484Devicenum = 5968;
        /// <summary>
        /// P661 gives 5000 + 2 × 661 = 6322.
        /// </summary>
        private readonly int P661Devicenum = 6322;
        // Cパラメータのデバイス番号（2 × パラメータ番号）：ゲイン群の間隔（C030）など
        private readonly int C030Devicenum = 60, C031Devicenum = 62, C107Devicenum = 214;
        // RL同調結果・総通電時間・出力信号（NiEAT調整パラメータR1202～R1220に続く番地）
        private const int TotalTimeDevicenum = 1222, URDevicenum = 1224, VRDevicenum = 1226, WRDevicenum = 1228;
        /// <summary>
        /// The six results from URDevicenum to WLDevicenum run 1224 to 1234 in steps of two, and
        /// RLEndDevicenum follows at 1236.
        /// </summary>
        private const int ULDevicenum = 1230, VLDevicenum = 1232, WLDevicenum = 1234, RLEndDevicenum = 1236;
        /// <summary>
        /// HCPbit is a one-bit mask for the lowest bit.
        /// </summary>
        private const int OutPutDevicenum = 1238, HCPbit = 0x01;
        /// <summary>
        /// P670 to P677 are consecutive parameters, so their addresses step by two from 5000 + 2 ×
        /// 670 = 6340 up to 6354.
        /// </summary>
        private readonly int P670Devicenum = 6340, P671Devicenum = 6342, P672Devicenum = 6344, P673Devicenum = 6346;
        private readonly int P674Devicenum = 6348, P675Devicenum = 6350, P676Devicenum = 6352, P677Devicenum = 6354;
        // 調整前後で比べるパラメータ（データグリッドのDeviceNo）
        private readonly string P179Device = "R5358", P180Device = "R5360", P211Device = "R5422", P214Device = "R5428", P215Device = "R5430";
        /// <summary>
        /// These strings use the same rule with an "R" prefix, e.g. P219 gives "R5438".
        /// </summary>
        private readonly string P217Device = "R5434", P219Device = "R5438", P220Device = "R5440", P222Device = "R5444", P225Device = "R5450";
        private readonly string P226Device = "R5452", P229Device = "R5458", P231Device = "R5462", P232Device = "R5464", P233Device = "R5466";
        private readonly string P330Device = "R5660", P331Device = "R5662", P332Device = "R5664", P333Device = "R5666", P334Device = "R5668";
        /// <summary>
        /// P823 gives R + (5000 + 2 × 823) = "R6646".
        /// </summary>
        private readonly string P342Device = "R5684", P609Device = "R6218", P610Device = "R6220", P823Device = "R6646";
        #endregion

        #region 変数
        private switchtype SwitchType;
        private ParameterSettingWindow paramsWin;
        private WizardNiEATAI ObdeLor_AI_Instance;
        private int ReadP080, ReadP081, ReadP170, ReadP231, ReadP470, ReadP471, ReadP472, ReadP477, ReadP478;
        private int ReadP482, ReadP483, ReadP484, ReadP653, ReadP661, ReadP161_2;
        private int ReadP670, ReadP671, ReadP672, ReadP673, ReadP674, ReadP675, ReadP676, ReadP677;
        private int SaveDevice = -1;
        private int AccelerationTime, ScurveTime;
        private double pMaxttrq, mMaxttrq, currentInertia, FBpulsetoPulse;
        private bool HWEncoder, NiEATAIDone, SMTflag;
        private string[] startRangesplit;

        private bool SelectPNR1_, InertiaCheckNo_, DrawPanelEnable_, EncoderDeviationRangeVisibility_, ResultEndSMTVisibility_, SettingAutotune5Enable_;
        private bool AveLoadColor_, AveOverLoadColor_, PeakTorqueColor_, UsePeakTorqueColor_;
        private int spdIndex_, trqIndex_, devIndex_, timeIndex_, HomeTypeIndex_, HomeMarkerIndex_, HomeDirectionIndex_, StartPositionIndex_;
        private double EncoderDeviationHeight_;
        private string WizardSELDataWrite_, WizardPLSNETDataWrite_;

        private DelegateCommand ButtonOpenSMTCommand_, ButtonParadiffiniCommand_, ButtonPredictiveLogCommand_, ButtonCheckPositionCommand_, ButtonCollisionStopCommand_;
        private DelegateCommand SelectNiEATAICommand_, SelectObdeLorCommand_, SelectSimpleCommand_;
        private DelegateCommand GotFocusStartPositionCommand_, GotFocusHCPCheckCommand_, GotFocusMotionStartPositionCommand_, LostFocusMotionStartPositionCommand_;
        private DelegateCommand GotFocusStartMovementSpeedTextCommand_, LostFocusStartMovementSpeedCommand_, GotFocusHomeTypeCommand_, GotFocusHomeMarkerCommand_, GotFocusHomeDirectionCommand_;
        private DelegateCommand GotFocusHomeAccTimeCommand_, LostFocusHomeAccTimeCommand_, GotFocusHomeDecTimeCommand_, LostFocusHomeDecTimeCommand_;
        private DelegateCommand GotFocusHomeSpeedCommand_, LostFocusHomeSpeedCommand_, GotFocusHomeCreepSpeedCommand_, LostFocusHomeCreepSpeedCommand_;
        private DelegateCommand GotFocusHomeConstCommand_, LostFocusHomeConstCommand_, GotFocusHomeSetDistanceCommand_, LostFocusHomeSetDistanceCommand_;
        private DelegateCommand GotFocusSelectPosSignalCommand_, GotFocusCheckNumCommand_, LostFocusCheckNumCommand_, GotFocusMaximumTorqueCommand_;
        private DelegateCommand GotFocusExtraTorqueCommand_, LostFocusExtraTorqueCommand_, GotFocusInertiaCheckCommand_, GotFocusTimeOutCommand_, LostFocusTimeOutCommand_;

        private InteractionRequest<OpenNewWindowNotification> openSMTRequest_, openSelectWindowRequest_, openPredictiveWindowRequest_;
        private InteractionRequest<OpenNewWindowNotification> openPredictiveHistoryWindowRequest_, openCheckPositionWindowRequest_, openCollisionStopWindowRequest_;
        #endregion

        /// <summary>
        /// ウィザード画面のタブ番号
        /// </summary>
        private enum WizardTabNumber
        {
            /// <summary>
            /// The values are taken from tabselect, so casting either enum to int gives the same
            /// tab number.
            /// </summary>
            TabItemNiEATTU = (int)tabselect.ObdeLorSetting,
            TabItemNiEATAI = (int)tabselect.NiEATAISetting,
        }

        /// <summary>
        /// インスタンスを生成する（isCreated：既に生成されていたか）
        /// </summary>
        public static WizardViewModel CreateInstance(out bool isCreated)
        {
            // isCreated is read before the parameterless CreateInstance runs, so it reports
            // whether an instance existed before this call.
            isCreated = instance_ != null;
            return CreateInstance();
        }

        /// <summary>
        /// 位置決め波形の表示
        /// </summary>
        public bool PositioningGraphView
        {
            get { return PositioningGraphView_; }
            set
            {
                PositioningGraphView_ = value;
                // The inverse field is kept as the exact negation, so views bound to either value
                // never show both states at once.
                PositioningGraphViewInv_ = !value;
                RaisePropertyChanged(() => PositioningGraphView);
            }
        }

        /// <summary>
        /// 指令単位を受信する（設定単位D946の3桁目の精度）
        /// </summary>
        public void ReceiveDeviceCommandSettingUnit()
        {
            // D946 is read with AccessForce, and the value of its third digit selects the command
            // unit.
            commandUnit = GetSpecifiedDigitValue(usb.ReadLongData(Usb.DeviceTypes.DeviceD, 946, Usb.AccessModeCheck.AccessForce), 3, 3);
            string precision;
            GlobalVariableSet.Instance.GetCommonPrecision(commandUnit, out precision);
            // For example, a precision of "0.01" gives CommandUnit 0.01 and CommandUnitInv 100. If
            // the parse fails, CommandUnit becomes 0 and the guard below sets the inverse to 0
            // instead of dividing by zero.
            double.TryParse(precision, out CommandUnit);
            CommandUnitInv = CommandUnit == 0 ? 0 : Math.Round(1.0 / CommandUnit);
        }

        /// <summary>
        /// 子画面をウィザード画面の位置に開く
        /// </summary>
        private void SetWindowTopLeft(OpenNewWindowNotification notification, double top, double left, bool atWizard)
        {
            // Child windows always open modeless, so the wizard stays usable.
            notification.IsModeless = true;
            // The position is copied only when the child should open at the wizard and both
            // coordinates are real numbers; otherwise the notification keeps its own Top and Left.
            if (atWizard && !double.IsNaN(top) && !double.IsNaN(left))
            {
                notification.Top = top;
                notification.Left = left;
            }
        }
    }
}
