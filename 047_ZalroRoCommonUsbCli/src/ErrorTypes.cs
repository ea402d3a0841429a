/*
 * Lists the result codes that UsbCli stores in error_code; NormalEnd is the cleared value that
 * clearError sets.
 */
namespace ZalroRo.Common.Usb.Cli
{
	public enum ErrorTypes
	{
		NormalEnd,
		ErrorInvalidPipeId,
		ErrorGetDescriptor,
		ErrorLoseConnect,
		ErrorUnknown,
		ErrorLength,
		ErrorTimeOut,
		ErrorOpenUnknown,
		ErrorOpenNoDevice,
		ErrorOpenGetDeviceInterfaceDetailSize,
		ErrorOpenNoMemory,
		ErrorOpenGetDeviceInterfaceDetail,
		ErrorOpenGetWinUsbHandle,
		ErrorOpenQueryInterfaceSettings,
		ErrorOpenQueryPipe
	}
}
