using System;

namespace ZalroRo.Service.IOData.OscTest
{
    /// <summary>
    /// トリガータイプ
    /// </summary>
    public enum TriggerTypes
    {
        /// <summary>
        /// シングル
        /// </summary>
        Single,

        /// <summary>
        /// ノーマル
        /// </summary>
        Normal
        , Continuous = Normal
    }
}
