namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// Windowを閉じるNotification
    /// </summary>
    public class CloseWindowNotification : InteractionRequestNotification
    {
    }
}
