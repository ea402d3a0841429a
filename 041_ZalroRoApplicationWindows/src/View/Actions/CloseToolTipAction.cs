using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZalroRo.Application.Windows.View.Actions
{
    /// <summary>
    /// ツールチップを閉じるアクションです.
    /// </summary>
    public class CloseToolTipAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// 対象要素のプロパティです。
        /// </summary>
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register("Element", typeof(UIElement), typeof(CloseToolTipAction), new PropertyMetadata(null));
        /// <summary>
        /// ツールチップを持つ対象要素を取得または設定します。
        /// </summary>
        public UIElement Element
        {
            get { return GetValue(ElementProperty) as UIElement; }
            set { SetValue(ElementProperty, value); }
        }
        /// <summary>
        /// 対象要素のツールチップを閉じます。
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to null.</param>
        protected override void Invoke(object parameter)
        {
            // Without an Element there is nothing to close.
            if (Element == null)
            {
                return;
            }
            // Only a ToolTip object set through ToolTipService is closed. A tooltip given as a
            // string or other content is not a ToolTip instance and is left alone.
            ToolTip tooltip = ToolTipService.GetToolTip(Element) as ToolTip;
            if (tooltip != null)
            {
                tooltip.IsOpen = false;
            }
        }
    }
}
