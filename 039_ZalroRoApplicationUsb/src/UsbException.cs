/*
 * Wraps a USB failure as an exception by copying the status code, device error type, system error
 * code and message, and error message code from a Usb object at construction, and exposes them
 * through read-only properties. RestartNecessities lists restart reasons, with None first.
 */
using ZalroRo.Common.Usb;

namespace ZalroRo.Application.Usb
{
    public class UsbException : System.Exception
    {
        private int errorMessageCode;
        private int statusCode;
        private UsbDevice.ErrorTypes deviceError;
        private int systemErrorCode;
        private string systemErrorMessage;

        /// <summary>
        /// Each value is read once here, so the exception keeps the state the Usb object had when
        /// it was constructed.
        /// </summary>
        public UsbException(Usb usb)
        {
            // Status Code
            this.statusCode = usb.StatusCode;

            // Device Error
            this.deviceError = usb.DeviceErrorCode;
            
            // System Error Code
            this.systemErrorCode = usb.SystemErrorCode;
            this.systemErrorMessage = usb.SystemErrorMessage;

            //エラーメッセージコード
            this.errorMessageCode = usb.ErrorMessageCode;
        }


        public int ErrorMessageCode => (errorMessageCode);

        public int StatusCode => (statusCode);

        public UsbDevice.ErrorTypes DeviceErrorType => (deviceError);

        public int SystemErrorCode => (systemErrorCode);

        public string SystemErrorMessage => (systemErrorMessage);
    }

    public enum RestartNecessities
    {
        None,

        ForSwitchNormalMode,
        ForReflectParameter,
        ForReflectAPCData
    }
}
