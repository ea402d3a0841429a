// Stands in for the Windows USB host that 047 UsbCli calls through Module1: the SetupAPI
// (SetupDiGetClassDevsW, SetupDiEnumDeviceInterfaces, SetupDiGetDeviceInterfaceDetailW,
// SetupDiDestroyDeviceInfoList), kernel32 (CreateFileW, CloseHandle, GetLastError, FormatMessageW)
// and winusb.dll (WinUsb_*) functions and their native structs, in the global namespace as the
// C++/CLI build emits them. Behind them is one simulated servo driver (ServoDriver).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using UsbHost;

/// <summary>
/// Imitates the SetupAPI, kernel32 and WinUSB calls over the simulated ServoDriver: a caller
/// enumerates the one interface, opens its path with CreateFileW, then gets a WinUSB handle from
/// WinUsb_Initialize to write commands and read replies. Handles are increasing numbers stored with
/// their kind, checked by each call and removed on close; failures set a per-thread last error.
/// </summary>
public struct _GUID
{
	public uint Data1;
	public ushort Data2;
	public ushort Data3;
	public unsafe fixed byte Data4[8];
}

public struct _SP_DEVICE_INTERFACE_DATA
{
	public uint cbSize;
	public _GUID InterfaceClassGuid;
	public uint Flags;
	public UIntPtr Reserved;
}

public unsafe struct _SP_DEVICE_INTERFACE_DETAIL_DATA_W
{
	public uint cbSize;
	public fixed char DevicePath[1];
}

public struct _USB_INTERFACE_DESCRIPTOR
{
	public byte bLength;
	public byte bDescriptorType;
	public byte bInterfaceNumber;
	public byte bAlternateSetting;
	public byte bNumEndpoints;
	public byte bInterfaceClass;
	public byte bInterfaceSubClass;
	public byte bInterfaceProtocol;
	public byte iInterface;
}

public struct _WINUSB_PIPE_INFORMATION
{
	public int PipeType;
	public byte PipeId;
	public ushort MaximumPacketSize;
	public byte Interval;
}

public static unsafe class Module1
{
	private const int DeviceInfoSet = 1;
	private const int FileHandle = 2;
	private const int WinUsbHandle = 3;
	private static readonly Dictionary<long, int> handles = new Dictionary<long, int>();
	private static long nextHandle = 0x100;
	private static readonly Dictionary<byte, uint> pipeTimeouts = new Dictionary<byte, uint>();
	[ThreadStatic]
	private static uint lastError;

	private static void* NewHandle(int kind)
	{
		lock (handles)
		{
			handles[++nextHandle] = kind;
			return (void*)new IntPtr(nextHandle);
		}
	}

	// Checks a handle's kind; a wrong or closed handle fails with ERROR_INVALID_HANDLE (6).
	private static bool IsHandle(void* handle, int kind, bool close = false)
	{
		lock (handles)
		{
			long key = (long)new IntPtr(handle);
			if (handles.TryGetValue(key, out int found) && found == kind)
			{
				if (close)
				{
					handles.Remove(key);
				}
				return true;
			}
		}
		lastError = 6U;
		return false;
	}

	private static int Fail(uint error)
	{
		lastError = error;
		return 0;
	}

	public static uint GetLastError()
	{
		return lastError;
	}

	public static uint FormatMessageW(uint flags, void* source, uint messageId, uint languageId, char* buffer, uint size, void* arguments)
	{
		string message = new Win32Exception((int)messageId).Message;
		int length = Math.Min(message.Length, (int)size - 1);
		for (int i = 0; i < length; i++)
		{
			buffer[i] = message[i];
		}
		buffer[length] = '\0';
		return (uint)length;
	}

	// Flags are not looked at: the one device is always present and has a device interface.
	public static void* SetupDiGetClassDevsW(_GUID* classGuid, char* enumerator, void* hwndParent, uint flags)
	{
		return NewHandle(DeviceInfoSet);
	}

	public static int SetupDiEnumDeviceInterfaces(void* deviceInfoSet, void* deviceInfoData, _GUID* interfaceClassGuid, uint memberIndex, _SP_DEVICE_INTERFACE_DATA* deviceInterfaceData)
	{
		if (!IsHandle(deviceInfoSet, DeviceInfoSet))
		{
			return 0;
		}
		// 259 is ERROR_NO_MORE_ITEMS.
		if (*(Guid*)interfaceClassGuid != ServoDriver.InterfaceGuid || memberIndex != 0U)
		{
			return Fail(259U);
		}
		deviceInterfaceData->InterfaceClassGuid = *interfaceClassGuid;
		deviceInterfaceData->Flags = 1U;
		deviceInterfaceData->Reserved = (UIntPtr)memberIndex;
		return 1;
	}

	public static int SetupDiGetDeviceInterfaceDetailW(void* deviceInfoSet, _SP_DEVICE_INTERFACE_DATA* deviceInterfaceData, _SP_DEVICE_INTERFACE_DETAIL_DATA_W* detail, uint detailSize, uint* requiredSize, void* deviceInfoData)
	{
		if (!IsHandle(deviceInfoSet, DeviceInfoSet))
		{
			return 0;
		}
		string path = ServoDriver.DevicePath;
		uint size = (uint)(4 + (path.Length + 1) * 2);
		if (requiredSize != null)
		{
			*requiredSize = size;
		}
		// 122 is ERROR_INSUFFICIENT_BUFFER.
		if (detail == null || detailSize < size)
		{
			return Fail(122U);
		}
		for (int i = 0; i < path.Length; i++)
		{
			detail->DevicePath[i] = path[i];
		}
		detail->DevicePath[path.Length] = '\0';
		return 1;
	}

	public static int SetupDiDestroyDeviceInfoList(void* deviceInfoSet)
	{
		return IsHandle(deviceInfoSet, DeviceInfoSet, true) ? 1 : 0;
	}

	public static void* CreateFileW(char* fileName, uint desiredAccess, uint shareMode, void* securityAttributes, uint creationDisposition, uint flagsAndAttributes, void* templateFile)
	{
		if (!string.Equals(new string(fileName), ServoDriver.DevicePath, StringComparison.OrdinalIgnoreCase))
		{
			// 2 is ERROR_FILE_NOT_FOUND.
			lastError = 2U;
			return (void*)new IntPtr(-1);
		}
		return NewHandle(FileHandle);
	}

	/// <summary>
	/// Only file handles from CreateFileW close here, whereas the real CloseHandle closes any
	/// kernel handle.
	/// </summary>
	public static int CloseHandle(void* handle)
	{
		return IsHandle(handle, FileHandle, true) ? 1 : 0;
	}

	public static int WinUsb_Initialize(void* deviceHandle, void** interfaceHandle)
	{
		if (!IsHandle(deviceHandle, FileHandle))
		{
			return 0;
		}
		*interfaceHandle = NewHandle(WinUsbHandle);
		return 1;
	}

	public static int WinUsb_Free(void* interfaceHandle)
	{
		return IsHandle(interfaceHandle, WinUsbHandle, true) ? 1 : 0;
	}

	public static int WinUsb_QueryInterfaceSettings(void* interfaceHandle, byte alternateInterfaceNumber, _USB_INTERFACE_DESCRIPTOR* descriptor)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		*descriptor = new _USB_INTERFACE_DESCRIPTOR { bLength = 9, bDescriptorType = 4, bNumEndpoints = (byte)ServoDriver.Endpoints.Length, bInterfaceClass = 0xFF };
		return 1;
	}

	public static int WinUsb_QueryPipe(void* interfaceHandle, byte alternateInterfaceNumber, byte pipeIndex, _WINUSB_PIPE_INFORMATION* pipeInformation)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		if (pipeIndex >= ServoDriver.Endpoints.Length)
		{
			return Fail(259U);
		}
		// 3 is UsbdPipeTypeInterrupt.
		*pipeInformation = new _WINUSB_PIPE_INFORMATION { PipeType = 3, PipeId = ServoDriver.Endpoints[pipeIndex], MaximumPacketSize = 64, Interval = 1 };
		return 1;
	}

	public static int WinUsb_SetPipePolicy(void* interfaceHandle, byte pipeId, uint policyType, uint valueLength, void* value)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		// 3 is PIPE_TRANSFER_TIMEOUT, in milliseconds; other policies are accepted and not used.
		if (policyType == 3U)
		{
			lock (pipeTimeouts)
			{
				pipeTimeouts[pipeId] = *(uint*)value;
			}
		}
		return 1;
	}

	public static int WinUsb_GetDescriptor(void* interfaceHandle, byte descriptorType, byte index, ushort languageId, byte* buffer, uint bufferLength, uint* lengthTransferred)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		// Only the device descriptor (type 1) exists; the device stalls other requests (31 is
		// ERROR_GEN_FAILURE).
		if (descriptorType != 1)
		{
			return Fail(31U);
		}
		byte[] descriptor = ServoDriver.DeviceDescriptor;
		*lengthTransferred = Math.Min(bufferLength, (uint)descriptor.Length);
		for (int i = 0; i < *lengthTransferred; i++)
		{
			buffer[i] = descriptor[i];
		}
		return 1;
	}

	public static int WinUsb_WritePipe(void* interfaceHandle, byte pipeId, byte* buffer, uint bufferLength, uint* lengthTransferred, void* overlapped)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		// 87 is ERROR_INVALID_PARAMETER: only the command pipe takes data.
		if (pipeId != ServoDriver.CommandPipe)
		{
			return Fail(87U);
		}
		byte[] packet = new byte[bufferLength];
		for (int i = 0; i < packet.Length; i++)
		{
			packet[i] = buffer[i];
		}
		ServoDriver.Command(packet);
		*lengthTransferred = bufferLength;
		return 1;
	}

	/// <summary>
	/// The overlapped argument is ignored, so reads complete at once; with no timeout set the stub
	/// fails at once, where real WinUSB treats a timeout of 0 as waiting without limit.
	/// </summary>
	public static int WinUsb_ReadPipe(void* interfaceHandle, byte pipeId, byte* buffer, uint bufferLength, uint* lengthTransferred, void* overlapped)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		byte[] data = ServoDriver.TakeData(pipeId);
		if (data == null)
		{
			// Nothing to send: the transfer waits out the pipe timeout and fails with
			// ERROR_SEM_TIMEOUT (121).
			uint timeout;
			lock (pipeTimeouts)
			{
				pipeTimeouts.TryGetValue(pipeId, out timeout);
			}
			Thread.Sleep((int)timeout);
			return Fail(121U);
		}
		*lengthTransferred = Math.Min(bufferLength, (uint)data.Length);
		for (int i = 0; i < *lengthTransferred; i++)
		{
			buffer[i] = data[i];
		}
		return 1;
	}

	/// <summary>
	/// Unlike the real call, which clears a stall and resets the pipe, this only drops data waiting
	/// on the pipe.
	/// </summary>
	public static int WinUsb_ResetPipe(void* interfaceHandle, byte pipeId)
	{
		return WinUsb_FlushPipe(interfaceHandle, pipeId);
	}

	public static int WinUsb_FlushPipe(void* interfaceHandle, byte pipeId)
	{
		if (!IsHandle(interfaceHandle, WinUsbHandle))
		{
			return 0;
		}
		ServoDriver.TakeData(pipeId);
		return 1;
	}

	/// <summary>
	/// Does nothing past the handle check; real WinUSB cancels pending transfers, and here none are
	/// ever pending.
	/// </summary>
	public static int WinUsb_AbortPipe(void* interfaceHandle, byte pipeId)
	{
		return IsHandle(interfaceHandle, WinUsbHandle) ? 1 : 0;
	}
}
