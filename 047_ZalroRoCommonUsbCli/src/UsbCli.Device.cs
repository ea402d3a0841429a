/*
 * Wraps SetupAPI enumeration and WinUSB calls through Module1. OpenDevice finds the seq-th present
 * device of an interface class, opens it with CreateFileW and gets a WinUSB handle. It then caches
 * each endpoint's pipe id, packet size and type in arrays indexed by endpoint number, and Read,
 * Write, GetDescriptor and SetPipeTimeOut work on that handle. recordError keeps failures in
 * error_code, system_error_code and system_error_message, and the calls clear the previous error
 * before running.
 */
using System;

namespace ZalroRo.Common.Usb.Cli
{
	public partial class UsbCli
	{
		public unsafe int GetDeviceCount(Guid targetGuid)
		{
			this.clearError();
			int count = 0;
			byte[] guidBytes = targetGuid.ToByteArray();
			fixed (byte* guid = guidBytes)
			{
				// 18 is DIGCF_PRESENT | DIGCF_DEVICEINTERFACE.
				void* hDevInfo = Module1.SetupDiGetClassDevsW((_GUID*)guid, null, null, 18U);
				if (hDevInfo == (void*)new IntPtr(-1))
				{
					// An invalid device info set returns 0 with the error recorded, so callers see
					// 0 both for no devices and for this failure; error_code tells the two apart.
					this.recordError(ErrorTypes.ErrorUnknown, Module1.GetLastError());
					return 0;
				}
				_SP_DEVICE_INTERFACE_DATA interfaceData;
				interfaceData.cbSize = (uint)sizeof(_SP_DEVICE_INTERFACE_DATA);
				// Counts by enumerating interfaces at index 0, 1, 2 and so on until
				// SetupDiEnumDeviceInterfaces fails, so the count is the first index with no
				// interface.
				while (Module1.SetupDiEnumDeviceInterfaces(hDevInfo, null, (_GUID*)guid, (uint)count, &interfaceData) != 0)
				{
					count++;
				}
				Module1.SetupDiDestroyDeviceInfoList(hDevInfo);
			}
			// KeepAlive keeps this object reachable until the native calls above have finished.
			GC.KeepAlive(this);
			return count;
		}
		/// <summary>
		/// Opens the seq-th device of the interface class and reads its pipes; returns 1, or 0 with
		/// error_code naming the step that failed.
		/// </summary>
		public unsafe int OpenDevice(Guid targetGuid, int seq)
		{
			// Any device already open is closed before the new one is looked up.
			this.CloseDevice();
			this.clearError();
			byte[] guidBytes = targetGuid.ToByteArray();
			fixed (byte* guid = guidBytes)
			{
				void* hDevInfo = Module1.SetupDiGetClassDevsW((_GUID*)guid, null, null, 18U);
				_SP_DEVICE_INTERFACE_DATA interfaceData;
				interfaceData.cbSize = (uint)sizeof(_SP_DEVICE_INTERFACE_DATA);
				// failedStep stays NormalEnd until a step fails; the else-if chain then skips the
				// steps after the failure.
				ErrorTypes failedStep = ErrorTypes.NormalEnd;
				uint requiredSize = 0;
				if (Module1.SetupDiEnumDeviceInterfaces(hDevInfo, null, (_GUID*)guid, (uint)seq, &interfaceData) == 0)
				{
					failedStep = ErrorTypes.ErrorOpenNoDevice;
				}
				// The first call only asks for the size, so it fails with ERROR_INSUFFICIENT_BUFFER (122).
				else if (Module1.SetupDiGetDeviceInterfaceDetailW(hDevInfo, &interfaceData, null, 0U, &requiredSize, null) == 0 && Module1.GetLastError() != 122U)
				{
					failedStep = ErrorTypes.ErrorOpenGetDeviceInterfaceDetailSize;
				}
				else
				{
					byte[] detailBuffer = new byte[requiredSize];
					fixed (byte* detailBytes = detailBuffer)
					{
						_SP_DEVICE_INTERFACE_DETAIL_DATA_W* detail = (_SP_DEVICE_INTERFACE_DETAIL_DATA_W*)detailBytes;
						// The buffer has the size reported by the first call, but cbSize must hold
						// the fixed struct size, not requiredSize.
						detail->cbSize = (uint)sizeof(_SP_DEVICE_INTERFACE_DETAIL_DATA_W);
						if (Module1.SetupDiGetDeviceInterfaceDetailW(hDevInfo, &interfaceData, detail, requiredSize, null, null) == 0)
						{
							failedStep = ErrorTypes.ErrorOpenGetDeviceInterfaceDetail;
						}
						else
						{
							// GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, OPEN_EXISTING,
							// FILE_ATTRIBUTE_NORMAL | FILE_FLAG_OVERLAPPED.
							this.m_hUsb = Module1.CreateFileW(detail->DevicePath, 0xC0000000U, 3U, null, 3U, 0x40000080U, null);
							if (this.m_hUsb == (void*)new IntPtr(-1))
							{
								failedStep = ErrorTypes.ErrorOpenUnknown;
							}
						}
					}
				}
				if (failedStep != ErrorTypes.NormalEnd)
				{
					// The error is recorded before SetupDiDestroyDeviceInfoList, so GetLastError
					// still reports the failed step's error.
					this.recordError(failedStep, Module1.GetLastError());
				}
				Module1.SetupDiDestroyDeviceInfoList(hDevInfo);
				if (failedStep != ErrorTypes.NormalEnd)
				{
					return 0;
				}
			}
			void* hWinUsb;
			// From here on, failures go through openFailed, which also closes the device.
			if (Module1.WinUsb_Initialize(this.m_hUsb, &hWinUsb) == 0)
			{
				return this.openFailed(ErrorTypes.ErrorOpenGetWinUsbHandle);
			}
			this.m_hWinUsb = hWinUsb;
			_USB_INTERFACE_DESCRIPTOR interfaceDescriptor;
			if (Module1.WinUsb_QueryInterfaceSettings(this.m_hWinUsb, 0, &interfaceDescriptor) == 0)
			{
				return this.openFailed(ErrorTypes.ErrorOpenQueryInterfaceSettings);
			}
			for (byte i = 0; i < interfaceDescriptor.bNumEndpoints; i++)
			{
				_WINUSB_PIPE_INFORMATION pipeInformation;
				if (Module1.WinUsb_QueryPipe(this.m_hWinUsb, 0, i, &pipeInformation) == 0)
				{
					return this.openFailed(ErrorTypes.ErrorOpenQueryPipe);
				}
				this.m_IntrPipeId[i] = pipeInformation.PipeId;
				this.m_IntrPipeMaxPktSize[i] = pipeInformation.MaximumPacketSize;
				this.m_IntrPipeType[i] = pipeInformation.PipeType;
			}
			// With no endpoints this is -1.
			this.m_validMaxPipeNo = interfaceDescriptor.bNumEndpoints - 1;
			GC.KeepAlive(this);
			return 1;
		}
		/// <summary>
		/// Asks the device for its device descriptor; that fails once the device is gone.
		/// </summary>
		public int CheckDevice()
		{
			return this.GetDescriptor(1, 0, new byte[18]) > 0 ? 1 : 0;
		}
		/// <summary>
		/// Returns the byte count read, -1 for an invalid pipe index or a failed read, or -2 from
		/// pipeFailed on a timeout.
		/// </summary>
		public unsafe int Read(ValueType pipeId, byte[] IntrBuf)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			if (this.checkPipeId(pipeIndex) == 0)
			{
				return -1;
			}
			uint lengthTransferred = 0;
			fixed (byte* buffer = IntrBuf)
			{
				if (Module1.WinUsb_ReadPipe(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex], buffer, (uint)IntrBuf.Length, &lengthTransferred, null) == 0)
				{
					return this.pipeFailed();
				}
			}
			GC.KeepAlive(this);
			return (int)lengthTransferred;
		}
		public unsafe int Write(ValueType pipeId, byte[] IntrBuf)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			if (this.checkPipeId(pipeIndex) == 0)
			{
				return -1;
			}
			uint lengthTransferred = 0;
			fixed (byte* buffer = IntrBuf)
			{
				if (Module1.WinUsb_WritePipe(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex], buffer, (uint)IntrBuf.Length, &lengthTransferred, null) == 0)
				{
					return this.pipeFailed();
				}
			}
			GC.KeepAlive(this);
			return (int)lengthTransferred;
		}
		public unsafe int GetDescriptor(int DescriptorType, int index, byte[] Buffer)
		{
			this.clearError();
			uint lengthTransferred = 0;
			fixed (byte* buffer = Buffer)
			{
				// Descriptor type and index are truncated to bytes, and the language id passed is
				// 0.
				if (Module1.WinUsb_GetDescriptor(this.m_hWinUsb, (byte)DescriptorType, (byte)index, 0, buffer, (uint)Buffer.Length, &lengthTransferred) == 0)
				{
					this.recordError(ErrorTypes.ErrorGetDescriptor, Module1.GetLastError());
					return -1;
				}
			}
			GC.KeepAlive(this);
			return (int)lengthTransferred;
		}
		/// <summary>
		/// Unlike Read and Write, this returns 1 on success and 0 on any failure, including an
		/// invalid pipe index.
		/// </summary>
		public unsafe int SetPipeTimeOut(ValueType pipeId, int msectime)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			if (this.checkPipeId(pipeIndex) == 0)
			{
				return 0;
			}
			// The timeout is passed by pointer with a length of 4 bytes, the size of this uint.
			uint timeout = (uint)msectime;
			// 3 is PIPE_TRANSFER_TIMEOUT.
			if (Module1.WinUsb_SetPipePolicy(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex], 3U, 4U, &timeout) == 0)
			{
				this.recordError(ErrorTypes.ErrorUnknown, Module1.GetLastError());
				return 0;
			}
			GC.KeepAlive(this);
			return 1;
		}
		private unsafe static string GetErrorMessage(uint errorCode, int languageId)
		{
			char* message = stackalloc char[512];
			// 0x1200 is FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS.
			uint length = Module1.FormatMessageW(0x1200U, null, errorCode, (uint)languageId, message, 512U, null);
			// The returned length trims the 512-char buffer; a zero length from a failed
			// FormatMessageW gives an empty string.
			return new string(message, 0, (int)length);
		}
		private void recordError(ErrorTypes errorType, uint lastError)
		{
			this.error_code = errorType;
			this.system_error_code = (int)lastError;
			this.system_error_message = UsbCli.GetErrorMessage(lastError, 1024);
		}
		private int openFailed(ErrorTypes errorType)
		{
			// GetLastError is read before CloseDevice runs, since calls made while closing could
			// replace it.
			this.recordError(errorType, Module1.GetLastError());
			this.CloseDevice();
			return 0;
		}
		/// <summary>
		/// Same rule as ResetPipe: -2 on ERROR_SEM_TIMEOUT (121) with no error recorded, else -1.
		/// </summary>
		private int pipeFailed()
		{
			uint lastError = Module1.GetLastError();
			if (lastError == 121U)
			{
				return -2;
			}
			// Error 31 is recorded as ErrorLoseConnect; any other code except 121 is recorded as
			// ErrorUnknown.
			this.recordError(lastError == 31U ? ErrorTypes.ErrorLoseConnect : ErrorTypes.ErrorUnknown, lastError);
			return -1;
		}
	}
}
