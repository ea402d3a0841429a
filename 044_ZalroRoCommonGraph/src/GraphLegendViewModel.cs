/*
 * Bindable data for one legend entry (name, supplementary text and line attribute); each setter
 * raises PropertyChanged with its own property name.
 */
using System.ComponentModel;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.Common.Graph
{
    /// <summary>
    /// 凡例1つ分：グラフ名、補足、線の属性
    /// </summary>
    public class GraphLegendViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string name_ = string.Empty;
        private string supplement_ = string.Empty;
        private GraphAttribute drawAttribute_ = new GraphAttribute();

        /// <summary>グラフ名</summary>
        public string Name
        {
            get { return this.name_; }
            // The notification is raised on every set, even when the value is unchanged.
            set { this.name_ = value; this.OnPropertyChanged("Name"); }
        }

        /// <summary>補足</summary>
        public string Supplement
        {
            get { return this.supplement_; }
            set { this.supplement_ = value; this.OnPropertyChanged("Supplement"); }
        }

        /// <summary>線の属性</summary>
        public GraphAttribute DrawAttribute
        {
            get { return this.drawAttribute_; }
            // Only replacing the whole GraphAttribute notifies; changing a property of the current
            // attribute object raises nothing here.
            set { this.drawAttribute_ = value; this.OnPropertyChanged("DrawAttribute"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
