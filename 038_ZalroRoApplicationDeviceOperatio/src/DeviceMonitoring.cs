/*
 * Reads status words from the unit's W device area through the Usb handle inherited from
 * DeviceOperationBase, and turns each raw value into a bool, an int or a DataReflectStatus. Every
 * read passes AccessModeCheck.Exceptration, and SetUsb must be called first because the handle is
 * null until then.
 */
using ZalroRo.Application.Usb;
using UsbDevice = ZalroRo.Application.Usb.Usb;

namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// 装置への入力値を監視する。
    /// </summary>
    public class DeviceMonitoring : DeviceOperationBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DeviceMonitoring()
        {
        }

        #endregion

        #region 操作メソッド

        /// <summary>
        /// MTON信号がONか
        /// </summary>
        /// <returns>ON:true</returns>
        public bool IsMTONSignalOn()
        {
            // 装置#207[ビット6]MTON
            // 0………OFF
            // 1………ON
            int value = Usb.ReadWordData(UsbDevice.DeviceTypes.W, 207, UsbDevice.AccessModeCheck.Exceptration);
            // 64 is bit 6, so only that bit decides the result, e.g. a word of 65 gives 65 & 64 =
            // 64 and so true, while 63 gives false.
            return (value & 64) != 0;
        }

        /// <summary>
        /// 機能タイプを取得する
        /// </summary>
        /// <returns>工種番号</returns>
        public int GetFunctionType()
        {
            // The function type is read as a long from W436, not as a word like the other reads.
            return Usb.ReadLongData(UsbDevice.DeviceTypes.W, 436, UsbDevice.AccessModeCheck.Exceptration);
        }

        /// <summary>
        /// 反映状態取得・受け取る。
        /// </summary>
        /// <returns>反映状態</returns>
        public DataReflectStatus ReciveDataReflectStatus()
        {
            // The word maps to the enum by declaration order: 0 is Relected, 1 is
            // ParameterUnreflected and 2 is APCDataUnreflected.
            return (DataReflectStatus)Usb.ReadWordData(UsbDevice.DeviceTypes.W, 972, UsbDevice.AccessModeCheck.Exceptration);
        }

        /// <summary>
        /// リセットが必要か
        /// </summary>
        /// <returns>True:必要、False:不要</returns>
        public bool IsNeedReset()
        {
            // Any nonzero word at W973 counts as needing a reset.
            return Usb.ReadWordData(UsbDevice.DeviceTypes.W, 973, UsbDevice.AccessModeCheck.Exceptration) != 0;
        }

        /// <summary>
        /// 自己診断モードか
        /// </summary>
        /// <returns>True:自己診断モード、False:ノーマルモード(自己診断モードでない)</returns>
        public bool IsSelfDiagnosisMode()
        {
            // Only exactly 1 counts as self-diagnosis, so a value such as -1, which
            // DeviceRestarter writes to this same W900, reads as false.
            return Usb.ReadWordData(UsbDevice.DeviceTypes.W, 900, UsbDevice.AccessModeCheck.Exceptration) == 1;
        }

        #endregion
    }
}
