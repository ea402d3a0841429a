using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Usb;
using ZalroRo.DeviceValue;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 動作モード選択用データセットクラスです。
    /// </summary>
    public class PrinterModeSelectionDataSet : DataSet
    {
    }
}
