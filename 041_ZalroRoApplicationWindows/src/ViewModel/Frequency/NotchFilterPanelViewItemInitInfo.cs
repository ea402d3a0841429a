using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.Service;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    /// <summary>
    /// ノッチフィルター設定画面用の初期化情報パッケージです。
    /// </summary>
    public class NotchFilterPanelViewItemInitInfo
    {
        /// <summary>
        /// ノッチフィルター設定画面表示に必要な構成情報を取得設定します。
        /// </summary>
        public NotchFilters Config { get; set; }

        /// <summary>
        /// カーソルデータを取得設定します。
        /// </summary>
        public GraphCursorData CursorData { get; set; }

        /// <summary>
        /// 通信モジュールを取得設定します。
        /// </summary>
        public ConnectingDevice Connection { get; set; }

        /// <summary>
        /// メッセージ通知モジュールを取得設定します。
        /// </summary>
        public IShowMessage Messenger { get; set; }

        /// <summary>
        /// 仮想ステータスを取得設定します。
        /// </summary>
        public IStatusProvider StatusProvider { get; set; }

        /// <summary>
        /// このノッチフィルター設定画面を読み取り専用にするかどうかを取得設定します。
        /// </summary>
        public bool IsReadOnly { get; set; }
    }
}
