/*
 * Holds one I/O sample of eight signed 16-bit channel values, copied either from a device
 * OscilloIOData indexer or from another MeasurementIOData.
 */
using ZalroRo.DeviceCommunication;
using System.Diagnostics;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロ計測1データ取得単位での受信データを扱うクラス
    /// </summary>
    public class MeasurementIOData
    {
        /// <summary>
        /// コンストラクタ。チャンネルぶんのストレージを確保する。
        /// </summary>
        public MeasurementIOData()
        {
            // Eight entries, twice the width of MeasurementData; both copy methods loop to this
            // length.
            ChannelDataList = new short[8];
        }

        /// <summary>
        /// 取得・設定 計測データ
        /// </summary>
        public short[] ChannelDataList
        {
            get;
            private set;
        }

        /// <summary>
        /// 各チデータだけコピーする。
        /// </summary>
        /// <param name="oscilloData">コピー元</param>
        public void CopyChannelDataListFrom(OscilloIOData oscilloData)
        {
            if (ChannelDataList == null || oscilloData == null)
            {
                // The assertion only reports a null array or source, and execution falls through
                // to the loop.
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            for (int ch = 0; ch < ChannelDataList.Length; ch++)
            {
                // Reads indexes 0 to 7, so the source must expose at least eight channels.
                ChannelDataList[ch] = oscilloData[ch];
            }
        }

        /// <summary>
        /// 各チデータだけコピーする。
        /// </summary>
        /// <param name="data">コピー元</param>
        public void CopyChannelDataListFrom(MeasurementIOData data)
        {
            if (ChannelDataList == null || data == null)
            {
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            for (int ch = 0; ch < ChannelDataList.Length; ch++)
            {
                // Copying element by element keeps this array separate from the source's array.
                ChannelDataList[ch] = data.ChannelDataList[ch];
            }
        }
    }
}
