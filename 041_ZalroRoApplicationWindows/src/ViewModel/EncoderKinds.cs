using ZalroRo.Common.Windows;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// EncoderKinds Enum
    /// </summary>
    public enum EncoderKinds
    {
        /// <summary>
        /// なし
        /// </summary>
        None = -1,

        /// <summary>
        /// パルス
        /// </summary>
        Pulse = 0,

        /// <summary>
        /// シリアルINC
        /// </summary>
        SerialINC = 1,

        /// <summary>
        /// シリアルABS
        /// </summary>
        SerialABS = 2
    }
}
