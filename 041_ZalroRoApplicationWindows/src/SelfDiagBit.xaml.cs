/*
 * Builds the control from its XAML and then indexes the children of signalGrid by grid column, so
 * SignalItem[n] holds the element placed in column n.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// SelfDiagBit.xaml 的交互逻辑
    /// </summary>
    public partial class SelfDiagBit : UserControl
    {
        //====初始化界面时能对Bit进行判断====Start==============
        //=====Windows界面操作的对象组================
        public System.Windows.UIElement[] SignalItem;
        //============================================

        public SelfDiagBit()
        {
            InitializeComponent();

            //=====对Windows界面元素存入数组=========
            SignalItem = new System.Windows.UIElement[signalGrid.ColumnDefinitions.Count];

            foreach (UIElement item in signalGrid.Children)
            {
                int columnNo = Grid.GetColumn(item);
                // Children that share a column overwrite each other, and a column index at or
                // beyond the column definition count throws IndexOutOfRangeException. Children
                // without Grid.Column set land in slot 0.
                SignalItem[columnNo] = item;
            }
            //=====================================
        }
        //=========初始化界面时能对Bit进行判断====End=================
    }
}
