using System;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロ計測データ受信イベントのイベント引数クラス
    /// </summary>
    public class DataRecievedEventArgs : EventArgs
    {
        /// <summary>
        /// 取得・設定 オシロ計測データ
        /// </summary>
        public MeasurementData RecievedData
        {
            // Set by CopyFrom(MeasurementData). It holds the reference that was passed in, not a
            // copy, so later changes to that object show through here.
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 オシロ計測データ
        /// </summary>
        public MeasurementIOData RecievedIOData
        {
            // The 8-channel I/O counterpart of RecievedData, filled by the other CopyFrom
            // overload. Either property may stay null.
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 計測停止フラグ
        /// </summary>
        public bool Stop
        {
            // Settable by handlers. It travels back to the raiser through the same args instance.
            get;
            set;
        }

        /// <summary>
        /// 受信データデータをセットする。
        /// </summary>
        /// <param name="data">コピー元</param>
        public void CopyFrom(MeasurementData data)
        {
            RecievedData = data;
        }

        /// <summary>
        /// 受信データデータをセットする。
        /// </summary>
        /// <param name="data">コピー元</param>
        public void CopyFrom(MeasurementIOData data)
        {
            RecievedIOData = data;
        }
    }
}
