/*
 * Holds process-wide state for the adjustment run in one lazily created object: the current step,
 * the selection, the parameter-save status, text for UI fields, save flags and positioning rows.
 * The step and pStatus enums define the states, and many of their members are aliases that share
 * one value, so a comparison matches either name. CreateInstance must be called before Instance
 * returns anything but null. NiEATstepMatch and ParaStatusMatch let a caller that checks
 * repeatedly tell whether a value changed since its last check. The class also builds the per-run
 * log folder under the user's application data folder, zips or deletes it, and formats executable
 * and OS information.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Globalization;
using System.Net.NetworkInformation;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data
{
    public class ObdeLorData
    {
		/// <summary>
		/// Stored as Int16 and numbered from 0 in declaration order. Because aliases share values,
		/// converting a value to text may give any one of its names, and this affects what the
		/// NiEATstep setter prints.
		/// </summary>
		public enum step : Int16
        {
			Stopping,           // 停止中
			Mode1Start,
			Mode1step2,
			Mode1step2fin,
			Mode2Start,         // 予備
			Mode3Start,
			Mode3step2,
			Mode3step2fin,
			Mode3step3standby,
			Mode3step3Check,    // 原点復帰確認
			Mode3step3,         // モータON
			Mode3step3Ready,    // SetInertiaID
			Mode3step3fin,      // 完了
			Mode4Start,         // 予備
			Mode5Start,         // NiEAT全部
			Mode5step2,         // パラメータ取得
			Mode5step2fin,      // 取得終了
			Mode5step3standby,  // ホーム中
			Mode5step3Check,    // 原点復帰確認
			Mode5step3,         // モータON
			Mode5step3Ready,    // SetInertiaID
			Mode5step3fin,
			Mode5step4Ready,    // セ定
			Mode5step4,         // 判定フィルタ実行
			Mode5step4fin,
			Mode6Start,         // 判定
			Mode6step2,
			Mode6step2fin,
			Mode6step3standby,
			Mode6step3Check,    // 原点復帰確認
			Mode6step3,         // モータON
			Mode6step3Ready,    // NiEATcommonSetzero
			Mode6step3fin,
			Mode6step4,
			Mode6step4fin,
			/// <summary>
			/// 35 is the same number this member would get from its position, so the members after
			/// it continue from 36 (SweepFR = 36).
			/// </summary>
			Interrupt = 35,     // 途中終了
			// Steps of the ObdeLor wizard and its window: runs per mode, the OSC test, parameter save.
			SweepFR, FrequencyResponse, Positioning, ObdeLor, AdvancedTuning, NiEATRL, AutoFrequencyResponse, NiEATAI, AutoNiEATAI,
			ObdeLorNiEATAIRL, PositioningNiEATAIRL, NiEATAIPositioning, AI2_Run, AI3_Run, AI4_Run, X_start, Osc_outc, setTStm, setVind,
			setstop, setKai, setWind, step3MeasurementInProgress, step3Measurement2InProgress, setVredInProgress,
			RESON_RECEIVED, PARAMETER_RECEIVED, SAVE_PARAMETER, USB_DISCONNECTED,
			// Steps the auto adjustment window sets and reads: an FR measurement requested (Receptance, OpenLoopRec) and finished, and the stop of the auto FR measurement (fftStop, autoTuneStop).
			Receptance, OpenLoopRec, FrequencyResponseFinish, fftStop, autoTuneStop,
			// Steps of the auto adjustment window: a sweep run that asks for an open-loop FR measurement (OpenLoop), the wizard ending it itself, and the wait for / end of the close.
			OpenLoop, ObdeLorOwnFinish, FinishWait, Finish,
			WelcomePage, StartPositionTest, BACK, END_UPDATE, PhotoStep, TimeOverStopStep, UserAdjustStep, Flow78, Start,
			step3MeasurementReady, step3Measurement2Ready, setVred,
			// 調整の中止（WizardStatus20）：ウィザードの中断（finished）を自動調整画面（HardwareEndInterrupt）と自動周波数応答画面（ObdeLorAbortReq）が読む
			HardwareEndInterrupt, finished = HardwareEndInterrupt, ObdeLorAbortReq = HardwareEndInterrupt,
			// 自動周波数応答画面の測定失敗
			step13,
			// 自動調整画面が要求した周波数応答測定（FreqRes、AllEstimate）とその完了（FreqMainpas、DisturbInhibitCheckResponse）の、自動周波数応答画面での呼び名
			FreqRes = Receptance, AllEstimate = OpenLoopRec, FreqMainpas = FrequencyResponseFinish, DisturbInhibitCheckResponse = FrequencyResponseFinish,
			// ウィザードの ObdeLor 調整実行中の、自動周波数応答画面での呼び名
			ObdeLorRunningMain = ObdeLor,
			// ウィザードの sweep・FR 一体調整（スイープ後に周波数応答測定）の、自動調整画面での呼び名
			AutoAdjust = SweepFR,
			// 停止中（0）と USB 切断の、ウィザード、自動調整画面、OSC テスト画面での呼び名
			NoStep = Stopping, NONE = Stopping, before = Stopping, Idle = Stopping, Wait = Stopping, Usberrorreturn = USB_DISCONNECTED,
        }

        #region ========================================================

        public enum Select
        {
            None,
            ObdeLor_All,
            ObdeLor_Filter,
            ObdeLor_Position,
            ObdeLor_AI_All,
            ObdeLor_AI_Pre,
            ObdeLor_AI_Only
            // Selections the wizard counts.
            , Sweep_FrequencyResponse, FrequencyResponse, Positioning, ObdeLor, ObdeLor_AI, Auto
        }

        /// <summary>
        /// Aliases compare equal to their targets: waiting, readStart and START all equal
        /// SaveRequest (1), so ParaStatusMatch sees no change when one of them is replaced by
        /// another.
        /// </summary>
        public enum pStatus
        {
            None,
            SaveRequest,
            Receiving,
            Saving,
            Error,
            Done
            , checkStatus, PARAMETER_RECEIVING, PARAMETER_RECEIVED
            // パラメータ読み込みの要求、完了、失敗の、ウィザード（waiting、readStart、ended、done、interrupted）とその画面（START、PARAMETER_OK、FILE_OUTPUT_ERROR）での呼び名
            , before = None, START = SaveRequest, waiting = SaveRequest, readStart = SaveRequest, PARAMETER_OK = Done, ended = Done, done = Done
            , FILE_OUTPUT_ERROR = Error, interrupted = Error
        }

        #endregion
        #region	    ========================================================


        private const bool RELEASE_DATAFOLDER = true;

        private static ObdeLorData instance_;

        /// <summary>
        /// Returns null until CreateInstance has run, and again after DestroyInstance.
        /// </summary>
        public static ObdeLorData Instance
        {
            get
            {
                return instance_;
            }
        }

        /// <summary>
        /// A repeated call keeps the existing object and its state; only the first call, or the
        /// first call after DestroyInstance, makes a fresh one.
        /// </summary>
        public static void CreateInstance()
        {
            if (instance_ == null)
            {
                instance_ = new ObdeLorData();
            }
        }

        /// <summary>
        /// Only the static reference is cleared; callers that kept the old object still see its
        /// values.
        /// </summary>
        public static void DestroyInstance()
        {
            instance_ = null;
        }

        #endregion

        /// <summary>
        /// Set as a side effect of reading GetLogDirectory and read only by LogDirectoryFileDelete.
        /// </summary>
        public string LogDeleteFolderName { private get; set; }

        /// <summary>
        /// Caches the base log path, which ends with a separator because the date folder name is
        /// appended directly to it; setting it from outside skips the path computation.
        /// </summary>
        public string LogBaseFolderName { private get; set; }

        /// <summary>
        /// A null or empty value makes the next GetLogDirectory read create a new timestamp folder
        /// name.
        /// </summary>
        public string LogDateFolderName { get; set; }

        /// <summary>
        /// The first read builds ApplicationData\company\description\version\Log\ and caches it;
        /// each read appends LogDateFolderName, so the result has no trailing separator.
        /// </summary>
        public string GetLogDirectory
        {
            get {
                string ret;
                if (LogBaseFolderName == null) {
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // Uses the assembly that contains this class, whereas GetExeVersion reads the
                    // entry assembly.
                    var ver = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    // The company name has "Ltd." changed to "Ltd", and the description has "Data"
                    // replaced by another word, before either is used as a folder name.
                    string comp = ver.CompanyName.Replace("Ltd.", "Ltd");
                    string file = ver.FileDescription.Replace("Data", "SolviNex");
                    string Ver = ver.FileVersion;
                    // The delete target stops at the description folder, one level above the
                    // version folder and its Log subfolder.
                    LogDeleteFolderName = ret + Path.DirectorySeparatorChar +  comp + Path.DirectorySeparatorChar + file;
                    ret = ret + Path.DirectorySeparatorChar +  comp + Path.DirectorySeparatorChar + file + Path.DirectorySeparatorChar + Ver;
                    ret = ret + Path.DirectorySeparatorChar + @"Log" + Path.DirectorySeparatorChar;
                    LogBaseFolderName = ret;
                }
                else {
                    ret = LogBaseFolderName;
                }

                // The timestamp is fixed at the first read, so later reads in the same run return
                // the same folder, e.g. format yyyyMMdd_HHmmss gives a 15-character name.
                if (string.IsNullOrEmpty(LogDateFolderName))
                {
                    LogDateFolderName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                }
                ret += LogDateFolderName;

                return ret;
            }
        }

        private step NiEATstep_;
        /// <summary>
        /// Current step of the run; the setter writes every stored value to the console.
        /// </summary>
        public step NiEATstep
        {
            get { return NiEATstep_; }

            set
            {
                // A repeated assignment of Interrupt is dropped and not printed; any other value,
                // even a repeat, is stored and printed again.
                if (value == step.Interrupt && value == NiEATstep_) return;
                NiEATstep_ = value;
                Console.WriteLine(value);
            }
        }

        /// <summary>
        /// Only NiEATstepMatch updates this field; the setter leaves it alone.
        /// </summary>
        step OldNiEATstep_;
        public Select ObdeLorSelect { get; set; }

        public int PredictiveSaveRequest { get; set; }

        public int GainNum { get; set; }

        public int DirectionIndex { get; set; }

        public bool OscAutoSave { get; set; }

        public bool StopperCheck { get; set; }

        public bool Shortadjust { get; set; }

        public bool DeviationSelectPNR1 {get;set; }

        public int AllowCycleLoadTextBlock { get; set; }

        public double MotorMaxCurrent { get; set; }

        public int AccumEncoderPulse { get; set; }

        #region EXE.Info preparation
        /// <summary>
        /// Static auto-property initializers run once, when the class is first used, so these
        /// values are read a single time per process.
        /// </summary>
        private class EnvInfo
        {
            // os information
            public static string os_version { get; } = Environment.OSVersion.VersionString;
            public static string os_product_name { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            public static string os_edition_id { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "EditionID");
            public static string os_culture { get; } = CultureInfo.CurrentUICulture.Name;
            public static string os_release { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");
            public static string os_build { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
            public static string os_bit { get; } = Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit";
            public static string process_bit { get; } = Environment.Is64BitProcess ? "64 bit" : "32 bit";
            public static string framework_version { get; } = Environment.Version.ToString();
            public static string registry_framework_version { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Version");
            public static string registry_framework_release { get; } = getRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release");

            private static string getRegistryValue(string keyname, string valuename)
            {
                // When the named value is absent, the default "" is converted and returned.
                return Registry.GetValue(keyname, valuename, "").ToString();
            }
        }
        public string GetExeVersion 
        {
            get {
                var v = Assembly.GetEntryAssembly().GetName().Version;
                return $"Version {v.Major}.{v.Minor}.{v.Build}.{v.Revision}";
            } 
        }

        public string GetOsInfo
        {
            get {
                // The first entry starts the text; each later entry follows a newline and three
                // tabs so that the block lines up when it is written indented in a log.
                return $"os_version:{EnvInfo.os_version}\n" +
                    $"\t\t\tos_product_name:{EnvInfo.os_product_name}\n" +
                    $"\t\t\tos_edition_id:{EnvInfo.os_edition_id}\n" +
                    $"\t\t\tos_calture:{EnvInfo.os_culture}\n" +
                    $"\t\t\tos_release:{EnvInfo.os_release}\n" +
                    $"\t\t\tos_build:{EnvInfo.os_build}\n" +
                    $"\t\t\tos_bit:{EnvInfo.os_bit}\n" +
                    $"\t\t\tprocess_bit:{EnvInfo.process_bit}\n" +
                    $"\t\t\tframework_version:{EnvInfo.framework_version}\n" +
                    $"\t\t\tregistry_framework_version:{EnvInfo.registry_framework_version}\n" +
                    $"\t\t\tregistry_framework_release:{EnvInfo.registry_framework_release}" ;
            }
        }
        #endregion

        public string rInertiaValue { get; set; } = "0";


        public bool checkcontinue { get; set; }
        
        /// <summary>
        /// 判定フィルタの単独⇒可変なし
        /// </summary>
        public bool onlyFilter { get; set; }
        /// <summary>ウィザードから動かす画面を隠して閉じる段階（1より大きいと自動で閉じ、3より大きいと最小化して隠す）</summary>
        public int HideAndClose { get; set; }
        public string distanceTextBox { get; set; } = "";

        public string speedTextBox { get; set; } = "";

        public string movetimeTextBox { get; set; } = "";

        public string settlingtimeTextBox { get; set; } = "";

        public string settlingtime { get; set; } = "";

        public string stoptimeTextBox { get; set; } = "";

        public string distanceUnitTextBlock { get; set; } = "";

        public string speedUnitTextBlock { get; set; } = "";

        public bool InertiaIdentify { get; set; } = true;

        public bool usbError { get; set; }

        public string StatusTextBlock { get; set; } = "---";

        public string LoadTextBlock { get; set; } = "---";

        public string PeakTrqTextBlock { get; set; } = "---";

        public string InertiaTextBlock { get; set; } = "---";

        public string PositioningTimeTextBlock { get; set; } = "---";

        public string DeviationChatteringTextBlock { get; set; } = "---";

        public string DeviationRangeTextBlock { get; set; } = "10";

        public string ATlvlTextBlock { get; set; } = "---";

        /// <summary>
        /// OscTest takes half the allowed width as its resonance limit (10, its own default) and ten
        /// times the allowed load as its Load_Max (1000, as settings.xxopt gives it).
        /// </summary>
        public string AllowWidthTextBlock { get; set; } = "20";

        public string AllowLoadTextBlock { get; set; } = "100";

        public string SLevelTextBlock { get; set; } = "1";

        public string StartPosTextBlock { get; set; } = "---";

        /// <summary>
        /// These limits are kept as text and must be parsed by whoever reads them.
        /// </summary>
        public string CompleteCheckTimeText { get; set; } = "20";

        public string TimeOutText { get; set; } = "3000";

        public string CompleteCountText { get; set; } = "5";

        /// <summary>
        /// Starts as an empty list, so it is not null unless something assigns null.
        /// </summary>
        public List<posdata> PosDataList { get; set; } = new List<posdata>();

        /// <summary>
        /// All four save flags start true, so nothing counts as unsaved until a measurement clears
        /// one of them.
        /// </summary>
        public bool SweepSaved { get; set; } = true;

        public bool FreqSaved { get; set; } = true;

        public bool OscSaved { get; set; } = true;

        public bool AISaved { get; set; } = true;

        public string InertiaSelect { get; set; } = "---";

        public class posdata
        {
            public int No { get; set; }

            public int atlv { get; set; }

            public string time { get; set; }

            public string chat { get; set; }

            public string ptrq { get; set; }

            public string ntrq { get; set; }

            public Double Sint { get; set; }

            public Double Pgin { get; set; }
        }
        public int adjustCountLimit { get; set; }
        public int GainLimit { get; set; }

        public int TorqueFilterSelect { get; set; }
        /// <summary>
        /// Both arrays stay null until assigned; readers that index them need an assignment first.
        /// </summary>
        public int[] NotchSelect { get; set; }
        public int NotchGain0Select { get; set; }
        public bool[] NotchClearflag { get; set; }
        public bool Gain0NotchClear { get; set; }

        public bool SelectCancel { get; set; } = false;

        public bool RLsaveflag { get; set; } = false;

        public bool Homeflag { get; set; } = false;
        public bool HomeRestartflag { get; set; } = false;

        public bool Chatdrawflag { get; set; }


		/// <summary>
		/// Gain0データ/log/中のフォルダーを「log」フォルダーにZIP圧縮する
		/// </summary>
		/// <param name="orgDirectoryDelete">圧縮元フォルダーを圧縮後に削除する場合はtrue</param>
		/// <param name="password">暗号化する場合はtrue</param>
		public bool LogDirectoryToZip(bool orgDirectoryDelete = false, bool password = false)
		{
			// Both arguments read GetLogDirectory; the first read fixes the timestamp, so the
			// second returns the same path. The result is the value ArchiverUtility returns.
			return ArchiverUtility.FolderToZip(this.GetLogDirectory, GetLogDirectory, orgDirectoryDelete, password);
		}

		public void LogDirectoryFileDelete()
		{
			// LogDeleteFolderName is null unless GetLogDirectory was read earlier or the name was
			// set directly.
			ArchiverUtility.FileDelete(this.LogDeleteFolderName);
		}

		/// <summary>
		/// Compares with the value seen at the previous call and then records the current one.
		/// Example: the step goes from Stopping to SweepFR, so the first call returns false and the
		/// next returns true. If the step is set to SweepFR and back to Stopping between two calls,
		/// the second call still returns true, because only the two end values are compared.
		/// </summary>
		public bool NiEATstepMatch()
        {
            bool ret = NiEATstep_ == OldNiEATstep_;
            OldNiEATstep_ = NiEATstep_;
            return ret;
        }

        #region ParaStatus
        pStatus ParaStatus_;
        public pStatus ParaStatus
        {
            get { return ParaStatus_; }
            // Saves the previous value before storing the new one, so ParaStatusMatch right after
            // a change returns false.
            set
            {
                OldParaStatus_ = ParaStatus_;
                ParaStatus_ = value;
            }
        }

        /// <summary>
        /// Updated both by the ParaStatus setter and by ParaStatusMatch.
        /// </summary>
        pStatus OldParaStatus_;

        /// <summary>
        /// Example: the status is None and is set to Saving, so the old value is None. The first
        /// call returns false and records Saving, and a second call returns true. Setting the same
        /// value twice makes the old and new values equal, so the next call returns true.
        /// </summary>
        public bool ParaStatusMatch()
        {
            bool ret = ParaStatus_ == OldParaStatus_;
            OldParaStatus_ = ParaStatus_;
            return ret;
        }



        #endregion

    }
}
