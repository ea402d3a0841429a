/*
 * Holds the address and data type for the restart start data, plus the check condition that
 * RestartTaskBase writes before restarting and RestartCheckTask reads afterwards.
 */
using ZalroRo.DeviceValue;

namespace ZalroRo.Service
{
    public class RestartCondition
    {
        /// <summary>
        /// リスタート起動データ用のデバイスアドレスを取得または設定します
        /// </summary>
        public DeviceAddress Address { get; set; }

        /// <summary>
        /// リスタート起動データ用のデータ型を取得または設定します
        /// </summary>
        public DeviceValueTypes DataType { get; set; }

        /// <summary>
        /// リスタート完了を確認するためのパラメータ
        /// </summary>
        public RestartCheckCondition CheckCondition { get; set; }
    }
}
