/*
 * Builds a print page for frequency response data. The constructor sets the header title from the
 * language settings and places the amplitude and phase graphs in their grids. FileName and
 * SaveDate write straight through to the header labels.
 */
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 周波数応答測定の印刷ページ(ヘッダーとゲイン、位相のグラフ)
    /// </summary>
    public partial class FrequencyResponsePrintUserControl : UserControl
    {
        /// <summary>ファイル名</summary>
        public string FileName
        {
            get { return header.labelFileName.Text; }
            set { header.labelFileName.Text = value; }
        }

        /// <summary>ファイル保存日</summary>
        public string SaveDate
        {
            get { return header.labelSaveDate.Content as string; }
            set { header.labelSaveDate.Content = value; }
        }

        public FrequencyResponsePrintUserControl(FrequencyResponseMeasurementDataSet printData, GraphPanel amplitudeGraph, GraphPanel phaseGraph)
        {
            InitializeComponent();
            header.printName.Text = LanguageXmlSettings.getValue("printFrequencyResponseHeader");
            // 表示中のグラフパネルは複製して載せる
            amplitudeGraphGrid.Children.Add(amplitudeGraph.Parent == null ? amplitudeGraph : amplitudeGraph.CopyForPrint());
            // A WPF element can have only one parent, so a panel already shown elsewhere is
            // replaced by its CopyForPrint copy. A panel with no parent is added itself.
            phaseGraphGrid.Children.Add(phaseGraph.Parent == null ? phaseGraph : phaseGraph.CopyForPrint());
        }
    }
}
