using ZalroRo.Service.IOData.OscTest;

namespace ZalroRo.Service.OscTest
{
    /// <summary>
    /// ログ取り対象オシロデータ（オシロテスト）
    /// </summary>
    public class LoggingOscilloData
    {
        /// <summary>
        /// 取得・設定 プロパティ
        /// </summary>
        public OscTestData OscData { get; set; }

        /// <summary>
        /// 取得・設定 ファイルパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 取得・設定 1ファイルあたりの保存時間
        /// </summary>
        public double StorageTimePerFile { get; set; }

        /// <summary>
        /// 取得・設定 ログ書き込みキューサイズ
        /// </summary>
        public int LoggingDataQueueSize { get; set; }

        /// <summary>
        /// 取得・設定 PCデータ提供クラス
        /// </summary>
        public IStatusProvider StatusProvider { get; set; }
    }
}
