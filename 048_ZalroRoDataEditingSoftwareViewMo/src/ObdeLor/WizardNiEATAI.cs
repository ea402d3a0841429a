/*
 * Keeps the record of one AI adjustment run. It holds a list of positioning results, a list for
 * drawing, an end flag and a draw-start flag, all tied to the device connection given at creation.
 * Learn resets both lists and the end flag, so each new run starts from empty records.
 */
using System.Collections.Generic;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// ObdeLor-AI調整の記録（ウィザードのAI調整から使う）
    /// </summary>
    public class WizardNiEATAI
    {
        /// <summary>
        /// 位置決め1回分の結果
        /// </summary>
        public class AIPosdata
        {
            public string time { get; set; }
            public string chat { get; set; }
            public string ptrq { get; set; }
            public string mtrq { get; set; }
        }

        /// <summary>
        /// Both lists are get-only and are only cleared, never replaced, so a reference taken
        /// earlier still points at the current list.
        /// </summary>
        public List<AIPosdata> PosDataList { get; } = new List<AIPosdata>();
        public List<AIPosdata> DrawDataList { get; } = new List<AIPosdata>();
        public bool NiEATAI_end { get; set; }
        public bool DrawStart { get; set; }
        /// <summary>
        /// The private setter means the connection can only be set in CreateInstance.
        /// </summary>
        public ConnectingDevice Connection { get; private set; }

        public static WizardNiEATAI CreateInstance(ConnectingDevice connection)
        {
            return new WizardNiEATAI { Connection = connection };
        }

        /// <summary>
        /// AI学習を始める。学習はオプションボードが行い、ここでは前回の記録を消して終了要求を解除する。
        /// </summary>
        public void Learn(int startPosition, string startDistance, string distance, string speed, int checkNum, int timeOut,
            bool selectPNR1, int deviationRange, string maximumTorque, string extraTorque, string stopTime)
        {
            // The previous run's results and drawing points are dropped first, then NiEATAI_end is
            // cleared so the new run is not treated as finished.
            PosDataList.Clear();
            DrawDataList.Clear();
            NiEATAI_end = false;
        }
    }
}
