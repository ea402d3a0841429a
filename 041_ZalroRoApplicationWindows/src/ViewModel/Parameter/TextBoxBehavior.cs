using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZalroRo.Application.Windows.ViewModel.Parameter
{
    /// <summary>
    /// Behavior for TextBox.
    /// </summary>
    public class TextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Select all text in AssociatedObject.
        /// </summary>
        public void SelectAll()
        {
            // 文字列を全選択する
            this.AssociatedObject.SelectAll();
        }
    }
}
