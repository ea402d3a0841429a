// The simulated servo driver behind the USB host stand-in (Module1). It takes the request packets
// that 039 Usb writes on the command pipe, big-endian:
//   command (2 bytes) | device code (1) | device number (3) | count (2) | data
// and answers on the response pipe with a 4-byte status (0, success) and the data read.
// Memory is kept by device code and number, one 16-bit word per number; a long is the high word at
// the number and the low word at the next one. Bits are kept apart, one per number, and travel
// packed 8 to a byte, first bit in the top bit. Any other command succeeds with no data. Nothing is
// ever streamed on the data pipe.
using System;
using System.Collections.Generic;

namespace UsbHost
{
	internal static class ServoDriver
	{
		public static readonly Guid InterfaceGuid = new Guid("9AF40FBF-59A7-4cbb-9375-4C0435E30E7C");
		public const string DevicePath = @"\\?\usb#vid_0000&pid_0000#servo#{9af40fbf-59a7-4cbb-9375-4c0435e30e7c}";
		public const byte ResponsePipe = 0x81;
		public const byte CommandPipe = 0x02;
		// Endpoints in interface order: response (IN), command (OUT), measurement data (IN).
		public static readonly byte[] Endpoints = { ResponsePipe, CommandPipe, 0x83 };
		public static readonly byte[] DeviceDescriptor = { 18, 1, 0x00, 0x02, 0xFF, 0, 0, 64, 0, 0, 0, 0, 0x00, 0x01, 0, 0, 0, 1 };
		private const long BitSpace = 1L << 32;
		private static readonly Dictionary<long, int> memory = new Dictionary<long, int>();
		// Only the reply to the last command waits; a command whose reply is not read loses it.
		private static byte[] response;

		public static void Command(byte[] packet)
		{
			int command = packet[0] << 8 | packet[1];
			long address = packet.Length >= 8 ? (long)packet[2] << 24 | (long)packet[3] << 16 | (long)packet[4] << 8 | packet[5] : 0;
			int count = packet.Length >= 8 ? packet[6] << 8 | packet[7] : 0;
			List<byte> reply = new List<byte> { 0, 0, 0, 0 };
			lock (memory)
			{
				switch (command)
				{
					case 1:
						for (int i = 0; i < (count + 7) / 8; i++)
						{
							int bits = 0;
							for (int j = 0; j < 8 && i * 8 + j < count; j++)
							{
								bits |= Get(BitSpace + address + i * 8 + j) << (7 - j);
							}
							reply.Add((byte)bits);
						}
						break;
					case 2:
						for (int i = 0; i < count; i++)
						{
							memory[BitSpace + address + i] = packet[8 + i / 8] >> (7 - i % 8) & 1;
						}
						break;
					case 3:
					case 5:
						for (int i = 0; i < (command == 5 ? count * 2 : count); i++)
						{
							int word = Get(address + i);
							reply.Add((byte)(word >> 8));
							reply.Add((byte)word);
						}
						break;
					case 4:
					case 6:
						for (int i = 0; i < (command == 6 ? count * 2 : count); i++)
						{
							memory[address + i] = packet[8 + i * 2] << 8 | packet[9 + i * 2];
						}
						break;
				}
				response = reply.ToArray();
			}
		}

		// Hands out what waits on an IN pipe (null when nothing does) and empties it.
		public static byte[] TakeData(byte pipeId)
		{
			lock (memory)
			{
				byte[] data = pipeId == ResponsePipe ? response : null;
				if (pipeId == ResponsePipe)
				{
					response = null;
				}
				return data;
			}
		}

		private static int Get(long key)
		{
			return memory.TryGetValue(key, out int value) ? value : 0;
		}
	}
}
