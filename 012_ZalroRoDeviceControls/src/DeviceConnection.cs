/*
 * Wraps an IDeviceCommunication object so that device control code gets DeviceControlException
 * instead of the communication layer's exception, with the same message key and arguments. Each
 * operation first checks that Disconnect has not yet released the object, then forwards the call.
 * The calls cover opening, suspend and resume, 16- and 32-bit register reads and writes, and
 * oscilloscope measurement. The class enforces no order among these calls; it only refuses them
 * after Disconnect. The two oscilloscope receive methods also check the result object after the
 * receive and raise OscilloException when it reports a buffer overflow.
 */
using System;

using ZalroRo.Common.Utility;
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceValue;

namespace ZalroRo.DeviceControls
{
    public class DeviceConnection
    {
        /// <summary>
        /// Set to null by Disconnect; from then on every method except Disconnect throws
        /// InvalidOperationException and the state properties return false, so an instance cannot be reopened.
        /// </summary>
        IDeviceCommunication deviceCommunication_;
        /// <summary>
        /// Event id handed to Logger only when Close fails inside Disconnect; no other method logs.
        /// </summary>
        const int LOG_EVENT_ID = 1020201;

        /// <summary>
        /// 接続状態を取得する
        /// </summary>
        public bool IsConnecting
        {
            // Returns false once Disconnect has cleared the link.
            get
            {
                return deviceCommunication_ != null && deviceCommunication_.IsOpen;
            }
        }
        /// <summary>
        /// 異なるデバイスへの接続状態を取得する
        /// </summary>
        public bool IsConnnectingDifferentDevice
        {
            get
            {
                // Like IsConnecting, this gives false after Disconnect instead of throwing, unlike
                // the methods below. Otherwise it reports whatever IsDifferentDevice returns on
                // the communication object.
                return deviceCommunication_ != null && deviceCommunication_.IsDifferentDevice;
            }
        }

        /// <summary>
        /// There is no null check. Passing null gives an instance that already behaves as
        /// disconnected: every operation but Disconnect throws InvalidOperationException.
        /// </summary>
        public DeviceConnection(IDeviceCommunication deviceCommunication)
        {
            this.deviceCommunication_ = deviceCommunication;
        }

        /// <summary>
        /// デバイス接続を行う。
        /// </summary>
        public void Connect()
        {
            // This guard is shared by every operation. A released link fails at once with
            // InvalidOperationException, which is not wrapped as DeviceControlException.
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // IsOpen is not checked first, so what happens when Connect is called on a link
                // that is already open is left to Open.
                this.deviceCommunication_.Open();
            }
            catch (DeviceCommunicationException exception)
            {
                // Only DeviceCommunicationException is translated. The original becomes the inner
                // exception and its message key and arguments are passed on unchanged, so the
                // message is built from the same key. Any other exception type passes through
                // untouched, and every method below follows this pattern.
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// デバイス接続の切断、リソース開放を行う。
        /// </summary>
        public void Disconnect()
        {
            // A second Disconnect after a successful one is a no-op, which is why this is the one
            // method allowed on a released instance.
            if (this.deviceCommunication_ == null) return;

            try
            {
                // The field is cleared only after Close returns. If Close throws, the link stays
                // attached and Disconnect may be called again.
                this.deviceCommunication_.Close();
                this.deviceCommunication_ = null;
            }
            catch (Exception exception)
            {
                // Every exception type is caught here, so callers of Disconnect never see a
                // failing Close; it shows only in the log.
                Logger.ErrorException(LOG_EVENT_ID, exception);
            }
        }

        public void Suspend()
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // Suspend and Resume are forwarded as they are. This class keeps no suspended flag
                // of its own, so IsConnecting reflects only what the communication object reports.
                this.deviceCommunication_.Suspend();
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        public void Resume()
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                this.deviceCommunication_.Resume();
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーから読み込みを行う
        /// </summary>
        /// <param name="deviceAddress">デバイス種別、デバイス番号を指定する</param>
        /// <returns>デバイス読み込みで取得した16bit値</returns>
        public short ReadWordData(string deviceAddress)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // The address string goes down without any parsing or validation at this level.
                return this.deviceCommunication_.ReadWordData(deviceAddress);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーから連続した位置の読み込みを行う
        /// </summary>
        /// <param name="initialAddress">デバイス種別、開始デバイス番号を指定する</param>
        /// <param name="dataCount">読み込むデータ数を指定する</param>
        /// <param name="readData">デバイス読み込みで取得したデータ</param> 
        public void ReadWordData(DeviceAddress initialAddress, int dataCount, short[] readData)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // readData is a caller-allocated buffer handed to the lower layer along with
                // dataCount, and only DeviceAddress.Address is passed on. A null initialAddress
                // raises NullReferenceException inside the try, and that exception is not wrapped.
                this.deviceCommunication_.ReadWordData(initialAddress.Address, dataCount, readData);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーから32bit値で読み込みを行う
        /// </summary>
        /// <param name="deviceAddress">デバイス種別、デバイス番号を指定する</param>
        /// <returns>デバイス読み込みで取得した32bit値</returns>
        public int ReadLongData(string deviceAddress)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                return this.deviceCommunication_.ReadLongData(deviceAddress);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        ///  データレジスタ及び入出力リレーから連続した位置の32bit読み込みを行う
        /// </summary>
        /// <param name="initialAddress">デバイス種別、開始デバイス番号を指定する</param>
        /// <param name="dataCount">読み込むデータ数を指定する</param>
        /// <param name="readData">デバイス読み込みで取得したデータ</param>
        public void ReadLongData(DeviceAddress initialAddress, int dataCount, int[] readData)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // Same buffer handling as the 16-bit range read, with an int[] buffer and the
                // count forwarded unchecked.
                this.deviceCommunication_.ReadLongData(initialAddress.Address, dataCount, readData);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーの16bit書き込みを行う
        /// </summary>
        /// <param name="deviceAddress">デバイス種別、デバイス番号を指定する</param>
        /// <param name="data">デバイス書き込みを行うデータ</param>
        public void WriteWordData(string deviceAddress, Int16 data)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                this.deviceCommunication_.WriteWordData(deviceAddress, data);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }
        /// <summary>
        /// データレジスタ及び入出力リレーの32bit書き込みを行う
        /// </summary>
        /// <param name="deviceAddress">デバイス種別、デバイス番号を指定する</param>
        /// <param name="data">デバイス書き込みを行うデータ</param>
        public void WriteLongData(string deviceAddress, int data)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                this.deviceCommunication_.WriteLongData(deviceAddress, data);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーから16bit書き込みを行う
        /// </summary>
        /// <param name="deviceType">デバイス種別を指定する</param>
        /// <param name="deviceNo">デバイス番号を指定する</param>
        /// <param name="n">書き込み数を指定する</param>
        /// <param name="wordData">書き込みを行う値の配列を指定する</param>
        public void WriteWordData(DeviceTypes deviceType, int deviceNo, int n, int[] wordData)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // A cast between enums converts by numeric value, not by member name. Each
                // DeviceTypes value must therefore carry the same number as its counterpart in the
                // Usb DeviceTypes enum for the intended device type to be written.
                this.deviceCommunication_.WriteWordData((ZalroRo.Application.Usb.Usb.DeviceTypes)deviceType, deviceNo, n, wordData);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// データレジスタ及び入出力リレーから32bit書き込みを行う
        /// </summary>
        /// <param name="deviceType">デバイス種別を指定する</param>
        /// <param name="deviceNo">デバイス番号を指定する</param>
        /// <param name="n">書き込み数を指定する</param>
        /// <param name="longData">書き込みを行う値の配列を指定する</param>
        public void WriteLongData(DeviceTypes deviceType, int deviceNo, int n, int[] longData)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // The same numeric enum conversion as the 16-bit overload applies here.
                this.deviceCommunication_.WriteLongData((ZalroRo.Application.Usb.Usb.DeviceTypes)deviceType, deviceNo, n, longData);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// オシロ測定開始を行う
        /// </summary>
        /// <param name="condition">測定条件を指定する</param>
        /// <param name="select">記録条件を指定する</param>
        public void StartMeasuringOscillo(OscilloCondition condition, int select=0)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // The condition is registered before measurement starts. If registration throws,
                // StartMeasuringOscillo is never called, and select is 0 when the caller omits it.
                this.deviceCommunication_.RegisterOscilloMeasurementCondition(condition, select);
                this.deviceCommunication_.StartMeasuringOscillo();
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// オシロ測定停止を行う
        /// </summary>
        public void StopMeasuringOscillo()
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                this.deviceCommunication_.StopMeasuringOscillo();
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);
            }
        }

        /// <summary>
        /// オシロ測定データの受信を行う
        /// </summary>
        /// <param name="result">オシロ受信結果を指定する</param>
        public void ReceiveOscilloData(OscilloRecieveResult result)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                // result is a caller-owned object handed to the communication object, and the
                // overflow check below reads it after this call returns.
                this.deviceCommunication_.ReceiveOscilloData(result);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);                
            }
            // Overflow is checked only after a receive that did not throw. OscilloException
            // derives from DeviceControlException, so handlers catching DeviceControlException
            // also catch this case. The key is passed with no message arguments.
            if (result.IsBufferOver) throw new OscilloException("oscBufferOver");

        }

        /// <summary>
        ///  オシロ測定データの受信を行う(オシロ計測混在時の対応)
        /// </summary>
        /// <param name="result">オシロ受信結果を指定する</param>
        /// <param name="index">混在ファイル時,出力したい混在時ファイルindex:1～No.001への入出力信号を選択時。2～No.002以降に対応。n～No.n-1以降に対応</param>
        public void ReceiveOscilloDataAddIO(OscilloRecieveResult result, int index)
        {
            if (this.deviceCommunication_ == null) throw new InvalidOperationException("Close済");

            try
            {
                this.deviceCommunication_.ReceiveOscilloDataAddIO(result, index);
            }
            catch (DeviceCommunicationException exception)
            {
                throw new DeviceControlException(exception, exception.MessageKey, exception.MessageArgs);                
            }
            // The same overflow rule as in ReceiveOscilloData applies after the receive with the
            // extra index.
            if (result.IsBufferOver) throw new OscilloException("oscBufferOver");
        }
    }
}
