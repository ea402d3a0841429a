/*
 * Computes motor acceleration, timing and torque figures for a point-to-point move by filling in
 * one shared MotionSetting object. MotionSettingCalc runs six steps in a fixed order, and each
 * step reads fields that earlier steps wrote. Speed and inertia are completed first, then the
 * acceleration and deceleration times. Next comes the move profile, which either has a
 * constant-speed segment or does not, then the peak torques, and last an RMS torque ratio checked
 * against a threshold. The bool results of the helper steps are ignored, so a step that gives up
 * leaves its fields as they were and later steps still use them.
 */
using System;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// 加減速運転時間の計算クラス
    /// </summary>
    public static class MotionCalculation
    {
        /// <summary>
        /// 加減速運転時間計算のサンプルコードです。
        /// </summary>
        public static void DebugRun()
        {
            // Sample input: v0 and n0 are both positive, so MotorSpdSetting keeps them. j_l is
            // left at 0, so InertiaRatioCalc derives it as ja - jm = 0.3.
            MotionSetting setting = new MotionSetting();
            setting.jm = 0.00039;
            setting.ja = 0.30039;
            setting.s = 360;
            setting.ttar = 0.5;
            setting.t_s = 0.5;
            setting.v0 = 1800;
            setting.n0 = 5;
            setting.tm = 4.2;
            setting.tpm = 10.5;
            // With these inputs ta ≈ 1.404 and td ≈ 1.296. sa + sd ≈ 2683 is far above s = 360, so
            // the profile takes the branch without a constant-speed segment.
            MotionSettingCalc(setting);
            Console.WriteLine(setting.ToString());

        }
        /// <summary>	加減速運転時間
        /// </summary>
        /// <param name="ms"></param>
        public static void MotionSettingCalc(MotionSetting ms)
        {
            // Order matters: ta and td need v0 and j_l, the profile and torques need ta and td,
            // and the RMS step needs both the profile and the torques. Each step reads only fields
            // on ms.
            MotorSpdSetting(ms);
            InertiaRatioCalc(ms);           // 負荷イナーシャ比
            MotorAccDecTimeCalc(ms);
            PositioningTimeCalc(ms);
            OperatingTrqCalc(ms);
            JikkourituCalc(ms);
        }

        /// <summary>
        /// モータ回転数速度の設定値を確認します。
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        private static bool MotorSpdSetting(MotionSetting ms)
        {
            //　速度が入っている場合は回転へ
            if ((0 < ms.v0) && (0 < ms.n0))
            {
                // When both are given, neither is recomputed, even if they disagree with each
                // other.
                return true;
            }

            // Derives the missing value with a factor of 360: v0 = 1800 gives n0 = 5, and n0 = 5
            // gives v0 = 1800.
            if (0 < ms.v0)
            {
                ms.n0 = ms.v0 / 360;
            }
            else if (0 < ms.n0)
            {
                ms.v0 = ms.n0 * 360;
            }
            else
            {
                // When neither is positive, both stay as they are, and the later steps use them as
                // is.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 負荷イナーシャ比を取得します。
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        private static bool InertiaRatioCalc(MotionSetting ms)
        {
            // モータイナーシャ[kg*m2]　=0超～
            if (ms.jm <= 0)
            {
                // A non-positive motor inertia would make the ratio undefined, so jr and j_l are
                // left unchanged.
                return false;
            }
            // An explicitly given load inertia takes precedence over deriving it from ja.
            if (0 < ms.j_l)
            {
                ms.jr = ms.j_l / ms.jm;
                return true;
            }

            // Otherwise the load part is the total minus the motor inertia. With DebugRun's
            // numbers, 0.30039 - 0.00039 = 0.3, so jr ≈ 769.2.
            double tmp_j_l = (ms.ja - ms.jm);
            if (tmp_j_l < 0)
            {
                // When the total is below the motor inertia, jr is forced to 0 and j_l is not
                // written.
                ms.jr = 0;
                return false;
            }
            ms.j_l = tmp_j_l;
            ms.jr = tmp_j_l / ms.jm;
            return true;
        }

        private static readonly int ACC_DEC_TIME_DIGITS = 4;
        private static readonly string ACC_DEC_TIME_DIGITS_STRING = "0.0000";

        /// <summary>
        /// Acceleration time is the rotation term 2π·v0/360 times the total inertia, divided by
        /// what is left of tpm after subtracting tm·k_1 + tl1, then scaled by k_2. DebugRun gives
        /// 2π·5·0.30039 ≈ 9.437, and 9.437 / (10.5 - 0.42) · 1.5 ≈ 1.404. If tpm equals the
        /// subtracted torque, ta is infinite; if tpm is smaller, ta is negative.
        /// </summary>
        private static void MotorAccDecTimeCalc(MotionSetting setting)
        {
            // 加減速時間を取得する
            setting.ta = 2 * Math.PI * setting.v0 / 360 * (setting.jm + setting.j_l) / (setting.tpm - (setting.tm * setting.k_1 + setting.tl1)) * setting.k_2;
            // Deceleration adds that same torque instead of subtracting it, so td < ta whenever
            // tm·k_1 + tl1 > 0. With DebugRun's numbers, 9.437 / 10.92 · 1.5 ≈ 1.296.
            setting.td = 2 * Math.PI * setting.v0 / 360 * (setting.jm + setting.j_l) / (setting.tpm + (setting.tm * setting.k_1 + setting.tl1)) * setting.k_2;
        }

        /// <summary>
        /// 丸め桁数設定
        /// </summary>
        public enum DigitSelection
        {
            /// <summary>
            /// Rounding mode used by GetDigitValue and GetPercentValue; any value not listed here
            /// makes both return 0.
            /// </summary>
            Round = 0,
            RoundUp = 1,
            RoundDown = 2
        }

        /// <summary>
        /// Zero and negative inputs return 0 before any rounding, so the result is never negative.
        /// Round uses Math.Round's default midpoint-to-even rule, so 2.5 at 0 digits gives 2.
        /// </summary>
        public static double GetDigitValue(double data, int digits, DigitSelection digitSel)
        {
            if (data <= 0)
            {
                return 0;
            }
            
            switch (digitSel)
            {
                case DigitSelection.Round:
                    return Math.Round(data, digits);
                case DigitSelection.RoundDown:
                    return UnitUtility.ToRoundDown(data, digits);
                case DigitSelection.RoundUp:
                    return UnitUtility.ToRoundUp(data, digits);
                default:
                    return 0;
            }
        }
        /// <summary>
        /// 加速S時間設定が、入力位置の場合．加速時間の10%
        /// </summary>
        /// <param name="ms"></param>
        private static void GetScurveTime(MotionSetting ms)
        {
            // Without a positive ta there is no S-curve time.
            if (ms.ta <= 0)
            {
                ms.t_4 = 0;
                return;
            }
            // t_4 is the fraction sr of ta. With the default sr = 0.1 and ta ≈ 1.404, t_4 ≈ 0.140.
            // An sr of 0 or less turns the S-curve off.
            if(0 < ms.sr)
            {
                ms.t_4 = ms.ta * ms.sr;
            }
            else
            {
                ms.t_4 = 0;
            }
        }
        /// <summary>
        /// Scales a ratio to percent before rounding, so 0.8 becomes 80. Unlike GetDigitValue,
        /// negative values are kept.
        /// </summary>
        public static double GetPercentValue(double val ,int digits, DigitSelection digitSel)
        {
            switch (digitSel)
            {
                case DigitSelection.Round:
                    return Math.Round(val * 100, digits);
                case DigitSelection.RoundDown:
                    return UnitUtility.ToRoundDown(val * 100, digits);
                case DigitSelection.RoundUp:
                    return UnitUtility.ToRoundUp(val * 100, digits);
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Chooses the move profile by comparing the distance needed to reach v0 and stop again (sa
        /// + sd) with the move distance s. Each branch zeroes the other branch's fields, so no
        /// values from an earlier call remain. t_3 and t_5 are read here but come only from the
        /// caller.
        /// </summary>
        private static void PositioningTimeCalc(MotionSetting ms)
        {
            GetScurveTime(ms);

            // The ramp distance counts the S-curve time once: (ta + t_4)·v0/2. DebugRun gives
            // (1.404 + 0.140)·900 ≈ 1390.
            ms.sa = (ms.ta + ms.t_4) * ms.v0 / 2;       // 加速距離

            ms.sd = (ms.td + ms.t_4) * ms.v0 / 2;       // 減速距離

            // When the move is too short to reach v0, s is split between acceleration and
            // deceleration in the ratio ta : td. For example, sa1 = 360·1.404/2.700 ≈ 187.2.
            if((ms.sa + ms.sd) >= ms.s)
            {
                /** 加速距離 */
                ms.sa1 = ms.s * ms.ta / (ms.ta + ms.td);

                /** 減速距離'  */
                ms.sd1 = ms.s * ms.td / (ms.ta + ms.td);

                /// 距離sa1の実行加速時間。 */
                ms.ta1 = Math.Sqrt((ms.sa1) / (ms.ta * ms.v0 / 2)) * ms.ta + ms.t_4 / 2;

                /// 距離sd1の実行加速時間。 */
                ms.td1 = Math.Sqrt((ms.sd1) / (ms.td * ms.v0 / 2)) * ms.td + ms.t_4 / 2;

                /// 距離sd1上限速度。 */
                ms.v_1 = (ms.sa1 + Math.Pow(ms.t_4, 2) * ms.v0 / (ms.td * 2 * 4)) / ms.ta1 * 2;

                /// 距離s-sa-sd上限時間。 */
                ms.t_1 = ms.ta1 + ms.td1 + ms.t_3 + ms.t_5;

                /// ttar値以下の場合。 */
                ms.targetTimeClear = ms.t_1 < ms.ttar;

                /// 投入機の周期値tt + t3。 */
                ms.tt_1 = ms.t_1 + ms.t_s;

                /// 加減速直線運転の場合。 */
                ms.constantSpdRange = false;

                /// 距離s-sa-sd。 */
                ms.s_2 = 0;
                /// 距離s-sa-sdの実行加速時間。 */
                ms.t_2 = 0;
                /// 直線加減速運転の時間。 */
                ms.t = 0;
                /// 投入機の周期値tt。 */
                ms.tt = 0;
            }
            else
            {
                /// 距離s-sa-sd。 */
                ms.s_2 = ms.s - ms.sa - ms.sd;

                /// 距離s-sa-sdの実行加速時間。 */
                ms.t_2 = ms.s_2 / ms.v0;

                /// 直線加減速運動 */
                ms.t = ms.ta + ms.td + ms.t_2 + ms.t_3 + 2 * ms.t_4 + ms.t_5;

                // The cycle time adds the hand-over time t_s to the move time. JikkourituCalc
                // divides by this value in the constant-speed case.
                ms.tt = ms.t + ms.t_s;

                /// ttar値以下の場合。 */
                ms.targetTimeClear = ms.t < ms.ttar;

                /// 加速/減速運動。 */
                ms.constantSpdRange = true;

                // Clears the short-move results so that values from a previous call are not
                // mistaken for this call's.
                ms.tt_1 = 0;
                ms.sa1 = 0;
                ms.sd1 = 0;
                ms.ta1 = 0;
                ms.td1 = 0;
                ms.v_1 = 0;
                ms.t_1 = 0;
            }
        }

        /// <summary>
        /// Peak torques take the inertia term 2π·n0·(jm + j_l), divide it by ta (or td), and add
        /// the constant load tm·k_1 + tl1. The S-curve variants tps and tbs use half the inertia
        /// term, and the deceleration torques subtract it. tpr and tbr express tp and tb as
        /// multiples of tm. A zero ta or td makes the results infinite.
        /// </summary>
        private static void OperatingTrqCalc(MotionSetting ms)
        {
            ms.tp = ((2 * Math.PI * ms.n0 * (ms.jm + ms.j_l) / ms.ta) + ms.tm * ms.k_1 + ms.tl1);       // 加速時間最大トルク
            ms.tpr = ms.tp / ms.tm;                                                                     // 加速時間最大トルクApn
            ms.tps = ((2 * Math.PI * ms.n0 * (ms.jm + ms.j_l) * 0.5 / ms.ta) + ms.tm * ms.k_1 + ms.tl1); // 加速S時間最大トルク
            ms.tb = (-(2 * Math.PI * ms.n0 * (ms.jm + ms.j_l) / ms.td) + ms.tm * ms.k_1 + ms.tl1);      // 減速時間最大トルク
            ms.tbr = ms.tb / ms.tm;                                                                     // 減速時間最大トルクApn
            ms.tbs = (-(2 * Math.PI * ms.n0 * (ms.jm + ms.j_l) * 0.5 / ms.td) + ms.tm * ms.k_1 + ms.tl1);  // 減速S時間最大トルク
        }


        /// <summary>
        /// Computes the RMS torque over one cycle: each squared torque is weighted by how long it
        /// lasts, the sum is divided by the cycle time, and the square root is taken. The branch
        /// test is the complement of PositioningTimeCalc's, so the constant-speed sum is paired
        /// with tt and the short-move sum with tt_1.
        /// </summary>
        private static void JikkourituCalc(MotionSetting ms)
        {
            // 距離sa+sdの場合。
            if ((ms.sa + ms.sd) < ms.s)
            {
                // The segments are: t_3 and t_s at tm·k_1 + tl2, an S-curve piece on each side of
                // each ramp, the rest of each ramp, and t_2 and t_5 at tm·k_1 + tl1.
                ms.trms = Math.Sqrt(
                    (
                    Math.Pow(ms.tm * ms.k_1 + ms.tl2, 2) * ms.t_3 +
                    Math.Pow(ms.tps, 2) * ms.t_4 +
                    Math.Pow(ms.tp, 2) * (ms.ta - ms.t_4) +
                    Math.Pow(ms.tps, 2) * ms.t_4 +
                    Math.Pow(ms.tm * ms.k_1 + ms.tl1, 2) * ms.t_2 +
                    Math.Pow(ms.tbs, 2) * ms.t_4 +
                    Math.Pow(ms.tb, 2) * (ms.td - ms.t_4) +
                    Math.Pow(ms.tbs, 2) * ms.t_4 +
                    Math.Pow(ms.tm * ms.k_1 + ms.tl1, 2) * ms.t_5 +
                    Math.Pow(ms.tm * ms.k_1 + ms.tl2, 2) * ms.t_s
                    ) / ms.tt);
                //'tt=t+ts
            }
            else
            {
                // In a short move the ramp times come from ta1 and td1 with 1.5·t_4 taken out.
                // There is no t_2 term because there is no constant-speed segment.
                ms.trms = Math.Sqrt((
                    Math.Pow(ms.tm * ms.k_1 + ms.tl2, 2) * ms.t_3 +
                    Math.Pow(ms.tps, 2) * ms.t_4 +    //加速S時間最大トルク
                    Math.Pow(ms.tp, 2) * (ms.ta1 - 1.5 * ms.t_4) +
                    Math.Pow(ms.tps, 2) * ms.t_4 * 0.5 +
                    Math.Pow(ms.tbs, 2) * ms.t_4 * 0.5 +
                    Math.Pow(ms.tb, 2) * (ms.td1 - 1.5 * ms.t_4) +
                    Math.Pow(ms.tbs, 2) * ms.t_4 +
                    Math.Pow(ms.tm * ms.k_1 + ms.tl1, 2) * ms.t_5 +
                    Math.Pow(ms.tm * ms.k_1 + ms.tl2, 2) * ms.t_s) / ms.tt_1);
                //'tt1=t1+ts
            }
            // rms is trms as a multiple of the continuous torque tm. The check passes when rms is
            // at most rmsJudgmentStdValue, which is 0.8 by default.
            ms.rms = ms.trms / ms.tm;                       // 実効Apn
            ms.rmsJudgmentResult = ms.rms <= ms.rmsJudgmentStdValue;
        }

        /// <summary>
        /// Holds both the caller's inputs (distance, times, speeds, inertias, torques,
        /// coefficients, t_3 and t_5) and every result. MotionSettingCalc writes the results in
        /// place, and it may fill in v0, n0 and j_l from the other inputs.
        /// </summary>
        public class MotionSetting
        {
            //--------------------------------------------------------------------------------
            // 以下は外部入力パラメータ
            //--------------------------------------------------------------------------------

            /// <summary>移動距離(L(m))</summary>
            public double s;
            /// <summary>位置決め時間(ttar)</summary>
            public double ttar;
            /// <summary>お渡し時間ts</summary>
            public double t_s;
            /// <summary>モータ回転数(N0(rpm))</summary>
            public double n0;
            /// <summary>ボール速度(V0(deg/s))</summary>
            public double v0;
            /// <summary>モータイナーシャ(Jm)</summary>
            public double jm;
            /// <summary>合計イナーシャ(Ja)</summary>
            public double ja;
            /// <summary>負荷イナーシャ(JL)</summary>
            public double j_l;
            /// <summary>Jl/Jm(JL/Jm)</summary>
            public double jr;
            /// <summary>標準モータ連続トルク(Tm)</summary>
            public double tm;
            /// <summary>標準モータ瞬時トルク(Tpm)</summary>
            public double tpm;
            /// <summary>フリクション(Tl1)</summary>
            public double tl1;
            /// <summary>重力トルク(Tl2)</summary>
            public double tl2;

            /// <summary>加速時間最大トルク用 係数</summary>
            public double k_1 = 0.1;

            /// <summary>トルク範囲 係数1</summary>
            public double k_2 = 1.5;

            // 加速時間
            //=(2πn*v0/360)*(jm(kg・m2)+JL)/(tpm-(tm*k_1+tl))*k_2
            //ta, td

            /// <summary>加速時間</summary>
            public double ta;

            /// <summary>減速時間</summary>
            public double td;

            /// <summary>加速S時間設定がrateの場合の指定倍率</summary>
            public double sr = 0.1;

            /// <summary>距離(S-Sa-Sd)</summary>
            public double t_2;

            /// <summary>干渉回避時間(t3)</summary>
            public double t_3;

            /// <summary>加速S時間</summary>
            public double t_4;

            /// <summary>位置決め完了時間(t5)</summary>
            public double t_5;

            /// <summary>加速距離</summary>
            public double sa;

            /// <summary>減速距離</summary>
            public double sd;

            /// <summary>距離s-sa-sd。 */</summary>
            public double s_2;

            /// <summary>加速距離sa1 */</summary>
            public double sa1;

            /// <summary>減速距離sd1 */</summary>
            public double sd1;

            /// <summary>加速時間sa1 */</summary>
            public double ta1;

            /// <summary>減速時間sd1 */</summary>
            public double td1;

            /// <summary>上限速度(v1)</summary>
            public double v_1;

            /// <summary>上限時間(t1)</summary>
            public double t_1;

            /// <summary>ttar値以下の場合。 */</summary>
            public bool targetTimeClear;

            /// <summary>加速/減速運動。 */</summary>
            public bool constantSpdRange;

            /// <summary>直線加減速運動</summary>
            public double t;
            /// <summary>投入機の周期値tt</summary>
            public double tt;

            /// <summary>投入機の周期値(tt1)</summary>
            public double tt_1;

            /// <summary>加速時間トルクTp</summary>
            public double tp;

            /// <summary>定格トルクTpn</summary>
            public double tpr;

            /// <summary>
            /// S-curve acceleration torque, written by OperatingTrqCalc.
            /// </summary>
            public double tps;

            /// <summary>
            /// tb, tbr and tbs are the deceleration counterparts of tp, tpr and tps, with the
            /// inertia term subtracted.
            /// </summary>
            public double tb;
            public double tbr;
            public double tbs;
            /// <summary>
            /// trms is the RMS torque from JikkourituCalc, and rms is trms divided by tm.
            /// </summary>
            public double trms;
            public double rms;
            public double rmsJudgmentStdValue = 0.8; // 実効値判定基準値
            /// <summary>
            /// True when rms does not exceed rmsJudgmentStdValue.
            /// </summary>
            public bool rmsJudgmentResult;
        }
    }
}
