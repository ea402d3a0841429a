using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// パラメータ印刷情報クラス
    /// </summary>
    public class PrintParameterViewItem
    {
        /// <summary>
        /// パラメータNo
        /// </summary>
        public string Number { get; private set; }
        /// <summary>
        /// パラメータ名
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 現在値
        /// </summary>
        public string SettingValue { get; private set; }
        /// <summary>
        /// 初期値
        /// </summary>
        public string InitialValue { get; private set; }
        /// <summary>
        /// 特定単位
        /// </summary>
        public string Unit { get; private set; }
        /// <summary>
        /// パラメータデータのデータセットへの参照
        /// </summary>
        public ParameterSettingDataSet.DataGridItem Reference { get; private set; }
        /// <summary>
        /// 印刷情報表示クラスの新規インスタンスを初期化する。
        /// </summary>
        /// <param name="item">パラメータデータのデータセットのオブジェクト</param>
        public PrintParameterViewItem(ParameterSettingDataSet.DataGridItem item)
        {
            // Display strings are read once, when the item is built. Later edits to the source row
            // do not show here, but Reference still points to that live row.
            Number = item.ParameterNo;
            Name = item.Name;
            SettingValue = item.Value;
            InitialValue = item.InitValue;
            Unit = item.ViewUnit;
            Reference = item;
        }
    }
}
