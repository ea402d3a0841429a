namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// プログラムコメント印刷情報クラス
    /// </summary>
    public class PrintProgramCommentViewItem
    {
        /// <summary>
        /// アドレス
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// コメント
        /// </summary>
        public string Comment { get; set; }
    }
}
