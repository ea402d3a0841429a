/*
 * Extends the message notification with two choices the view can read: which message box
 * implementation to use and which modality to show it with, defaulting to the .NET box with
 * application modality.
 */
namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    #region Using directives.


    #endregion

    /// <summary>
    /// Presentation LayerのViewで選択したmessageBoxを表示させる為のNotificationクラス
    /// </summary>
    public class ShowMessageCustumNotification : ShowMessageNotification
    {
        /// <summary>
        /// Selects between the .NET MessageBox and the Win32 message box.
        /// </summary>
        public enum MessageBoxCustumType
        {
            TYPE_DOTNET,
            TYPE_WIN32
        }

        /// <summary>
        /// Modality the view is asked to give the message box.
        /// </summary>
        public enum MessageBoxModalType
        {
            APPLMODAL,
            SYSTEMMODAL,
            TASKMODAL
        }

        public ShowMessageCustumNotification()
        {
            this.MessageBoxType = MessageBoxCustumType.TYPE_DOTNET;
            this.ModalType = MessageBoxModalType.APPLMODAL;
        }

        /// <summary>
        /// Presentation LayerのViewで選択したmessageBoxを表示させる為の選択肢をpublicプロパティに公開する。
        /// </summary>
        public MessageBoxCustumType MessageBoxType { get; set; }

        public MessageBoxModalType ModalType { get; set; }

    }
}
