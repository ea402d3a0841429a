/*
 * Builds a print page for a frequency spectrum. It has a localized header title and one graph,
 * copied first when the panel already has a parent, and file name and save date setters that write
 * to the header labels.
 */
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 周波数スペクトルの印刷ページ(ヘッダーとグラフ)
    /// </summary>
    public partial class FrequencySpectrumPrintUserControl : UserControl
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
            // Returns null unless the label content is a string.
            get { return header.labelSaveDate.Content as string; }
            set { header.labelSaveDate.Content = value; }
        }

        public FrequencySpectrumPrintUserControl(FrequencySpectrumDataSet printData, GraphPanel graph)
        {
            InitializeComponent();
            header.printName.Text = LanguageXmlSettings.getValue("printFrequencySpectrumHeader");
            // 表示中のグラフパネルは複製して載せる
            graphGrid.Children.Add(graph.Parent == null ? graph : graph.CopyForPrint());
        }
    }
}
