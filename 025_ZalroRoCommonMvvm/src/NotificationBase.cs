namespace ZalroRo.Common.Mvvm
{
    using Microsoft.Practices.Prism.ViewModel;

    /// <summary>
    /// プロパティ変更通知の基底クラス
    /// </summary>
    public abstract class NotificationBase : NotificationObject
    {
    }
}
