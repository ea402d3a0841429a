/*
 * Restarts and resets the unit by writing signal values. Restart writes -1 and then -2 to W900,
 * passing through self-diagnosis mode back to normal, and Reset pulses bit X0 on and then off.
 * Both sequences block the calling thread with Thread.Sleep between their two writes, and both
 * need the Usb handle set through SetUsb.
 */
using System.Threading;
using UsbDevice = ZalroRo.Application.Usb.Usb;

namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// 装置を再起動に関連する操作を行う。
    /// </summary>
    public class DeviceRestarter : DeviceOperationBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DeviceRestarter()
        {
        }

        #endregion

        #region 操作メソッド

        /// <summary>
        /// 自己診断モードへの切替信号を入力
        /// </summary>
        public void SwitchToSelfDiagnosisMode()
        {
            // 装置#900 自己診断モード切替用
            // -1:自己診断モードへの切替信号
            // -2:ノーマルモード(自己診断モード解除)への切替信号
            Usb.WriteWordData(UsbDevice.DeviceTypes.W, 900, -1);
        }

        /// <summary>
        /// 自己診断モードからノーマルモードへの切替信号を入力
        /// </summary>
        public void SwitchToNormalMode()
        {
            // 装置#900 自己診断モード切替用
            // -1:自己診断モードへの切替信号
            // -2:ノーマルモードへの切替信号
            Usb.WriteWordData(UsbDevice.DeviceTypes.W, 900, -2);
        }

        /// <summary>
        /// 自己診断モードで再起動する
        /// </summary>
        public void Restart()
        {
            // 自己診断モードに切替、ノーマルモードへ切り替え
            SwitchToSelfDiagnosisMode();
            // Waits 10 ms, so the -2 does not follow the -1 at once.
            Thread.Sleep(10);
            // The -2 always follows, so Restart ends with a request for normal mode rather than
            // leaving self-diagnosis mode requested.
            SwitchToNormalMode();
        }

        /// <summary>
        /// リセットする
        /// </summary>
        public void Reset()
        {
            // ON→OFFと書き込む
            Usb.WriteBitData(UsbDevice.DeviceTypes.X, 0, true);
            // X0 is held true for at least 100 ms before it is cleared, which gives the reset
            // pulse its width.
            Thread.Sleep(100);
            // The bit is cleared again, so X0 is false after every Reset call.
            Usb.WriteBitData(UsbDevice.DeviceTypes.X, 0, false);
        }

        #endregion
    }
}
