using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest
{
    /// <summary>
    /// 新規ウィンドウ開く通知
    /// ウィンドウ開くのときに設定したい情報があれば定義してください
    /// 構成定義ウィンドウ表示用の接続情報
    /// </summary>
    public class OpenNewWindowNotification : Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification
    {
        /// <summary>
        /// 接続情報
        /// </summary>
        public ConnectingDevice Connection { get; set; }
    }
}
