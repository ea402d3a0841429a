/*
 * Base window for MVVM views. ForcedQuit marks the bound view model as force-quitting and reports
 * success. UnQuoteControlHeader walks an element tree recursively and replaces XmlAttribute
 * headers and button contents with the attribute's text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace ZalroRo.Common.Mvvm.View
{
    /// <summary>
    /// MVVMのウィンドウの基底クラス
    /// </summary>
    public class WindowBase : Window
    {
        /// <summary>
        /// ソフト強制終了
        /// </summary>
        /// <returns>true時成功</returns>
        public virtual bool ForcedQuit()
        {
            // Lets the view model's closing checks know the quit is forced.
            if (this.DataContext is ViewModel.ViewModel viewModel)
            {
                // Only set when the DataContext is a ViewModel. Otherwise nothing changes, but
                // true is still returned.
                viewModel.IsForcedQuit = true;
            }
            return true;
        }

        /// <summary>
        /// 指定したUiElement内にあるControlのHeaderのダブルクォーテーションを除去する
        /// </summary>
        /// <param name="ctrl">UiElement</param>
        public static void UnQuoteControlHeader(FrameworkElement ctrl)
        {
            // Headers bound to an XmlAttribute would show the attribute object, so they get the
            // attribute's Value.
            if (ctrl is MenuItem menuItem && menuItem.Header is XmlAttribute menuAttr)
            {
                menuItem.Header = menuAttr.Value;
            }
            else if (ctrl is TabItem tabItem && tabItem.Header is XmlAttribute tabAttr)
            {
                tabItem.Header = tabAttr.Value;
            }
            else if (ctrl is Button button && button.Content is XmlAttribute buttonAttr)
            {
                button.Content = buttonAttr.Value;
            }

            //入れ子になっているすべてのFrameworkElementを検索する
            if (ctrl is ContentControl content)
            {
                // Content that is not a FrameworkElement, such as a plain string, is passed as
                // null. Null matches no pattern, so that call returns without doing anything. This
                // ContentControl branch comes first, so TabItem and Button are handled here.
                UnQuoteControlHeader(content.Content as FrameworkElement);
            }
            else if (ctrl is ItemsControl itemsControl)
            {
                // Items that are data objects rather than elements become null and are skipped.
                // MenuItem is an ItemsControl and reaches this branch, so nested submenus are
                // covered.
                foreach (object item in itemsControl.Items)
                {
                    UnQuoteControlHeader(item as FrameworkElement);
                }
            }
            else if (ctrl is Page page)
            {
                UnQuoteControlHeader(page.Content as FrameworkElement);
            }
            else if (ctrl is Panel panel)
            {
                foreach (UIElement child in panel.Children)
                {
                    UnQuoteControlHeader(child as FrameworkElement);
                }
            }
        }
    }
}
