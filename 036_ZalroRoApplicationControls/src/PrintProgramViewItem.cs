using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// プログラム印刷情報クラス
    /// </summary>
    public class PrintProgramViewItem
    {
        /// <summary>
        /// アドレス
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// コマンド名
        /// </summary>
        public string Command { get; set; }
        /// <summary>
        /// プログラム1列
        /// </summary>
        public string Program1 { get; set; }
        /// <summary>
        /// プログラム2列
        /// </summary>
        public string Program2 { get; set; }
        /// <summary>
        /// プログラム3列
        /// </summary>
        public string Program3 { get; set; }
        /// <summary>
        /// プログラム4列
        /// </summary>
        public string Program4 { get; set; }
        /// <summary>
        /// プログラム5列
        /// </summary>
        public string Program5 { get; set; }
        /// <summary>
        /// プログラム6列
        /// </summary>
        public string Program6 { get; set; }
        /// <summary>
        /// プログラム7列
        /// </summary>
        public string Program7 { get; set; }
    }
}
