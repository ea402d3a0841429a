using ZalroRo.DeviceValue;

namespace ZalroRo.Service
{
    /// <summary>
    /// 動作を完了したかのチェック条件
    /// </summary>
    public class RestartCheckCondition
    {
        /// <summary>
        /// 動作完了データを格納しているデバイスのアドレスを取得または設定
        /// </summary>
        public DeviceAddress Address { get; set; }

        /// <summary>
        /// 読み込むデータの型を取得または設定します
        /// </summary>
        public DeviceValueTypes DataType { get; set; }

        /// <summary>
        /// リスタートを実行する前の値を取得または設定
        /// </summary>
        public int PreviousRestartValue { get; set; }

        /// <summary>
        /// 復帰完了時に格納される値を取得または設定
        /// </summary>
        public int RestartSuccessValue { get; set; }

        /// <summary>
        /// 復帰完了データを取得するまでの待ち時間を取得または設定
        /// </summary>
        public int Interval { get; set; }
    }
}
