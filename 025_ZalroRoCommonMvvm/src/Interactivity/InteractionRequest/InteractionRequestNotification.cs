namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

    /// <summary>
    /// 相互コミュニケーション基底クラス
    /// </summary>
    public class InteractionRequestNotification : Confirmation
    {
    }
}
