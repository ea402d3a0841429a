/*
 * Carries one bulk-data communication request through the interaction-request mechanism. The data
 * to send can be given to the constructor or set later. Connection and ErrorMessage stay at their
 * defaults until someone assigns them.
 */
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Service;

namespace ZalroRo.Application.Windows.Interactivity.InteractionRequest
{
    public class CommunicateBulkDataNotification : InteractionRequestNotification
    {
        public CommunicateBulkDataNotification()
        {
        }

        /// <summary>
        /// Stores the data without checking it, so a null bulkData stays null.
        /// </summary>
        public CommunicateBulkDataNotification(BulkData bulkData)
        {
            this.BulkData = bulkData;
        }

        /// <summary>
        /// 通信対象一括データ
        /// </summary>
        public BulkData BulkData { get; set; }

        /// <summary>
        /// 通信可能状態
        /// </summary>
        public ConnectingDevice Connection { get; set; }

        /// <summary>
        /// エラー表示メッセージ
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
