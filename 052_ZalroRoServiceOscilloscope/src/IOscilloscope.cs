/*
 * Declares the oscilloscope task contract on top of ITask. Settable memory ranges name what to
 * measure. Two receive events, each with a matching list, serve four-channel MeasurementData and
 * eight-channel MeasurementIOData, passed to listeners in DataRecievedEventArgs, which also
 * carries a settable Stop flag. The contract also exposes a snapshot of data taken when the
 * oscilloscope stops, and an error event that carries OscilloErrorEventArgs.
 */
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using System.Collections.Generic;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// データ受信イベントハンドラ
    /// </summary>
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs e);

    /// <summary>
    /// オシロスコープタスク
    /// </summary>
    public interface IOscilloscope : ITask
    {
        /// <summary>
        /// 取得・設定 計測対象
        /// </summary>
        MemoryRange UnitMemory { get; set; }
        /// <summary>
        /// Single ranges for the device, alarm, encoder and motor support areas sit beside the unit
        /// range, and the four lists below hold the matching status ranges.
        /// </summary>
        MemoryRange DeviceSupportMemory { get; set; }
        MemoryRange AlarmSupportMemory { get; set; }
        MemoryRange EncoderSupportMemory { get; set; }
        MemoryRange MotorSupportMemory { get; set; }
        List<MemoryRange> DeviceStatusMemoryList { get; set; }
        List<MemoryRange> AlarmStatusMemoryList { get; set; }
        List<MemoryRange> EncoderStatusMemoryList { get; set; }
        List<MemoryRange> MotorStatusMemoryList { get; set; }

        /// <summary>
        /// データ受信イベント
        /// </summary>
        event DataRecievedEventHandler DataRecieved;

        /// <summary>
        /// 取得 計測データリスト
        /// </summary>
        List<MeasurementData> MeasuredDataList { get; }

        /// <summary>
        /// データ受信イベント
        /// </summary>
        event DataRecievedEventHandler IODataRecieved;

        /// <summary>
        /// 取得 計測データリスト
        /// </summary>
        List<MeasurementIOData> MeasuredIODataList { get; }

        /// <summary>
        /// オシロ停止時データ
        /// </summary>
        OscilloStoppedData StoppedData { get; }

        /// <summary>
        /// オシロエラーイベント
        /// </summary>
        event OscilloErrorEventHandler OscilloError;
    }
}
