/*
 * Holds the one Usb handle that the device-operation subclasses share. SetUsb stores it, derived
 * classes read it through the protected Usb property, and ReopenDevice reconnects it when it has
 * dropped.
 */
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// 装置操作ベースクラス
    /// </summary>
    public class DeviceOperationBase
    {
        #region フィールド

        /// <summary>
        /// Usbデバイス
        /// </summary>
        private Usb.Usb usb_;

        #endregion

        #region プロパティ

        /// <summary>
        /// USBデバイス
        /// </summary>
        protected Usb.Usb Usb
        {
            // Returns null until SetUsb has been called.
            get { return usb_; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DeviceOperationBase()
        {

        }

        #endregion

        #region 設定メソッド

        /// <summary>
        /// USBデバイスを設定する。
        /// </summary>
        /// <param name="usb">usb</param>
        public void SetUsb(Usb.Usb usb)
        {
            // The handle is stored as given, so later calls by this instance act on that object.
            usb_ = usb;
        }

        /// <summary>
        /// 再度USBデバイスを開く。USBデバイスを使用する機能を再開する際に使用する。
        /// </summary>
        /// <returns>オープン結果</returns>
        public bool ReopenDevice()
        {
            bool result = usb_.IsOpen;

            // An open device is left alone and reported as true, and a closed one is closed again
            // before it is reopened.
            if (!result)
            {
                usb_.CloseDevice();
                result = usb_.ReOpenDevice();
            }

            // In the closed case this is ReOpenDevice's result, otherwise the IsOpen value read
            // above.
            return result;
        }

        #endregion
    }
}
