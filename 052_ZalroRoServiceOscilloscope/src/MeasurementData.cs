/*
 * Holds one sample of four signed 16-bit channel values, filled either from a device OscilloData
 * indexer or from another MeasurementData so that queue slots can be reused.
 */
using ZalroRo.DeviceCommunication;
using System.Diagnostics;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロ計測1データ取得単位での受信データを扱うクラス
    /// </summary>
    public class MeasurementData
    {
        /// <summary>
        /// コンストラクタ。チャンネルぶんのストレージを確保する。
        /// </summary>
        public MeasurementData()
        {
            // The array length fixes the channel count at four, and both copy methods loop over
            // it.
            ChannelDataList = new short[4];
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
        public void CopyChannelDataListFrom(OscilloData oscilloData)
        {
            if (ChannelDataList == null || oscilloData == null)
            {
                // Trace.Assert reports the failure but does not return, so the copy loop still
                // runs afterwards.
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            for (int ch = 0; ch < ChannelDataList.Length; ch++)
            {
                // Reads channels 0 to 3 through the source indexer, so the source must supply at
                // least four.
                ChannelDataList[ch] = oscilloData[ch];
            }
        }

        /// <summary>
        /// 各チデータだけコピーする。
        /// </summary>
        /// <param name="data">コピー元</param>
        public void CopyChannelDataListFrom(MeasurementData data)
        {
            if (ChannelDataList == null || data == null)
            {
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            for (int ch = 0; ch < ChannelDataList.Length; ch++)
            {
                ChannelDataList[ch] = data.ChannelDataList[ch];
            }
        }
    }
}
