using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// SelectMenuWindow確認用Interactionクラス
    /// </summary>
    internal class SelectMenuConfirmation : Confirmation
    {
        /// <summary>自身のウインドウ</summary>
        public Window SelfWindow { get; set; }
    }
}
