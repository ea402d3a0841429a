/*
 * Prepares and starts a positioning test run on a drive reached over a USB link. It reads drive
 * parameters, turns the entered distance, speed and stop time into command-unit integers, and
 * derives acceleration, deceleration and S-curve times from motor torque and load inertia. It then
 * writes the start-position move and completion settings to the device before triggering motion.
 * Unit state is shared through fields and the data set: CommandUnit, CommandUnitInv,
 * movecorrection, dividendratio, EncoderPulse and RatedSpeed. CalcMotorAccDecS uses dividendratio
 * without reading it, so RecieveOperationParameters or TestRunRestart must have set it first.
 * Small helpers wrap raw word, long and bit access, the stop commands and digit extraction.
 */
using System;
#region using句
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;

#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>アイランド位置決め運転測定機能のビューモデルクラス。</summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        #region 開始前処理

        /// <summary>運転測定処理で動かす値チェック兼移動開始</summary>
        public bool TestRunRestart()
        {
            //アプリケーションデータオブジェクトの取得
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            //運転中フラグが0になるまで待つ
            DateTime dt = DateTime.Now;
            // Wait at most two seconds for the running flag to clear. Each IsRunningFromDevice
            // call sleeps 100 ms before reading, so the loop polls about twenty times before
            // giving up with false. A closed link or a failed read counts as not running and ends
            // the wait at once.
            TimeSpan ts = new TimeSpan(0, 0, 2);
            while (IsRunningFromDevice())
            {
                if (DateTime.Now - dt > ts)
                {
                    return false;
                }
            }
            OscTestlog = (DateTime.Now.ToString() + "\t----------共振確認後の動作開始----------");

            // Shared singleton carrying the accumulated encoder pulse, the direction index, the
            // wizard step and the completion-check texts used below.
            ObdeLorData obdelorData = ObdeLorData.Instance;

            int currentpulse = usb.ReadLongData(Usb.DeviceTypes.WORD_DEVICE, 46, Usb.AccessModeCheck.WithProtect);

            // Pulses still to travel to the start position, in encoder pulses, are the accumulated
            // count minus the current reading. Int64 keeps the subtraction from wrapping before
            // the range check. Example: accumulated 1000 and current 300 give 700.
            Int64 startposisa = obdelorData.AccumEncoderPulse - currentpulse;
            OscTestlog = (DateTime.Now.ToString() + "\tcurrentpulse\t" + currentpulse.ToString());
            OscTestlog = (DateTime.Now.ToString() + "\t開始位置への移動pulse\t" + startposisa.ToString());

            // Only direction index 0 moves to a start position. Only that case stops when the
            // distance does not fit in an int, because the cast to StartMove would wrap.
            if ((Math.Abs(startposisa) > (Int64)System.Int32.MaxValue) && obdelorData.DirectionIndex == 0)
            {
                OscTestlog = (DateTime.Now.ToString() + "\t開始位置がオーバフローするような位置\t" + startposisa.ToString());
                //始点へ既に移動しているように見えているので、強制的に次へ進める
                if (obdelorData.NiEATstep != ObdeLorData.step.BACK && obdelorData.HideAndClose > 1)
                {
                    obdelorData.NiEATstep = ObdeLorData.step.END_UPDATE;
                }
                // Abort path: stop redrawing, show the status text, re-enable the controls, save
                // the log and let the window check whether to close. The false return tells the
                // caller not to start.
                drawTimer_.Stop();
                beginningEnable = false;
                if (obdelorData != null)
                {
                    obdelorData.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus13");
                }

                beginningEnable = true; 
                SettinEnable = true;

                LogSave();
                CheckWindowEnd();

                return false;
            }
            // For direction index 0 the check above guarantees the Int64 value fits here.
            int StartMove = (int)startposisa;

            // A zero pulse count from P164Devicenum falls back to EncoderPulse, or to a fixed
            // count when VPHType reports 2. CalcMotorAccDecS and RecieveOperationParameters repeat
            // the same rule, and all three must agree.
            int PulseNumber = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, P164Devicenum, Usb.AccessModeCheck.WithProtect);

            if (PulseNumber == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.WithProtect) != 2)
                {
                    PulseNumber = EncoderPulse;
                }
                else
                {
                    PulseNumber = 4194304;
                }
            }
            // A zero numerator or denominator is replaced by 1 so the ratio below never divides by
            // zero. Example: numerator 1 and denominator 4 give a dividendratio of 4.
            numerator = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, 5324, Usb.AccessModeCheck.WithProtect);
            if (numerator == 0) { numerator = 1; }
            denominator = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, 5326, Usb.AccessModeCheck.WithProtect);
            if (denominator == 0) { denominator = 1; }

            dividendratio = (double)denominator / (double)numerator;

            // movecorrection is PulseNumber over 360, times CommandUnit. Example: 360000 pulses
            // and unit 0.001 give 1000 × 0.001 = 1.
            movecorrection = PulseNumber / 360.0 * ds.CommandUnit;

            // Encoder pulses are divided by EncoderPulse to get revolutions, scaled by
            // PulseNumber, then divided by the gear ratio. The cast truncates toward zero.
            // Example: 700 / 1000 × 2000 / 2 = 700.
            StartMove = (int)(StartMove / (double)EncoderPulse * PulseNumber / dividendratio);

            // Direction 0 writes the computed start move; every other direction writes 0, so no
            // approach move is made.
            if (obdelorData.DirectionIndex == 0)
            {
                usb.WriteLongData(Usb.DeviceTypes.LONG_DEVICE, StartPosDevicenum, StartMove);
                OscTestlog = (DateTime.Now.ToString() + "\t動作設定\t" + StartMove.ToString());
            }
            else
            {
                //Dsp設定
                usb.WriteLongData(Usb.DeviceTypes.LONG_DEVICE, StartPosDevicenum, 0);
            }
            // The value is read back from the device so the log shows what the device actually
            // holds, not what was sent.
            int rending = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, StartPosDevicenum, Usb.AccessModeCheck.WithProtect);
            OscTestlog = (DateTime.Now.ToString() + "\tStart position movement amount:" + rending.ToString());


            //Dsp設定
            usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 21070, int.Parse(obdelorData.CompleteCheckTimeText));
            // The three completion-check texts go to consecutive word devices. int.Parse throws on
            // non-numeric text, and the exception leaves the method with the earlier writes
            // already made.
            usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 21071, int.Parse(obdelorData.TimeOutText));
            usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 21072, int.Parse(obdelorData.CompleteCountText));
            usb.StartSelfDiagnosisMode("D900", -1);
            //指令停止
            usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 956, 1);
            // A 10 ms pause separates the stop command from the read of word device 900.
            System.Threading.Thread.Sleep(10);
            // Marks the measurement of this new run as not yet saved.
            obdelorData.OscSaved = false;
            //Dsp設定
            if (usb.ReadWordData(Usb.DeviceTypes.WORD_DEVICE, 900, Usb.AccessModeCheck.WithProtect) == 1)
            {
                // Writes 0 to word device 901 before writing 5. 0 is the same value
                // ForceStopExecute writes, so the start code follows a stop code.
                usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 901, 0);
                usb.WriteWordData(Usb.DeviceTypes.WORD_DEVICE, 901, 5);
            }
            // True is returned only here. Timeout and overflow paths return false without
            // starting.
            return true;
        }

        #region 基底パルス取得関連

        /// <summary>加減速時間調整値計算</summary>
        private bool CalcMotorAccDecS()
        {
            //アプリケーションデータオブジェクトの取得
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            #region 定格回転数考慮判定処理
            //入力値の回転数が定格回転数を超えてないか？判定
            int PulseNumber = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, P164Devicenum, Usb.AccessModeCheck.WithProtect);

            // Same zero-count fallback as in TestRunRestart.
            if (PulseNumber == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.WithProtect) != 2)
                {
                    PulseNumber = EncoderPulse;
                }
                else
                {
                    PulseNumber = 4194304;
                }

            }

            movecorrection = PulseNumber / 360.0 * ds.CommandUnit;
            // Tries three rated-speed devices in turn and keeps the first non-zero value. If all
            // three read zero, RatedSpeed stays 0.
            RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum3, Usb.AccessModeCheck.WithProtect);
            if (RatedSpeed == 0)
            {
                RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum2, Usb.AccessModeCheck.WithProtect);
                if (RatedSpeed == 0)
                {
                    RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum1, Usb.AccessModeCheck.WithProtect);
                }
            }
            double speed;
            // A text that does not parse leaves speed at 0. CommandUnitInv turns display units
            // into command pulses; for example "10.00" with unit 0.01 becomes 1000.
            double.TryParse(speedTextBox, out speed);
            speed *= ds.CommandUnitInv;
            // Top speed in command pulses per second from the rated speed, the pulse count and the
            // gear ratio; the request is clamped to it. Example: 3000000 / 1000 / 60 × 2000 / 2 =
            // 50000.
            double SpeedLimit = RatedSpeed / 1000 / 60 * PulseNumber / dividendratio;
            if (speed > SpeedLimit)
            {
                speed = SpeedLimit;
            }

            // RatedSpeed is rescaled in place, and CalcPositioningTime relies on this scale.
            // Example: 3000000 / 60 × 360 / 1000 = 18000. Each call re-reads the device first, so
            // repeated calls do not compound the scaling.
            RatedSpeed = RatedSpeed / 60 * 360 / 1000;
            #endregion

            #region トルク取得
            // TMAX stays 0, so the inertia term in the acceleration formula is the load inertia
            // alone.
            double TMAX = 0;

            // Inertia and viscous friction share the decimal exponent from InertiaRange. Example:
            // 1234 with range 3 becomes 1.234.
            LoadInertia = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, LoadInertiaDevicenum, Usb.AccessModeCheck.WithProtect);
            InertiaRange = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, InertiaRangeDevicenum, Usb.AccessModeCheck.WithProtect);
            LoadInertia *= Math.Pow(10, -InertiaRange);
            ViscousFriction = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, ViscousFrictionDevicenum, Usb.AccessModeCheck.WithProtect);
            ViscousFriction *= Math.Pow(10, -InertiaRange);

            //モータ定格出力トルク最大値
            double i = (double)(usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedCurrentDevicenum, Usb.AccessModeCheck.WithProtect)) / 1000;
            // The rated current is divided by 1000 and the torque constant by 10000; their product
            // is the rated torque. Example: 2500 and 5000 give 2.5 × 0.5 = 1.25.
            double v = (double)(usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, TorqueConstDevicenum, Usb.AccessModeCheck.WithProtect)) / 10000.0;

            double RatedTorh = i * v;

            double PermitRatedTorh = RatedTorh * MotorMaxCurrent / 100;

            // ReadLongData returns an int, so / 10 truncates (2505 becomes 250). MotorMaxCurrent
            // is clamped to this limit first. MotorMinCurrent copies it before the MaxTorque
            // clamp, so the minimum is bounded only by this limit and MinTorque.
            double Maxtorque = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, SEL0TorqueLimitDevicenum, Usb.AccessModeCheck.WithProtect) / 10;
            if (MotorMaxCurrent > Maxtorque)
            {
                MotorMaxCurrent = Maxtorque;
            }

            MotorMinCurrent = MotorMaxCurrent;


            Maxtorque = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, MaxTorqueDevicenum, Usb.AccessModeCheck.WithProtect) / 10;
            if (MotorMaxCurrent > Maxtorque)
            {
                MotorMaxCurrent = Maxtorque;
            }
            // Allowed torque is recomputed from the final MotorMaxCurrent percentage. Example:
            // 1.25 × 200 / 100 = 2.5.
            PermitRatedTorh = RatedTorh * MotorMaxCurrent / 100;

            double MinTorque = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, MinTorqueDevicenum, Usb.AccessModeCheck.WithProtect) / 10;
            if (MotorMinCurrent > MinTorque)
            {
                MotorMinCurrent = MinTorque;
            }

            #endregion


            #region 加速制動時定数採用比率

            // The torque available for acceleration is the allowed torque minus this share of
            // rated torque and q. Example: 2.5 − 0.125 = 2.375.
            double ResistanceRatio = 0.1;

            double q = 0;

            #endregion

            #region 加速制動時間付属パラメータ
            // 加減速上昇係数を取得
            double ddd = oscData_.Condition.RiseCoefficient;
            #endregion

            #region 測定条件値記憶

            // The speed is truncated to an int. rambackupSpeed keeps it as the ceiling for the
            // stopper-check speed below.
            ds.Speed = (int)speed;
            rambackupSpeed = ds.Speed;
            // Time to reach rated speed: 2π × RatedSpeed / 360 × inertia / available torque ×
            // coefficient. The × 10000 stores tenths of a millisecond, matching the / 10.0 in the
            // logs. Example: 314.16 × 0.001 / 2.375 × 1 × 10000 = 1322, logged as 132.2 ms.
            ds.AccelerationTime = (int)(2 * Math.PI * RatedSpeed /
               360 * (TMAX + LoadInertia) / ((PermitRatedTorh - (RatedTorh * ResistanceRatio + q))) * ddd * 10000);

            ds.DecelerationTime = ds.AccelerationTime;


            // The S-curve time is the integer mean of both ramps, times SPercentage and atimeadj.
            ds.SShapeAccelDecelTime = (int)(((ds.AccelerationTime + ds.DecelerationTime) / 2) * SPercentage * atimeadj);
            // Over maxTime, both ramps are capped and the S-curve time is fixed at 20000, logged
            // as 2000 ms.
            if (ds.AccelerationTime > maxTime)
            {
                ds.AccelerationTime = maxTime;
                ds.DecelerationTime = maxTime;
                ds.SShapeAccelDecelTime = 200 * 100;
            }
            // double.Parse throws on text that does not parse, unlike the TryParse used for speed.
            targetDiff = double.Parse(movetimeTextBox);
            SettlingTime = double.Parse(settlingtimeTextBox);
            double posTime= CalcPositioningTime();

            ObdeLorData obdelorData = ObdeLorData.Instance;

            OscTestlog = ("DirectionIndex " + DirectionIndex.ToString() + "  distanceTextBox " + distanceTextBox + "  TargetTime " + targetDiff.ToString() + "sec  SettlingTime " + SettlingTime.ToString() + "sec  StopTime " + stoptimeTextBox + "sec  MaxSpeed " + speedTextBox + "/sec  CheckTime " + obdelorData.CompleteCheckTimeText + "msec  TimeOut " + obdelorData.TimeOutText + "msec  ComCount " + obdelorData.CompleteCountText + "times  AW " + obdelorData.AllowWidthTextBlock + "%  AL " + obdelorData.AllowLoadTextBlock + "%  Slevel " + obdelorData.SLevelTextBlock + "% StopperCheck " + StopperCheck.ToString() + " adjustmentcount " + obdelorData.adjustCountLimit.ToString() + "times gainlimit " + obdelorData.GainLimit.ToString());
            OscTestlog = ("ATime " + (ds.AccelerationTime / 10.0).ToString() + "ms  DTime " + (ds.DecelerationTime / 10.0).ToString() + "ms  STime " + (ds.SShapeAccelDecelTime / 10.0).ToString() + "ms  CalcTime " + posTime.ToString("f3") + "sec");

            // When Shortadjust is set, or the estimate is under 90% of the target, CalcAccDec
            // re-derives the ramps for the target minus settling. Example: target 1.0, settling
            // 0.2 and estimate 0.6 give CalcAccDec(0.7), since 0.6 < 0.9.
            if (Shortadjust || (targetDiff * 0.9) > posTime)
            {
                //短いモードを2回目以後に動かすためのサーフィクス、もしくは×0.9
                if (Shortadjust)
                {
                    CalcAccDec(targetDiff - SettlingTime);
                }
                else
                {
                    CalcAccDec(targetDiff * 0.9 - SettlingTime);
                }
                dontupTorque = true;
                posTime = CalcPositioningTime();
                OscTestlog = ("ATime " + (ds.AccelerationTime / 10.0).ToString() + "ms  DTime " + (ds.DecelerationTime / 10.0).ToString() + "ms  STime " + (ds.SShapeAccelDecelTime / 10.0).ToString() + "ms  CalcTime " + posTime.ToString("f3") + "sec");
            }
            DatatoBackup(ds);
            #endregion

            // The stopper check replaces the motion with a slow probe. Speed is PulseNumber / 18,
            // capped at the computed speed (2000 gives 111). Distance is doubled for non-zero
            // directions. ATEndstep records which path was taken.
            if (StopperCheck)
            {
                ATEndstep = 1;
                ds.Speed = PulseNumber / 18;
                if (obdelorData.DirectionIndex == 0)
                {
                    ds.Distance = rambackupMove;
                }
                else
                {
                    ds.Distance = rambackupMove * 2;
                }
                if (ds.Speed > rambackupSpeed)
                {
                    ds.Speed = rambackupSpeed;
                }
                ds.AccelerationTime = maxTime;
                ds.SShapeAccelDecelTime = 1000 * 10;
                // Encodes the stop time. 2000000 reads back as 2 s through the /1000/1000 in
                // RecieveOperationParameters, and the direction index is recovered there by % 100
                // / 10.
                int stoptime = 2000000 + (DirectionIndex * 10) + 2;
                // Example: DirectionIndex 3 gives 2000000 + 30 + 2 = 2000032.
                usb.WriteLongData(Usb.DeviceTypes.LONG_DEVICE, StoppingTimeDevicenum, stoptime);
                this.OscTestlog = (DateTime.Now.ToString() + "\t機械干渉確認をする");
                this.OscTestlog = (DateTime.Now.ToString() + "\tR6208 " + stoptime.ToString());
                this.OscTestlog = (DateTime.Now.ToString() + "\t干渉確認動作速度 " + ds.Speed.ToString());
                this.OscTestlog = (DateTime.Now.ToString() + "\t干渉確認動作角度 " + ds.Distance.ToString());
            }
            else
            {
                ATEndstep = 2;
                this.OscTestlog = (DateTime.Now.ToString() + "\t機械干渉確認をしない");
                // Without the stopper check, the check speed is only logged and nothing is written
                // to the device.
                this.OscTestlog = (DateTime.Now.ToString() + "\t干渉確認動作速度 " + ((int)(20 * movecorrection / dividendratio * ds.CommandUnitInv)).ToString());
                this.OscTestlog = (DateTime.Now.ToString() + "\tATEndstep " + ATEndstep.ToString());
            }
            // Every path returns false, so the result cannot tell callers whether the stopper
            // check was chosen; ATEndstep carries that.
            return false;
        }
        /// <summary>
        /// Estimates the time in seconds to move ds.Distance, plus SettlingTime, from the current
        /// ramp values and the rescaled RatedSpeed. The result is stored in Positioningtime, which
        /// IgnoreCount reads.
        /// </summary>
        private double CalcPositioningTime()
        {
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            //目標位置から進む力
            double targetV = ds.Speed * ds.CommandUnit * dividendratio / movecorrection;
            // Dividing by movecorrection cancels CommandUnit, leaving count × ratio × 360 /
            // PulseNumber. Example: distance 2000, ratio 2 and PulseNumber 2000 give 720.
            double targetPositionY = ds.Distance * ds.CommandUnit * dividendratio / movecorrection;


            // The fraction of rated speed scales each ramp, so a slower target reaches full speed
            // sooner.
            double time = targetV / RatedSpeed;//最大速度到達時間
            double dt1 = ds.AccelerationTime / 10000.0;//加速時間
            double dt2 = ds.DecelerationTime / 10000.0;//減速時間
            double dt4 = ds.SShapeAccelDecelTime / 10000.0;

            // Distance covered during a ramp is the area under it: the scaled ramp time plus the S
            // time, times half the speed.
            double accEnableY = ((dt1 * time) + dt4) * targetV / 2.0;//加速時に移動できる距離
            double decEnableY = ((dt2 * time) + dt4) * targetV / 2.0;//減速時に移動できる距離

            // When the two ramps alone cover the distance, the profile is triangular. The distance
            // is split by ramp ratio, and each ramp time shrinks by the square root of the share
            // it covers.
            if (accEnableY + decEnableY >= targetPositionY)
            {
                //台形補間されない
                double decY = targetPositionY*dt1/(dt1+dt2);//減速時に移動する距離
                double accY = targetPositionY*dt2/(dt1+dt2);//加速時に移動する距離

                double dt1worktime = Math.Sqrt(decY/((dt1 * time) * targetV/2.0))*dt1 * time +dt4/2.0;
                double dt2worktime = Math.Sqrt(accY/((dt2 * time) * targetV/2.0))*dt2 * time +dt4/2.0;

                Positioningtime = dt1worktime + dt2worktime + SettlingTime;
                return Positioningtime;
            }
            else
            {
                // Trapezoidal case: what the ramps leave is covered at constant speed. Example:
                // 720 − 100 − 100 at speed 520 takes 1 s.
                double targetPositionT = (targetPositionY - accEnableY - decEnableY) / targetV;        //一定速度で移動する時間
                Positioningtime = (dt1+dt2) * time + targetPositionT + (dt4 * 2) + SettlingTime;
                return Positioningtime;
            }
        }
        #endregion

        /// <summary>
        /// 入力値のチェック
        /// </summary>
        /// <returns>true:問題無/false:問題有</returns>
        private bool InputValueCheck()
        {
            // All three checks run even after a failure, so every valid field is still written
            // into ds.
            bool result1 = this.DistanceInputCheck();
            bool result2 = this.SpeedInputCheck(result1);
            bool result3;
            bool temp = result1 & result2;
            result3 = this.StopTimeInputCheck(temp);

            return (result1 & result2 & result3);
        }

        /// <summary>
        ///  移動量入力値チェック処理
        /// </summary>
        private bool DistanceInputCheck()
        {
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            double temp = -100000000;
            // The decimal places shown follow the unit: 0.01 gives "f2".
            string fstr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            // Accepts 0 up to int.MaxValue command units, then rewrites the text in canonical
            // form. Example: "12.347" with unit 0.01 becomes 1235 and "12.35".
            bool result = double.TryParse(distanceTextBox, out temp) && (0 <= temp && temp <= ((2147483647.0) * ds.CommandUnit));
            if (result)
            {
                ds.Distance = (int)Math.Round(temp * ds.CommandUnitInv);
                distanceTextBox = (ds.Distance * ds.CommandUnit).ToString(fstr);
            }

            return (result);
        }

        /// <summary>
        ///     速度入力値チェック処理
        /// </summary>
        /// <param name="presence">
        ///     エラーなしならtrue/エラーありならfalseがくる
        /// </param>
        /// <returns>
        ///     判定結果がtrue（正しい：エラーなし）orfalse（間違っている：エラーあり）を返す
        /// </returns>
        private bool SpeedInputCheck(bool presence)
        {
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            double temp = -100000000;
            string fstr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            int Min = 0;
            int Max = 300 * 1000 * 1000;

            // Accepts 0 up to 300,000,000 command units, converted the same way as distance.
            bool result = double.TryParse(speedTextBox, out temp) && ((Min * ds.CommandUnit <= temp) && (temp <= Max * ds.CommandUnit));


            if (result)
            {
                ds.Speed = (int)Math.Round(temp * ds.CommandUnitInv);
                speedTextBox = (ds.Speed * ds.CommandUnit).ToString(fstr);
            }
            return (result);
        }

        /// <summary>
        ///     停止時間入力値チェック処理
        /// </summary>
        /// <param name="presence">
        ///     エラーなしならtrue/エラーありならfalseがくる
        /// </param>
        /// <returns>判定結果がtrue（正しい：エラーなし）orfalse（間違っている：エラーあり）が返る</returns>
        private bool StopTimeInputCheck(bool presence)
        {
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            bool result = true;
            double temp;
            if (!double.TryParse(stoptimeTextBox, out temp))
            {
                result = false;
            }
            else
            {
                // Stop time has no range check and is truncated to whole milliseconds; 0.25
                // becomes 250.
                ds.StopTime = (int)(temp * 1000); //[任意単位]に入力された値を[msec]に変換
            }

            return (result);
        }
        #endregion 開始前処理

        #region デバイス通信系

        #region 転送モード(運転指令)

        /// <summary>
        ///     デバイスから現在の測定単位を取得します。
        /// </summary>
        public void ReceiveDeviceCommandSettingUnit()
        {
            // With the link closed the unit fields keep their values. A failed read returns before
            // ds is touched.
            if (usb.IsOpen)
            {
                try
                {
                    // Digit 2 of the value is the setting unit and digit 3 the command unit.
                    // Example: 345 gives 4 and 3.
                    int operationUnit = usb.ReadLongData(Usb.DeviceTypes.WORD_DEVICE, SettingUnitDevicenum, Usb.AccessModeCheck.WithProtect);
                    //DSPから設定単位を取得
                    settingUnit = GetSpecifiedDigitValue(operationUnit, 2, 2);
                    //DSPから指令単位を取得
                    commandUnit = GetSpecifiedDigitValue(operationUnit, 3, 3);
                }
                catch
                {
                    return;
                }
            }

            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            double tmpvalue = 0.0;
            string tmpbuff = "";
            GlobalVariableSet.Instance.GetCommonPrecision(commandUnit, out tmpbuff);
            // The inverse is rounded to an int by CalcDoubleDivide. Example: a unit of 0.01 gives
            // 100. A precision text that does not parse leaves both values as they are.
            if (double.TryParse(tmpbuff, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out tmpvalue))
            {
                ds.CommandUnit = tmpvalue;
                ds.CommandUnitInv = CalcDoubleDivide(1, tmpvalue);
            }

            // Repeats the precision parse and also resets the entry texts to range prompts.
            SetCommandUnitAndSettingUnit(ds, commandUnit, settingUnit);
        }

        /// <summary>測定の指令単位を初期化</summary>
        public void RecieveOperationParameters()
        {
            PositioningTestOperationDataSet ds = this.Data as PositioningTestOperationDataSet;

            // EncoderPulse is kept for the pulse conversion in TestRunRestart and the zero-count
            // fallback.
            EncoderPulse = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, EncoderPulseDevicenum, Usb.AccessModeCheck.WithProtect);

            int PulseNumber = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, P164Devicenum, Usb.AccessModeCheck.WithProtect);
            if (PulseNumber == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.WithProtect) != 2)
                {
                    PulseNumber = EncoderPulse;
                }
                else
                {
                    PulseNumber = 4194304;
                }
            }

            movecorrection = PulseNumber / 360.0 * ds.CommandUnit;

            numerator = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, 5324, Usb.AccessModeCheck.WithProtect);
            if (numerator == 0) { numerator = 1; }
            denominator = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, 5326, Usb.AccessModeCheck.WithProtect);
            if (denominator == 0) { denominator = 1; }

            dividendratio = (double)denominator / (double)numerator;

            // The enable value is converted into the same pulse scale as the motion values.
            PermitAdjust = OscData.Condition.TestRunEnableValue * movecorrection * dividendratio;

            //Dsp設定
            double rambackup = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, PositioningAmountDevicenum, Usb.AccessModeCheck.WithProtect) * ds.CommandUnit;
            // Distance text is the stored device value in display units.
            distanceTextBox = rambackup.ToString();

            rambackup = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, PositioningSpeedDevicenum, Usb.AccessModeCheck.WithProtect) * ds.CommandUnit;
            // A stored speed of exactly 10000 after truncation is replaced by the rated-speed
            // limit, computed as in CalcMotorAccDecS. RatedSpeed is rescaled only in this branch.
            if ((int)rambackup == 10000)
            {
                //Dsp設定
                RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum3, Usb.AccessModeCheck.WithProtect);
                if (RatedSpeed == 0)
                {
                    RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum2, Usb.AccessModeCheck.WithProtect);
                    if (RatedSpeed == 0)
                    {
                        RatedSpeed = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, RatedSpeedDevicenum1, Usb.AccessModeCheck.WithProtect);
                    }
                }
                rambackup = RatedSpeed / 1000 / 60 * PulseNumber / dividendratio * ds.CommandUnit;
                RatedSpeed = RatedSpeed / 60 * 360 / 1000;
            }
            speedTextBox = rambackup.ToString();

            rambackup = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, 1208, Usb.AccessModeCheck.WithProtect);

            // The last two digits divided by 10 give the direction index; the value in
            // millionths gives the stop time in seconds.
            int cal = (int)(rambackup % 100) / 10;
            DirectionIndex = cal;
            // Example: 2000032 gives DirectionIndex 3 and a stop time text of "2.000032".
            rambackup = rambackup / 1000 / 1000;
            stoptimeTextBox = rambackup.ToString();

            //Dsp設定
            FBfilterSetting = usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, FBfilterSettingDevicenum, Usb.AccessModeCheck.WithProtect);
            //目標値平滑化処理サンプル回数処理
            if (FBfilterSetting > 1)
            {
                // A filter setting above 1 raises the flag and stores one less (4 becomes 3). A
                // setting of 1 or less clears the flag and leaves the value as read.
                FBupdateflag = true;
                FBfilterSetting = FBfilterSetting - 1;
            }
            else
            {
                FBupdateflag = false;
            }
        }

        #endregion

        #endregion デバイス通信系

        #region 共通処理
        /// <summary>引数の実数値を整数に丸める処理</summary>
        /// <param name="tmpDoubleVal">浮動小数点の数値</param>
        /// <param name="unit">経由単位</param>
        /// <returns>引数の実数値を丸めた数値</returns>
        private int CalcDoubleDivide(double tmpDoubleVal, double unit)
        {
            // Rounds a value to an int after shifting it by the decimal places of unit. Callers
            // pass 1 and the unit, so 0.01 yields 100 as its inverse.
            int val = 0;
            int tempIntVal = 0;
            double tempDoubleVal = tmpDoubleVal;

            int databit = 0;
            double statvar = 0.1;


            if (unit < 1.0)
            {
                //小数単位の場合
                int tekt = 0;
                // Counts decimal places by multiplying until the unit equals 1.0 exactly; 0.01
                // gives 2.
                while (unit != 1.0)
                {
                    //小数の左シフト
                    unit *= 10.0;
                    tekt++;
                }
                databit = tekt;
            }
            else
            {
                databit = 0;
            }

            for (int i = 0; i < databit; i++)
            {
                tempDoubleVal *= 10.0;
                statvar *= 0.1;
            }

            // Adding 0.5 before truncating rounds half up; the truncated value is kept for
            // comparison.
            tempIntVal = (int)tempDoubleVal;
            tempDoubleVal += 0.5;
            val = (int)tempDoubleVal;

            if (databit == 0)
            {
                return val;
            }

            // If rounding raised the value, it is final. Otherwise statvar (0.001 for two places)
            // absorbs error just below a boundary. Example: 99.4996 becomes 99.9996, and 0.9996 +
            // 0.001 exceeds 1, so 100 is returned.
            if (val - tempIntVal > 0)
            {
                return val;
            }
            else if ((int)(tempDoubleVal - val + statvar) > 0)
            {
                return (val + 1);
            }
            return val;
        }

        /// <summary>測定単位単位及び汎用単位を表示する処理</summary>
        /// <param name="ds">DataSetクラス</param>
        /// <param name="startCommandUnit">指令単位</param>
        /// <param name="startSettingUnit">設定単位</param>
        private void SetCommandUnitAndSettingUnit(PositioningTestOperationDataSet ds, int startCommandUnit, int startSettingUnit)
        {
            commandUnit = startCommandUnit;
            settingUnit = startSettingUnit;

            //汎用単位を表示する。
            if (startSettingUnit == 0)
            {
                // A setting unit of 0 shows no unit label; otherwise speed gets the unit followed
                // by "/sec".
                this.distanceUnitTextBlock = "";
                this.speedUnitTextBlock = "";
            }
            else
            {
                //測定単位単位を取得
                string dispUnit = "";
                GlobalVariableSet.Instance.GetCommonUnit(startSettingUnit, out dispUnit);

                this.distanceUnitTextBlock = dispUnit;
                this.speedUnitTextBlock = dispUnit + "/sec";
            }
            //指令単位設定値格納変数
            double tempCommandUnit = 0;

            //測定単位精度を取得
            string commandUnitFormat = "";

            //測定単位精度取得処理
            GlobalVariableSet.Instance.GetCommonPrecision(startCommandUnit, out commandUnitFormat);
            if (double.TryParse(commandUnitFormat, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out tempCommandUnit))
            {
                ds.CommandUnit = tempCommandUnit;
                ds.CommandUnitInv = CalcDoubleDivide(1, tempCommandUnit);
            }
            string format = "f" + Math.Abs(Math.Log10(ds.CommandUnit));
            // Entry texts are overwritten with range prompts built from GENERAL_RANGE, replacing
            // any values loaded earlier.
            this.distanceTextBox = String.Format(GENERAL_RANGE, 1, ((2147483647.0) * ds.CommandUnit).ToString(format));
            this.speedTextBox = String.Format(GENERAL_RANGE, 1, ((300 * 1000 * 1000) * ds.CommandUnit).ToString(format));
            this.movetimeTextBox = String.Format(GENERAL_RANGE, 0.001, 999.999);
            this.settlingtimeTextBox = String.Format(GENERAL_RANGE, 0.2, 999.999);
            this.stoptimeTextBox = String.Format(GENERAL_RANGE, 0.2, 999.999);
        }

        #region デバイス待機系

        /// <summary>デバイスから運転中確認結果を取得する。</summary>
        private bool IsRunningFromDevice()
        {
            if (usb.IsOpen)
            {
                try
                {
                    // The 100 ms sleep paces the wait loop in TestRunRestart. A closed link or a
                    // read exception reports not running.
                    System.Threading.Thread.Sleep(100);
                    return (usb.ReadWordData(Usb.DeviceTypes.WORD_DEVICE,
                                              902,
                                              Usb.AccessModeCheck.WithProtect) == 1);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>運転中停止ボタン押下時の減速停止処理</summary>
        public void DecelerationStop()
        {
            // Word device 901 takes stop codes: 999 here, 998 for cycle stop, 0 for forced stop.
            WriteDeviceValue(Usb.DeviceTypes.WORD_DEVICE, 901, DeviceValueTypes.Word, 999);
        }

        /// <summary>運転中停止ボタン押下時の指令完了停止処理</summary>
        public void CycleStop()
        {
            WriteDeviceValue(Usb.DeviceTypes.WORD_DEVICE, 901, DeviceValueTypes.Word, 998);
        }

        /// <summary>運転中停止ボタン押下時の強制停止処理</summary>
        private void ForceStopExecute()
        {
            WriteDeviceValue(Usb.DeviceTypes.WORD_DEVICE, 901, DeviceValueTypes.Word, 0);
        }

        #endregion デバイス待機系

        #region データ値関係

        /// <summary>指定デバイス値書込処理</summary>
        /// <param name="deviceType">コマンドデバイスタイプ</param>
        /// <param name="deviceNo">コマンドデバイス番号</param>
        /// <param name="deviceSize">デバイスタイプ</param>
        /// <param name="value">書込み数値</param>
        private void WriteDeviceValue(Usb.DeviceTypes deviceType, int deviceNo, DeviceValueTypes deviceSize, int value)
        {
            Logger.Debug(LOG_EVENT_ID, "WriteDeviceValue deviceType={0}, deviceNo={1}, deviceSize={2}, value={3}",
                         deviceType, deviceNo, deviceSize, value);
            // A bit is written as set for any non-zero value; an unlisted size writes nothing.
            switch (deviceSize)
            {
                case DeviceValueTypes.Long:
                    usb.WriteLongData(deviceType, deviceNo, value);
                    break;

                case DeviceValueTypes.Word:
                    usb.WriteWordData(deviceType, deviceNo, value);
                    break;

                case DeviceValueTypes.Bit:
                    usb.WriteBitData(deviceType, deviceNo, value != 0);
                    break;
            }
        }

        /// <summary>指定デバイス値読込処理</summary>
        /// <param name="deviceType">リードコマンドデバイスタイプ</param>
        /// <param name="deviceNo">リードコマンドデバイス番号</param>
        /// <param name="deviceSize">デバイスのタイプ</param>
        /// <returns>読込み数値</returns>
        private int ReadDeviceValue(Usb.DeviceTypes deviceType, int deviceNo, DeviceValueTypes deviceSize)
        {
            Logger.Debug(LOG_EVENT_ID, "ReadDeviceValue deviceType={0}, deviceNo={1}, deviceSize={2}",
                         deviceType, deviceNo, deviceSize);
            // Bits read back as 1 or 0; an unlisted size returns 0 without reading.
            switch (deviceSize)
            {
                case DeviceValueTypes.Long:
                    return usb.ReadLongData(deviceType, deviceNo, Usb.AccessModeCheck.WithProtect);

                case DeviceValueTypes.Word:
                    return usb.ReadWordData(deviceType, deviceNo, Usb.AccessModeCheck.WithProtect);

                case DeviceValueTypes.Bit:
                    return usb.ReadBitData(deviceType, deviceNo, Usb.AccessModeCheck.WithProtect) ? 1 : 0;

                default:
                    return 0;
            }
        }
        #endregion

        /// <summary>指定された桁数分の値を10進数で返す処理</summary>
        /// <param name="orgValue">変換元整数値</param>
        /// <param name="startPos">開始位置</param>
        /// <param name="endPos">終了位置</param>
        /// <returns>指定位置10進数値</returns>
        public int GetSpecifiedDigitValue(int orgValue, int startPos, int endPos)
        {
            // Digits are numbered from 1 at the ones place; the selected range is re-based to
            // start at the ones place. Example: 345 with 2 and 3 gives 4 + 3 × 10 = 34. Passing 0
            // and 0 returns the input, since the loop does not run.
            int outvalue = 0;
            int temp = 0;

            //全体を10進数で指定する場合は、入力値をそのまま返す。
            if (startPos == 0 && endPos == 0)
            {
                outvalue = orgValue;
            }

            // 最下位桁から10で割った余りを取得
            for (int i = 1; i <= endPos; i++)
            {
                temp = orgValue % 10; //余り
                orgValue /= 10; //値を10で割る

                if ((startPos <= i) && (i <= endPos))
                {
                    outvalue += temp * (int)Math.Pow(10, i - startPos);
                }
            }
            return outvalue;
        }
        #endregion 共通処理

        /// <summary>
        /// 捨てサンプル数を計算します
        /// </summary>
        /// <returns>捨てサンプル数</returns>
        public int IgnoreCount()
        {
            // Half the positioning time divided by the sample interval, with a floor of 15. Before
            // CalcPositioningTime sets Positioningtime, the result is 15. Example: 1.2 s at 0.01
            // gives 60.
            double measurement = Measurement.DataResolution.Value / 1000.0;
            int count = (int)(this.Positioningtime / measurement / 2);
            if (count < 15)
            {
                count = 15;
            }
            return count;
        }

        /// <summary>
        /// The three gain reads return the raw device values with no fallback or scaling.
        /// </summary>
        public int GetGainLv()
        {
            return usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, SpeedGainDevicenum, Usb.AccessModeCheck.WithProtect);
        }
        public int GetSpeedInt()
        {
            return usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, SpeedIntegralDevicenum, Usb.AccessModeCheck.WithProtect);
        }
        public int GetPosGain()
        {
            return usb.ReadLongData(Usb.DeviceTypes.LONG_DEVICE, PositionGainDevicenum, Usb.AccessModeCheck.WithProtect);
        }
    }
}
