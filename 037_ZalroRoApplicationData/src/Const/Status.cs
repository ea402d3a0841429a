namespace ZalroRo.Application.Data.Const
{
    /// <summary>
    /// 状態定義クラス
    /// </summary>
    public class Status
    {
        public Status() { }

        /// <summary>
        /// FBフィルタ設定状態※機種によっては使用しないケース有り
        /// </summary>
        public enum FBFilterSetting
        {
            Manual = 0,
            ManualTuning = Manual,
            Auto = 1,
            AutoPrimaryFixed = 2,
            // Names core041 files use: the device clears the setting to 0 (Manual) when the estimate is done; 1 while it runs
            Invalid = Manual, FBFilterSettingOFF = Manual, COMPLETE = Manual, Complete = Manual, EstimateActive = Auto, PERFORM = Auto, Setting = Auto,
            AutoSecondaryFixed = 3
        }

        /// <summary>
        /// FBフィルタ設定状態※機種によっては使用しないケース有り
        /// </summary>
        public enum FBFilterOrder
        {
            Primary = 0,
            Secondary = 1,
        }

        /// <summary>
        /// Correct is 0 and the rest count up from it, so any nonzero value means the read failed.
        /// </summary>
        public enum ReadingResult
        {
            Correct = 0,
            InputOmission,
            TypeError,
            OutOfRange,
            Exception,
            // Name MainToolBarModel uses for a failed read
            ERROR = Exception,
            Success = Correct, FaildByParsingData = TypeError,
        }

        public enum NetworkFunction
        {
            Unsupported = 0,
            Yes = Supported,
            // Names MainToolBarModel uses
            None = Unsupported, On = Supported,
            // Name the 049 main toolbar uses (network mode hidden when the driver has no network function)
            INVALID = Unsupported,
            Supported = 1
        }

    }
}
