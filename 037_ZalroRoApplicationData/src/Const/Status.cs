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
            Auto = 1,
            AutoPrimaryFixed = 2,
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
        }

        public enum NetworkFunction
        {
            Unsupported = 0,
            Supported = 1
        }

    }
}
