/*
 * Holds enums for FB filter state and order, read results and network support. Several give extra
 * names to the same numbers, so differently spelled members compare equal; ToString on a shared
 * value may return any of its names, so compare values, not strings.
 */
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
            // 0（手動）を無効・OFF・推定完了、1（自動）を推定実行中・実行・設定として読む値
            Invalid = Manual, FBFilterSettingOFF = Manual, COMPLETE = Manual, Complete = Manual, EstimateActive = Auto, PERFORM = Auto, Setting = Auto,
            /// <summary>
            /// With the aliases folded in, FBFilterSetting has only four distinct values, 0 to 3.
            /// </summary>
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

        public enum ReadingResult
        {
            Correct = 0,
            /// <summary>
            /// The members after Correct = 0 number themselves: InputOmission 1, TypeError 2,
            /// OutOfRange 3, Exception 4, ERROR 5. Inserting a member shifts the later ones.
            /// </summary>
            InputOmission,
            TypeError,
            OutOfRange,
            Exception,
            /// <summary>
            /// 読み込み失敗
            /// </summary>
            ERROR,
            // 成功と型エラーの呼び名
            Success = Correct, FaildByParsingData = TypeError,
        }

        public enum NetworkFunction
        {
            Unsupported = 0,
            Supported = 1,
            // 非対応と対応の呼び名
            None = Unsupported, INVALID = Unsupported, Yes = Supported, On = Supported,
        }

    }
}
