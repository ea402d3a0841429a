using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 間接変数印刷情報クラス
    /// </summary>
    public class PrintIndirectDataViewItem
    {
        /// <summary>
        /// 間接変数No
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 間接変数名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 文字データ
        /// </summary>
        public string SettingValue { get; set; }
        /// <summary>
        /// ユーザ定義単位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// コメント
        /// </summary>
        public string Comment { get; set; }
    }
}
