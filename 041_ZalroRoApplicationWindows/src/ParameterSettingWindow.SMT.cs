using System.Collections.Generic;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Windows
{
    // SMTViewModel (same assembly) converts the parameters it read from the device into the rows of
    // its hidden parameter window before saving them with the oscilloscope data; the conversion
    // itself is the window's private ConvertDeviceDataToGridData.
    public partial class ParameterSettingWindow
    {
        internal void ConvertDeviceDataToGridDataForSMT(List<ParameterSettingDataSet.DataGridItem> parameterItemList, KeyValuePair<string, int> pair, int firstIndex, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            ConvertDeviceDataToGridData(parameterItemList, pair, firstIndex, errorItemDic);
        }
    }
}
