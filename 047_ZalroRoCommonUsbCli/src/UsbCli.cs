/*
 * Wraps an open device handle and a WinUSB interface handle, plus per-index tables of pipe IDs,
 * maximum packet sizes and pipe types that are valid for indices 0 through m_validMaxPipeNo. Each
 * pipe operation clears the error fields and checks the caller's index. It then maps the index to
 * a WinUSB pipe ID and calls the matching WinUSB function. On failure it fills error_code,
 * system_error_code and system_error_message and returns -1, or -2 on a timeout. CloseDevice
 * releases both handles and empties the pipe range, and Dispose calls it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalroRo.Common.Usb.Cli
{
	public partial class UsbCli : IDisposable
	{
		/// <summary>
		/// A handle value of -1 is what CloseDevice treats as "not open". A pipe limit of -1 makes
		/// GetPipeCount return 0 and checkPipeId reject every index.
		/// </summary>
		public unsafe UsbCli()
		{
			m_hUsb = (void*)new IntPtr(-1);
			m_hWinUsb = null;
			m_validMaxPipeNo = -1;
			m_IntrPipeId = new byte[UsbCli.maxPipe];
			m_IntrPipeMaxPktSize = new ushort[UsbCli.maxPipe];
			m_IntrPipeType = new int[UsbCli.maxPipe];
			this.clearError();	
		}
		private void Destroy()
		{
			this.CloseDevice();
		}
		/// <summary>
		/// Frees the WinUSB handle before closing the device handle. A failure on either one is
		/// recorded, but cleanup continues and both fields are reset. A second call only resets the
		/// pipe range. Errors are not cleared first, so earlier values stay unless overwritten.
		/// </summary>
		public void CloseDevice()
		{
			unsafe
			{
				uint lastError;
				if (this.m_hWinUsb != null)
				{
					bool freeFailed = Module1.WinUsb_Free(this.m_hWinUsb) == 0U;
					if (freeFailed)
					{
						lastError = Module1.GetLastError();
						this.system_error_code = (int)lastError;
						uint eErrorCode = lastError;
						this.system_error_message = UsbCli.GetErrorMessage(eErrorCode, 1024);
					}
					this.m_hWinUsb = null;
				}
				void* hUsb = (void*)this.m_hUsb;
				bool isOpen = hUsb != (void*)new IntPtr(-1);
				if (isOpen)
				{
					bool closeFailed = Module1.CloseHandle(hUsb) == 0U;
					if (closeFailed)
					{
						lastError = Module1.GetLastError();
						this.system_error_code = (int)lastError;
						uint eErrorCode = lastError;
						this.system_error_message = UsbCli.GetErrorMessage(eErrorCode, 1024);
					}
					this.m_hUsb = (void*)new IntPtr(-1);
				}
				this.m_validMaxPipeNo = -1;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Returns 0 on success and -2 on timeout. It returns -1 for an invalid index (error_code
		/// is ErrorInvalidPipeId) or any other failure. For example, index 3 with m_validMaxPipeNo
		/// 1 gives -1.
		/// </summary>
		public int ResetPipe(ValueType pipeId)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			bool invalidPipe = this.checkPipeId(pipeIndex) == 0;
			if (invalidPipe)
			{
				return -1;
			}
			int result;
			unsafe
			{
				bool failed = Module1.WinUsb_ResetPipe(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex]) == 0U;
				if (failed)
				{
					uint lastError = Module1.GetLastError();
					// 121 is ERROR_SEM_TIMEOUT. The -2 result skips recording, so the error fields
					// stay cleared.
					bool timedOut = lastError == 121U;
					if (timedOut)
					{
						GC.KeepAlive(this);
						result = -2;
						return result;
					}
					this.system_error_code = (int)lastError;
					this.system_error_message = UsbCli.GetErrorMessage(lastError, 1024);
					// ERROR_GEN_FAILURE (31) is reported as a lost connection.
					bool deviceLost = lastError == 31U;
					if (deviceLost)
					{
						this.error_code = ErrorTypes.ErrorLoseConnect;
					}
					else
					{
						this.error_code = ErrorTypes.ErrorUnknown;
					}
					GC.KeepAlive(this);
					result = -1;
					return result;
				}
				GC.KeepAlive(this);
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Follows the same return and error contract as ResetPipe.
		/// </summary>
		public int FlushPipe(ValueType pipeId)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			bool invalidPipe = this.checkPipeId(pipeIndex) == 0;
			if (invalidPipe)
			{
				return -1;
			}
			int result;
			unsafe
			{
				bool failed = Module1.WinUsb_FlushPipe(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex]) == 0U;
				if (failed)
				{
					uint lastError = Module1.GetLastError();
					bool timedOut = lastError == 121U;
					if (timedOut)
					{
						GC.KeepAlive(this);
						result = -2;
						return result;
					}
					this.system_error_code = (int)lastError;
					this.system_error_message = UsbCli.GetErrorMessage(lastError, 1024);
					bool deviceLost = lastError == 31U;
					if (deviceLost)
					{
						this.error_code = ErrorTypes.ErrorLoseConnect;
					}
					else
					{
						this.error_code = ErrorTypes.ErrorUnknown;
					}
					GC.KeepAlive(this);
					result = -1;
					return result;
				}
				GC.KeepAlive(this);
				result = 0;
			}
			return result;
		}		
		/// <summary>
		/// Follows the same return and error contract as ResetPipe.
		/// </summary>
		public int AbortPipe(ValueType pipeId)
		{
			this.clearError();
			int pipeIndex = (int)pipeId;
			bool invalidPipe = this.checkPipeId(pipeIndex) == 0;
			if (invalidPipe)
			{
				return -1;
			}
			int result;
			unsafe
			{
				bool failed = Module1.WinUsb_AbortPipe(this.m_hWinUsb, this.m_IntrPipeId[pipeIndex]) == 0U;
				if (failed)
				{
					uint lastError = Module1.GetLastError();
					bool timedOut = lastError == 121U;
					if (timedOut)
					{
						GC.KeepAlive(this);
						result = -2;
						return result;
					}
					this.system_error_code = (int)lastError;
					this.system_error_message = UsbCli.GetErrorMessage(lastError, 1024);
					bool deviceLost = lastError == 31U;
					if (deviceLost)
					{
						this.error_code = ErrorTypes.ErrorLoseConnect;
					}
					else
					{
						this.error_code = ErrorTypes.ErrorUnknown;
					}
					GC.KeepAlive(this);
					result = -1;
					return result;
				}
				GC.KeepAlive(this);
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Does not clear earlier errors. It returns the stored maximum packet size, or -1 with
		/// ErrorInvalidPipeId.
		/// </summary>
		public int GetPipeMaxDataSize(ValueType pipeId)
		{
			int pipeIndex = (int)pipeId;
			bool invalidPipe = this.checkPipeId(pipeIndex) == 0;
			if (invalidPipe)
			{
				return -1;
			}
			return (int)this.m_IntrPipeMaxPktSize[pipeIndex];
		}
		public int GetPipeType(ValueType pipeId)
		{
			int pipeIndex = (int)pipeId;
			bool invalidPipe = this.checkPipeId(pipeIndex) == 0;
			if (invalidPipe)
			{
				return -1;
			}
			return this.m_IntrPipeType[pipeIndex];
		}
		/// <summary>
		/// With m_validMaxPipeNo 2, indices 0 to 2 give a count of 3. After CloseDevice the count
		/// is 0.
		/// </summary>
		public int GetPipeCount()
		{
			return this.m_validMaxPipeNo + 1;
		}
		private static string GetErrorMessage(uint errorCode)
		{
			return UsbCli.GetErrorMessage(errorCode, 1024);
		}
		/// <summary>
		/// Both arguments must be boxed ints, or the cast throws. A negative code is reinterpreted
		/// as uint.
		/// </summary>
		public static string GetErrorMessage(ValueType errorCode, ValueType languageId)
		{
			int code = (int)errorCode;
			int language = (int)languageId;
			return UsbCli.GetErrorMessage((uint)code, language);
		}
		
		public void clearError()
		{
			this.error_code = ErrorTypes.NormalEnd;
			this.system_error_code = 0;
			this.system_error_message = "";
		}
		/// <summary>
		/// An index is valid only within 0..m_validMaxPipeNo and when its slot does not hold 255.
		/// It returns 1 or 0 and sets error_code only on rejection.
		/// </summary>
		private int checkPipeId(int pipeId)
		{
			bool isValid = pipeId >= 0 && pipeId <= this.m_validMaxPipeNo && this.m_IntrPipeId[pipeId] != byte.MaxValue;
			int result;
			if (isValid)
			{
				result = 1;
			}
			else
			{
				this.error_code = ErrorTypes.ErrorInvalidPipeId;
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Reads the native GUID layout: a 4-byte field, 2-byte fields at offsets 4 and 6, then
		/// bytes 8 to 15, in Guid constructor order.
		/// </summary>
		unsafe private static Guid FromGUID(_GUID* guid)
		{
			return new Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *(byte*)((byte*)guid + 8), *(byte*)((byte*)guid + 9), *(byte*)((byte*)guid + 10), *(byte*)((byte*)guid + 11), *(byte*)((byte*)guid + 12), *(byte*)((byte*)guid + 13), *(byte*)((byte*)guid + 14), *(byte*)((byte*)guid + 15));
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.CloseDevice();
			}
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		public ErrorTypes error_code;
		public int system_error_code;
		public string system_error_message;
		unsafe private void* m_hUsb;
		unsafe private void* m_hWinUsb;
		/// <summary>
		/// Indexed by the caller's pipe index, each slot holds the WinUSB pipe ID that the pipe
		/// calls receive.
		/// </summary>
		private byte[] m_IntrPipeId;
		private ushort[] m_IntrPipeMaxPktSize;
		private int[] m_IntrPipeType;
		private int m_validMaxPipeNo;
		private static int maxPipe = 128;
	}
}
