/*
 * A label whose content and background are bound to the Text and Bar properties of its
 * DataContext; these are the names BarLabelViewModel raises in PropertyChanged.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace ZalroRo.Application.Controls.View
{
    /// <summary>
    /// デバイスステータス表示用バーラベル(DataContextのBarLabelViewModelを表示する)
    /// </summary>
    public class BarLabel : Label
    {
        public BarLabel()
        {
            this.SetBinding(ContentProperty, new Binding("Text"));
            this.SetBinding(BackgroundProperty, new Binding("Bar"));
        }
    }
}
