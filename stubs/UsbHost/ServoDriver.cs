// The simulated servo driver behind the USB host stand-in (Module1). It takes the request packets
// that 039 Usb writes on the command pipe, big-endian:
//   command (2 bytes) | device code (1) | device number (3) | count (2) | data
// and answers on the response pipe with a 4-byte status (0, success) and the data read.
// Memory is kept by device code and number, one 16-bit word per number; a long is the high word at
// the number and the low word at the next one. Bits are kept apart, one per number, and travel
// packed 8 to a byte, first bit in the top bit.
// D900 is the mode word: writing -1 puts the driver in self-diagnosis (test) mode, where D900 reads
// 1; writing -2 (the restart command) restarts the driver, which leaves the mode: its D words start
// again at 0 (normal mode), the other areas keep what was written. Started and restarted, the driver
// reports its rates as longs in Hz: the analysis frequency at D940 (8000, which lists the frequency
// response's measurement frequencies 800-4000 Hz, the notch filters' range) and the oscilloscope's
// sampling frequency at D942 (1000, a sample every 1 ms, the finest data resolution the shipped
// settings offer), and at D980 bit 0 that its notch filters take a depth. R0 reports the motor the
// driver was set up with: the number P000 (R5000) holds.
// It is the one driver the shipped model files describe, the VPH-HA0075 of settings.xxdvi with the
// DISC-01 motor of settings.xxmti, and reports that identity as longs at the numbers std.xxdai
// gives: capacity 750 (0.75 kW x 1000) at R14000, input voltage 200 at R14002, power type 12 (input
// power 1 times 10 plus main power 2) at R14004, device/motor id 1 at R14400 (held from start like
// other R words) and SJ number 1001 at D420 (set again at each restart). Its motor is not set up:
// P000 reads 0 until a motor number is written.
// The oscilloscope: OscSetting (0x10) keeps its four channel device fields, OscStart (0x11) starts
// and OscStop (0x12) stops the measurement. While it runs, each read of the data pipe gets a
// 64-byte packet of 8 samples of the values then held at the channels: 8 words for each of
// channels 1-3, then 8 words for channel 4 (its value in the low byte), the status (1, logging) in
// byte 48. A channel code 0x90 + c is a word of device c, 0x10 a bit of X, any other a long of
// device c (code & 0x0F), sent as its low 16 bits.
// The spectrum: SpectrumSetting (0x20) keeps its target, SpectrumStart (0x21) starts and
// SpectrumStop (0x22) stops it; each read of the data pipe then gets 31 words (bytes 0-61) of the
// value held for the target (torque: the current long R6502, speed R6500, deviation R6504, sent as
// their low 16 bits; the driver keeps no INH signal, which samples 0) and the status 0 (samples, no
// overflow or empty bit) in byte 62.
// The frequency response: FftSetting (0x30) keeps its speed command amount, FftStart (0x31) starts
// and FftStop (0x32) stops it; each read of the data pipe then gets 15 command words (bytes 0-29)
// of that amount and 15 feedback words (bytes 30-59), the same, as the driver drives no motor and
// its speed follows the command at once, and the status 0 in byte 60.
// Any other command succeeds with no data.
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
		public const byte DataPipe = 0x83;
		// Endpoints in interface order: response (IN), command (OUT), measurement data (IN).
		public static readonly byte[] Endpoints = { ResponsePipe, CommandPipe, DataPipe };
		public static readonly byte[] DeviceDescriptor = { 18, 1, 0x00, 0x02, 0xFF, 0, 0, 64, 0, 0, 0, 0, 0x00, 0x01, 0, 0, 0, 1 };
		private const long BitSpace = 1L << 32;
		private const long RDevice = 1L << 24;
		private const int AnalysisFrequency = 8000;
		private const int SamplingFrequency = 1000;
		private static readonly Dictionary<long, int> memory = new Dictionary<long, int>();
		// Only the reply to the last command waits; a command whose reply is not read loses it.
		private static byte[] response;
		private static readonly long[] oscChannels = new long[4];
		private static int spectrumTarget;
		private static int fftSpeedCommand;
		// The start command (0x11, 0x21, 0x31) of the measurement that runs, 0 when none does.
		private static int measurement;

		static ServoDriver()
		{
			SetLong(RDevice | 14000, 750);
			SetLong(RDevice | 14002, 200);
			SetLong(RDevice | 14004, 12);
			SetLong(RDevice | 14400, 1);
			Start();
		}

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
						if (command == 4 && address == 900 && memory[address] == 0xFFFF)
						{
							memory[address] = 1;
						}
						else if (command == 4 && address == 900 && memory[address] == 0xFFFE)
						{
							Start();
						}
						break;
					case 0x10:
						for (int ch = 0; ch < 4; ch++)
						{
							oscChannels[ch] = (long)packet[4 + ch * 4] << 24 | (long)packet[5 + ch * 4] << 16 | (long)packet[6 + ch * 4] << 8 | packet[7 + ch * 4];
						}
						break;
					case 0x20:
						spectrumTarget = packet[4] << 8 | packet[5];
						break;
					case 0x30:
						fftSpeedCommand = packet[6] << 24 | packet[7] << 16 | packet[8] << 8 | packet[9];
						break;
					case 0x11:
					case 0x21:
					case 0x31:
						measurement = command;
						break;
					case 0x12:
					case 0x22:
					case 0x32:
						measurement = 0;
						break;
				}
				response = reply.ToArray();
			}
		}

		// Hands out what waits on an IN pipe (null when nothing does) and empties it; the data pipe
		// has a new packet for each read while a measurement runs.
		public static byte[] TakeData(byte pipeId)
		{
			lock (memory)
			{
				if (pipeId == DataPipe)
				{
					switch (measurement)
					{
						case 0x11:
							return OscPacket();
						case 0x21:
							return SpectrumPacket();
						case 0x31:
							return FftPacket();
					}
					return null;
				}
				byte[] data = pipeId == ResponsePipe ? response : null;
				if (pipeId == ResponsePipe)
				{
					response = null;
				}
				return data;
			}
		}

		private static byte[] OscPacket()
		{
			byte[] packet = new byte[64];
			for (int ch = 0; ch < 4; ch++)
			{
				int value = Sample(oscChannels[ch]);
				for (int i = 0; i < 8; i++)
				{
					packet[ch * 16 + i * 2] = ch < 3 ? (byte)(value >> 8) : (byte)0;
					packet[ch * 16 + i * 2 + 1] = (byte)value;
				}
			}
			packet[48] = 1;
			return packet;
		}

		private static byte[] SpectrumPacket()
		{
			byte[] packet = new byte[64];
			int value = 0;
			switch (spectrumTarget)
			{
				case 0:
					value = Sample(RDevice | 6502);
					break;
				case 1:
					value = Sample(RDevice | 6500);
					break;
				case 3:
					value = Sample(RDevice | 6504);
					break;
			}
			for (int i = 0; i < 31; i++)
			{
				packet[i * 2] = (byte)(value >> 8);
				packet[i * 2 + 1] = (byte)value;
			}
			return packet;
		}

		private static byte[] FftPacket()
		{
			byte[] packet = new byte[64];
			for (int i = 0; i < 30; i++)
			{
				packet[i * 2] = (byte)(fftSpeedCommand >> 8);
				packet[i * 2 + 1] = (byte)fftSpeedCommand;
			}
			return packet;
		}

		// Starts the driver: its D words at 0 (D words are the keys with device code 0 below the bit
		// space) but the rates and the SJ number it reports.
		private static void Start()
		{
			foreach (long key in new List<long>(memory.Keys))
			{
				if (key >> 24 == 0)
				{
					memory.Remove(key);
				}
			}
			SetLong(940, AnalysisFrequency);
			SetLong(942, SamplingFrequency);
			SetLong(420, 1001);
			memory[980] = 1;
		}

		private static void SetLong(long key, int value)
		{
			memory[key] = value >> 16 & 0xFFFF;
			memory[key + 1] = value & 0xFFFF;
		}

		private static int Sample(long channel)
		{
			int code = (int)(channel >> 24);
			long key = (long)(code & 0x0F) << 24 | channel & 0xFFFFFF;
			if (code == 0x10)
			{
				return Get(BitSpace + channel);
			}
			return Get(code >= 0x90 ? key : key + 1);
		}

		private static int Get(long key)
		{
			// R0-R1 is the motor number P000 (R5000-R5001) holds.
			if (key == RDevice || key == RDevice + 1)
			{
				key += 5000;
			}
			return memory.TryGetValue(key, out int value) ? value : 0;
		}
	}
}
