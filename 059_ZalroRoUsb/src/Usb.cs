/*
 * Wraps a USB device object behind IDeviceCommunication and turns every failure from it into a
 * UsbException. The message key for that exception comes from the close reason that object reports
 * after the failure. The address-string read and write methods first split an address such as
 * DX123 into a device type and number, then pass it on. The device-type overloads pass their
 * arguments straight through. The connection moves through Open, Suspend and Resume; Close
 * suspends and then drops the device object. Oscilloscope use runs in order: register a condition,
 * start, receive repeatedly, then stop.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ZalroRo.Usb.Properties;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceCommunication;
using ZalroRo.Application.Usb;

namespace ZalroRo.Usb {
	/// <summary>
	/// USBを使用する場合は、こちらのクラスを使用する
	/// USB_Adapter.dllを使用した機能を使用する
	/// 使用用途に応じて、通常の通信機能と、オシロ機能を使用可能とする
	/// </summary>
	public class Usb : IDeviceCommunication {
		/// <summary>
		/// Taken from GetUsbObjet when this wrapper is built; every operation goes through it, and
		/// Close sets it to null.
		/// </summary>
		private Application.Usb.Usb usb_ = Application.Usb.Usb.GetUsbObjet();
		/// <summary>
		/// The same instance goes to OscSetting at registration and to MesureringEnd at stop, so
		/// both calls share one lock object for this wrapper.
		/// </summary>
		private object lockObject_ = new object();

		/// <summary>
		/// {0} is filled with the address string that SplitDeviceCode could not parse.
		/// </summary>
		private const string TRACE_DEVICE_ADDRESS_ERROR = "Device address is invalid. deviceAddress={0}";
		/// <summary>
		/// Key returned by GetUsbErrorMessageKey for any close reason other than DeviceDifferent.
		/// </summary>
		private const string MSG_KEY_USB_ACCESS_ERROR = "commonUsbAccessError";
		private const string MSG_KEY_DEVICE_DIFFERENCE_ERROR = "commonDifferentSeriesError";
		private const int OSCILLO_DATA_COUNT_ONCE_RECIEVED = 8;
                private const int OSCILLO_CHANNEL_COUNT = 4;

		/// <summary>デバイスデータログEventID</summary>
		public const int LOG_EVENT_ID_READ_DATA = 1050101;

		/// <summary>オシロデータ受信EventID</summary>
		public const int LOG_EVENT_ID_OSCILLO_RECIEVE = 1050102;

		/// <summary>アクセス可能ならTrue。</summary>
		public bool IsOpen => usb_.IsOpen;

		/// <summary>
		/// 再オープン中に違うデバイスに接続された際に、Trueに設定されます
		/// </summary>
		public bool IsDifferentDevice {
			// True only while closed with DeviceDifferent as the reason; once a reopen succeeds,
			// IsOpen is true and this reads false.
			get { return !IsOpen && (usb_.IsOpenReason == Application.Usb.Usb.USBCloseReason.DeviceDifferent); }
		}

		/// <summary>
		/// デバイスへのアクセスは可能にする。
		/// 成功すると、接続デバイスが初期化される。(デバイスメモリは不変)
		/// </summary>
		public void Open() {
			try {
				// Opens the device matching vphDeviceGuid at index 0; the reason read after a
				// failure picks the message key.
				usb_.OpenDevice(Application.Usb.Usb.vphDeviceGuid, 0);
			} catch (Exception ex) {
				// The original exception is kept as the inner exception, so the cause reported by
				// the lower layer is not lost.
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// USB通信を終了
		/// </summary>
		public void Close() {
			// Closeはアプリあ終了するときしかしないかと
			// Suspendした後にアクセスしようとしたときに、エラーのExceptionをだすと扱いずらい。
			// 基本、ハードエラーのときとかしかしないと思うので(-_-;)

			Suspend();

			//Destruct
			usb_ = null;
		}

		/// <summary>
		/// USB通信を中断させる。
		/// Resume()で再開すると、デバイス情報が再取得され、エラーにならなければ
		/// 同じデバイスだと判断する。
		/// </summary>
		public void Suspend() {
			try {
				// Closes the device but keeps usb_, so Resume can call ReOpenDevice on the same
				// object later.
				usb_.CloseDevice();
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// Suspend()されている接続が初期化され、復帰する
		/// </summary>
		public void Resume() {
			try {
				// If the reopened device is not the same one, the reason reported becomes
				// DeviceDifferent, so the exception carries the different-series key.
				usb_.ReOpenDevice();
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのワードデバイスメモリを１ワード読み込む
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DX123等）</param>
		/// <returns>デバイスメモリに存在する１ワードのデータを返す</returns>
		public short ReadWordData(string deviceAddress) {
			// Reuses the array overload with a one-element buffer, so parsing and error wrapping
			// stay in one place.
			var buffer = new short[1];
			ReadWordData(deviceAddress, 1, buffer);
			return buffer[0];
		}

		/// <summary>
		/// 接続デバイスのワードデバイスメモリのデータを指定のバイト数分取得し、配列に収める
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DX123等）</param>
		/// <param name="dataSize">取得バイト数</param>
		/// <param name="recievedData">取得データを収める配列</param>
		public void ReadWordData(string deviceAddress, int dataSize, short[] recievedData) {
			var deviceType = (Application.Usb.Usb.DeviceTypes)0;
			var number = 0;
			// A failed parse only raises Trace.Assert with the address text; it throws nothing
			// here.
			if ( Application.Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out number) == false )
				Trace.Assert(false, string.Format(TRACE_DEVICE_ADDRESS_ERROR, deviceAddress));

			try {
				// The lower layer fills an int array, so each value is narrowed to short below. In
				// the default unchecked context, 65535 becomes -1. recievedData needs at least
				// dataSize elements; a shorter array fails inside the try and comes out as a
				// UsbException.
				int[] datas = new int[dataSize];
				usb_.ReadWordData(deviceType, number, dataSize, datas);

				// ref, outは要素数1になることがあるので、配列変換して返す。
				for (int i=0; i<datas.Length; i++)
					recievedData[i] = (short)datas[i];
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのワードデバイスメモリのデータを指定のバイト数分取得し、配列に収める
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DX123等）</param>
		/// <param name="dataSize">取得バイト数</param>
		public short[] ReadWordData(string deviceAddress, int dataSize) {
			// Same steps as the overload above, except this one allocates the result array itself
			// at exactly dataSize elements.
			var recievedData = new short[dataSize];
			var deviceType = (Application.Usb.Usb.DeviceTypes)0;
			var number = 0;
			if ( Application.Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out number) == false )
				Trace.Assert(false, string.Format(TRACE_DEVICE_ADDRESS_ERROR, deviceAddress));

			try {
				int[] datas = new int[dataSize];
				usb_.ReadWordData(deviceType, number, dataSize, datas);

				// ref, outは要素数1になることがあるので、配列変換して返す。
				for (int i = 0; i < datas.Length; i++)
					recievedData[i] = (short)datas[i];
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
			return recievedData;
		}

		/// <summary>
		/// 接続デバイスのロングデバイスメモリを１ロング読み込む
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DXD123等）</param>
		/// <returns>デバイスメモリに存在する１ロングのデータ(4バイト)を返す</returns>
		public int ReadLongData(string deviceAddress) {
			// A one-element buffer again sends the single read through the array overload.
			var buffer = new Int32[1];
			ReadLongData(deviceAddress, 1, buffer);
			return buffer[0];
		}

		/// <summary>
		/// 接続デバイスのロングデバイスメモリのデータをロング単位(4バイト)で取得し、配列に収める
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DXD123等）</param>
		/// <param name="dataSize">取得するロング数</param>
		/// <param name="recievedData">取得したロングデータを収める配列</param>
		public void ReadLongData(string deviceAddress, int dataSize, int[] recievedData) {
			var deviceType = (Application.Usb.Usb.DeviceTypes)0;
			var number = 0;
			if ( Application.Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out number) == false )
				Trace.Assert(false, string.Format(TRACE_DEVICE_ADDRESS_ERROR, deviceAddress));

			try {
				// No copy is needed here: the caller's int array is passed directly, since long
				// data is already 4 bytes per element.
				usb_.ReadLongData(deviceType, number, dataSize, recievedData);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのワードデバイスメモリへ１ワード書き込む
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DX456等）</param>
		/// <param name="data">書き込むデータ</param>
		public void WriteWordData(string deviceAddress, short data) {
			var deviceType = (Application.Usb.Usb.DeviceTypes)0;
			var number = 0;
			if ( Application.Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out number) == false )
				Trace.Assert(false, string.Format(TRACE_DEVICE_ADDRESS_ERROR, deviceAddress));

			try {
				// One word is written to the parsed type and number.
				usb_.WriteWordData(deviceType, number, data);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのロングデバイスメモリへロング単位(4バイト)で書き込む
		/// </summary>
		/// <param name="deviceAddress">デバイスアドレス（DXD456等）</param>
		/// <param name="data">書き込むデータ</param>
		public void WriteLongData(string deviceAddress, int data) {
			var deviceType = (Application.Usb.Usb.DeviceTypes)0;
			var number = 0;
			if ( Application.Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out number) == false )
				Trace.Assert(false, string.Format(TRACE_DEVICE_ADDRESS_ERROR, deviceAddress));

			try {
				// One 4-byte value is written to the parsed type and number.
				usb_.WriteLongData(deviceType, number, data);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのワードデバイスメモリへn個データ書き込む
		/// </summary>
		/// <param name="deviceType">デバイスタイプ（種類）</param>
		/// <param name="deviceNo">デバイスNo.</param>
		/// <param name="n">デバイスのメモリ数</param>
		/// <param name="wordData">書き込むデータ</param>
		public void WriteWordData(Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int n, int[] wordData) {
			try {
				// No address parsing happens; the caller supplies the device type and number
				// already split.
				usb_.WriteWordData(deviceType, deviceNo, n, wordData);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// Returns the byte array produced by the lower layer, with any failure rewrapped.
		/// </summary>
		public byte[] ReadByteData(Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int dataCount) {
			try {
				return usb_.ReadByteData(deviceType, deviceNo, dataCount);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// values is passed on together with dataCount, which gives the number of bytes to write.
		/// </summary>
		public void WriteByteData(Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int dataCount, byte[] values) {
			try {
				usb_.WriteByteData(deviceType, deviceNo, dataCount, values);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 接続デバイスのロングデバイスメモリへｎロング単位(4バイト)で書き込む
		/// </summary>
		/// <param name="deviceType">デバイスタイプ（種類）</param>
		/// <param name="deviceNo">デバイスNo.</param>
		/// <param name="n">デバイスのメモリ数</param>
		/// <param name="longData">書き込むデータ</param>
		/// <remarks>DRAM(0x8003),非同期モードのシーケンサRAMファイル・R・V・T・St・Zにはアクセス不能</remarks>
		/// <remarks>PLCはＶＥＲ1以上</remarks>
		public void WriteLongData(Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int n, int[] longData) {
			try {
				// Writes n longs starting at deviceNo. The remarks above list memory areas that
				// cannot be written this way.
				usb_.WriteLongData(deviceType, deviceNo, n, longData);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// オシロの使用設定を登録
		/// </summary>
		/// <param name="condition">オシロの設定条件</param>
		public void RegisterOscilloMeasurementCondition(OscilloCondition condition, int select = 0) {
			// Conversion runs before the try, so an exception thrown while copying the channel
			// list is not wrapped in UsbException.
			List<Application.Usb.OscilloChannelCondition> chConditions
				= ConvertToCurrentOscChannelConditions(condition.ChannelConditions);

			try {
				// Registers the data resolution, the converted channel list and select, and hands
				// over the shared lock object.
				usb_.OscSetting(lockObject_, condition.DeviceDataResolution, chConditions, select);

			} catch ( Application.Usb.UsbException ex ) {
				string messageKey = GetUsbErrorMessageKey(usb_.IsOpenReason);
				// ステータスコードをマルチメッセージ対応
				if ( ex.StatusCode != 0 ) {
					messageKey = "oscEntryDataError";
				}
				throw new UsbException(ex, messageKey);

			} catch (Exception ex) {
				// Any exception other than the lower layer's UsbException, which the earlier catch
				// takes, gets only the reason-based key.
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// オシロを設定条件に応じ動かす
		/// </summary>
		public void StartMeasuringOscillo() {
			try {
				// Starts measuring with the condition registered by
				// RegisterOscilloMeasurementCondition.
				usb_.OscStart();
			} 
			catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 動いているオシロを止める
		/// </summary>
		public void StopMeasuringOscillo() {
			try {
				usb_.OscStop();
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			} finally {
				// Runs in finally, so the end-of-measuring call with the shared lock object
				// happens whether or not OscStop throws.
				usb_.MesureringEnd(lockObject_);
			}
		}

		/// <summary>
		/// 動いているオシロを取得する。
		/// </summary>
		/// <param name="result">取得したオシロデータを格納する</param>
		public void ReceiveOscilloData(OscilloRecieveResult result) {
			try {
				// The start and end tick counts bracket the receive call for timing. They are
				// written only when debug logging allows Information.
				Usb.OutputLog(LogLevels.Information, Usb.LOG_EVENT_ID_OSCILLO_RECIEVE, "開始時間\t{0}", Environment.TickCount);

				// The integer status returned by the lower layer is narrowed to short and stored
				// on the result, next to the filled data buffer.
				result.Status = (short)usb_.OscReceive(result.OscilloDataBuffer);

				Usb.OutputLog(LogLevels.Information, Usb.LOG_EVENT_ID_OSCILLO_RECIEVE, "終了時間\t{0}", Environment.TickCount);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// 動いているオシロを取得する。加えてオシロが動作している際のモジュールのIO情報を取得は、スキャン１で取得した情報に対し、指定してIndex分進んだ位置の
		/// スキャンのIO情報を取得する。
		/// </summary>
		/// <param name="result">取得したオシロデータ、IO情報を格納する</param>
		public void ReceiveOscilloDataAddIO(OscilloRecieveResult result, int index) {
			try {
				Usb.OutputLog(LogLevels.Information, Usb.LOG_EVENT_ID_OSCILLO_RECIEVE, "開始時間\t{0}", Environment.TickCount);

				// ここスキャン周期でこの処理が呼ばれる
				result.Status = (short)usb_.OscReceiveAddIO(result.OscilloDataBuffer, result.OscilloIODataBuffer, index);

				Usb.OutputLog(LogLevels.Information, Usb.LOG_EVENT_ID_OSCILLO_RECIEVE, "終了時間\t{0}", Environment.TickCount);
			} catch (Exception ex) {
				throw new UsbException(ex, GetUsbErrorMessageKey(usb_.IsOpenReason));
			}
		}

		/// <summary>
		/// Copies the address, maximum value, validity flag and word-access flag of each channel
		/// into the lower layer's type, keeping the list order. An empty list gives an empty list.
		/// </summary>
		private static List<Application.Usb.OscilloChannelCondition> ConvertToCurrentOscChannelConditions(List<DeviceCommunication.OscilloChannelCondition> oscChConditions) {
			var currentConditionList = new List<Application.Usb.OscilloChannelCondition>();
			foreach (var condition in oscChConditions) {
				var currentCondition = new Application.Usb.OscilloChannelCondition(condition.DeviceAddress, condition.MaxValue, condition.IsValid, condition.IsWordAccess);
				currentConditionList.Add(currentCondition);
			}

			return currentConditionList;
		}

		/// <summary>
		/// The reason is read after the failure. Only DeviceDifferent gives the different-series key;
		/// every other reason gives the general access error key.
		/// </summary>
		private static string GetUsbErrorMessageKey(Application.Usb.Usb.USBCloseReason reason) {
			var messageKey = MSG_KEY_USB_ACCESS_ERROR;
			if ( reason == Application.Usb.Usb.USBCloseReason.DeviceDifferent )
				messageKey = MSG_KEY_DEVICE_DIFFERENCE_ERROR;
			return messageKey;
		}


		/// <summary>
		/// デバッグ用ログの出力
		/// </summary>
		/// <param name="logLevel">出力レベル</param>
		/// <param name="eventId">他の出力機能と区別するためのイベントID</param>
		/// <param name="format">出力メッセージフォーマット</param>
		/// <param name="objects">出力オブジェクト配列</param>
		public static void OutputLog(LogLevels logLevel, int eventId, string format, params object[] objects) {
			// With the debug switch off, which is the default, nothing is logged whatever the
			// level.
			if ( !Settings.Default.IsDebugLogOn )
				return;

			// setting.LogLevelから取得した値が引数で与えた値より小さければ出力しない
			if ( Settings.Default.DebugLogLevel < logLevel ) {
				// Lower setting values are stricter. A setting of Warning (2) drops Information
				// (3), since 2 < 3, but passes Error (1). All (99) passes every level.
				return;
			}

			// Reached only when both settings allow the message; the event ID separates these
			// entries from other log sources.
			Logger.Debug(eventId, format, objects);
		}

	}
}
