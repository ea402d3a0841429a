/*
 * Runs the torque-based automatic adjustment of a positioning test on a connected device, along
 * with the notch-filter and low-speed gain steps that go with it. The measured peak torques of
 * each run go to CheckUseTorque or CheckUseTorquestep1, which compare them with fractions of
 * MotorMaxCurrent. They then rescale the acceleration, deceleration and S-shape times on the
 * shared PositioningTestOperationDataSet and write them to the device through ChangeAccDec or
 * UpDateAccDec. Counters kept across calls spread one decision over several runs. Failures go
 * through TrqCheckNG to StopandDataclear and CheckWindowEnd, and the notch methods use the device
 * numbers that NotchCheck queues in NotchEnable.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service.OscTest;
using System;
using System.Threading;
using System.Windows.Controls;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>
        /// Called once per run with that run's torque extremes. Returns false to ask for another
        /// run or after a failure, and true when the torques pass. Outside the dontupTorque path,
        /// each round discards one run (CheckTrqCount -1), adds up two runs (0 and 1), and decides
        /// on their average when the count reaches 2. It then sets the count back to -1.
        /// </summary>
        public bool CheckUseTorque(double min, double max, int dir)
        {
            // The limit each average is judged against, e.g. MotorMaxCurrent 300 gives 270.
            double ownmax = MotorMaxCurrent * 0.90;
            double tempmax;
            double tempmin;
            // dir picks which peak belongs to acceleration. For example, with dir 0, min -250 and
            // max 180, acceleration is 250 and deceleration is 180.
            if (dir == 1)
            {
                tempmax = max;
                tempmin = Math.Abs(min);
            }
            else
            {
                tempmax = Math.Abs(min);
                tempmin = max;
            }
            // Reached only after the dontupTorque branch below has returned with the count still
            // at 2. The else branch resets the count to -1, so from then on every call is a
            // single-run check.
            if(CheckTrqCount >= 2)
            {
                if (dontupTorque)
                {
                    // The larger of the two peaks is what gets checked against the 90% limit.
                    if (tempmax < tempmin)
                    {
                        tempmax = tempmin;
                    }
                    // trqngcount counts consecutive runs over the limit. The first over-limit run
                    // returns false so the test runs again, and a second one in a row fails. For
                    // example, peaks of 280 and then 275 against 270 call TrqCheckNG on the second
                    // call.
                    if (tempmax < ownmax)
                    {
                        trqngcount = 0;
                        return true;
                    }
                    else
                    {
                        trqngcount++;
                        if (trqngcount > 1)
                        {
                            TrqCheckNG();
                        }
                        return false;
                    }
                }
                else
                {
                    // Without dontupTorque, any run that arrives at this count passes unchecked.
                    return true;
                }
            }
            // trycount is only ever increased here, so it counts every accumulating or discarded
            // call across rounds. The 26th call to reach this point stops the adjustment.
            trqngcount = 0;
            trycount++;
            if (trycount > 25)
            {
                TrqCheckNG();
                return false;
            }

            // After a time change, the next run was measured with the new times still settling, so
            // it is thrown away and the sums start over from zero.
            if (CheckTrqCount == -1)
            {
                CheckTrqCount = 0;
                Aveacctrq = 0;
                Avedectrq = 0;
                return false;
            }

            OscTestlog = DateTime.Now.ToString() + "\tMaximum acceleration torque " + tempmax.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tMaximum deceleration torque " + tempmin.ToString();

            // Adds this run to the sums. With accelerations of 260 and 280, the sum is 540, and
            // after the division below the average is 270.
            CheckTrqCount++;
            Aveacctrq += tempmax;
            Avedectrq += tempmin;
            if (CheckTrqCount >= 2)
            {
                OscTestlog = DateTime.Now.ToString() + "\tCumulative acceleration maximum torque " + Aveacctrq.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tCumulative deceleration maximum torque " + Avedectrq.ToString();

                // CheckTrqCount is exactly 2 here, so these lines turn the sums into two-run
                // averages.
                Aveacctrq /= CheckTrqCount;
                Avedectrq /= CheckTrqCount;

                OscTestlog = DateTime.Now.ToString() + "\tMaximum 90% " + ownmax.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tMaximum acceleration torque " + Aveacctrq.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tMaximum deceleration torque " + Avedectrq.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + Positioningtime.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tTarget time " + targetDiff.ToString();
                int temp = 0;    //0:お手本通り 1:加速最大トルク９０％以上 2:減速最大トルク９０％以上 4:計算時間＞目標時間、5:1と4 6:2と4
                // The three checks set separate bits. For example, an average acceleration of 275
                // against 270, with Positioningtime above targetDiff, gives 1 + 4 = 5.
                if (Aveacctrq > ownmax)
                {
                    temp++;
                }
                if (Avedectrq > ownmax)
                {
                    temp += 2;
                }

                if (Positioningtime > targetDiff)
                {
                    temp += 4;
                }

                // With dontupTorque, the averaged result is final and nothing is rescaled. The
                // count is left at 2, so later calls take the single-run path at the top.
                if (dontupTorque)
                {
                    if(temp==0)
                    {
                        //最大化解除
                        UpdateStopTimeForAdjust();
                        return true;
                    }
                    else
                    {
                        //強制最大とトルクチェックはNG
                        TrqCheckNG();
                        return false;
                    }
                }
                else
                {
                    double max85 = 0;
                    // Code 8 is chosen only once per pass: when Shortadjust is set, nothing is
                    // over the limits and both averages are below 85%. For example, with a maximum
                    // of 300 the 85% limit is 255, so averages of 240 and 250 qualify. trqUpflag
                    // blocks a second shortening until case 0 clears it.
                    if (temp == 0 && !trqUpflag && Shortadjust)
                    {
                        max85 = MotorMaxCurrent * 0.85;
                        if (Aveacctrq < max85 && Avedectrq < max85)
                        {
                            temp = 8;
                            trqUpflag = true;
                        }
                    }

                    // Each case except 0 rescales the times from this run's peaks (tempmax and
                    // tempmin), not from the averages that picked the case. It then falls through
                    // to the -1 reset and returns false so the test runs again.
                    switch (temp)
                    {
                        case 0:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or less, deceleration 90% or less, calculation time < target time";
                            //１００％終了
                            OscTestlog = DateTime.Now.ToString() + "\tStart changing auto tuning level";

                            trqUpflag = false;
                            // Writes 1 to speed device 21040, the same write that SetAccDec and
                            // CheckUseTorquestep1 make on success.
                            usb.WriteWordData(Usb.DeviceTypes.Speed, 21040, 1);
                            return true;
                        case 1:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or more, deceleration 90% or less, calculation time < target time";
                            OscTestlog = DateTime.Now.ToString() + "\tExtend acceleration time and maintain deceleration time";

                            // Lengthens only the acceleration. If Positioningtime is still above
                            // targetDiff afterwards, the deceleration is also rescaled against the
                            // 90% level. Because its peak is under that level, this shortens it.
                            ChangeAccDec(1, 0, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            if (Positioningtime > targetDiff)
                            {
                                OscTestlog = DateTime.Now.ToString() + "\tThe deceleration time is shortened because the target is not reached by recalculation";
                                ChangeAccDec(0, 1, tempmax, tempmin, ownmax);
                                OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            }
                            break;
                        case 2:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or less, deceleration 90% or more, calculation time < target time";
                            OscTestlog = DateTime.Now.ToString() + "\tMaintain acceleration time and extend deceleration time";

                            // Mirror of case 1: lengthens the deceleration, then rescales the
                            // acceleration if the time target is still missed.
                            ChangeAccDec(0, 1, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            if (Positioningtime > targetDiff)
                            {
                                OscTestlog = DateTime.Now.ToString() + "\tAcceleration time is shortened because the target is not achieved by recalculation";
                                ChangeAccDec(1, 0, tempmax, tempmin, ownmax);
                                OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            }
                            break;
                        case 3:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or more, deceleration 90% or more, calculation time < target time";
                            OscTestlog = DateTime.Now.ToString() + "\tExtend acceleration time, extend deceleration time";

                            // Both peaks are over 90%, so both times are scaled up toward the 90%
                            // level.
                            ChangeAccDec(1, 1, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            break;
                        case 4:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or less, deceleration 90% or less, calculation time > target time";
                            OscTestlog = DateTime.Now.ToString() + "\tReduce acceleration time and reduce deceleration time";

                            // Cases 4, 5 and 6 all rescale both times. Each one moves by its own
                            // peak: a peak above ownmax lengthens its time, and a peak below
                            // ownmax shortens it.
                            ChangeAccDec(1, 1, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            break;
                        case 5:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or more, deceleration 90% or less, calculation time > target time";
                            OscTestlog = DateTime.Now.ToString() + "\tExtend acceleration time and shorten deceleration time";

                            ChangeAccDec(1, 1, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            break;
                        case 6:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or less, deceleration 90% or more, calculation time > target time";
                            OscTestlog = DateTime.Now.ToString() + "\tReduce acceleration time and extend deceleration time";

                            ChangeAccDec(1, 1, tempmax, tempmin, ownmax);
                            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
                            break;
                        // Only code 7 reaches here, meaning both torques are over the limit and
                        // the time is over the target, so adjustment stops.
                        default:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 90% or more, deceleration 90% or more, calculation time > target time";

                            TrqCheckNG();
                            break;
                        // Shortens both times toward the 85% level from this run's peaks. The case
                        // can follow default because every section ends in break.
                        case 8:
                            OscTestlog = DateTime.Now.ToString() + "\tAcceleration 85% or less, deceleration 85% or less, calculation time < target time";
                            if (!dontupTorque)
                            {
                                UpDateAccDec(tempmax, tempmin, max85);
                            }
                            break;
                    }
                    // Makes the next call discard its run, so that the new times are measured
                    // fresh.
                    CheckTrqCount = -1;
                }
            }
            // Reached after the first run of a pair, or after a time change.
            return false;
        }
        /// <summary>
        /// A single-run check against 99% of MotorMaxCurrent, with no averaging. Once it passes,
        /// CheckUseTorquestep1 sets CheckTrqCountstep1 to -1. From then on, calls return true
        /// straight away until that counter is set back.
        /// </summary>
        public bool CheckUseTorquestep1(double min, double max, int dir)
        {
            if (CheckTrqCountstep1 == -1)
            {
                return true;
            }
            // For example, a maximum of 300 gives a check limit of 297 and a retargeting level
            // (max80) of 240.
            double ownmax = MotorMaxCurrent * 0.99;
            double tempmax;
            double tempmin;
            int temp = 0;
            if (dir == 1)
            {
                tempmax = max;
                tempmin = Math.Abs(min);
            }
            else
            {
                tempmax = Math.Abs(min);
                tempmin = max;
            }

            OscTestlog = DateTime.Now.ToString() + "\tMaximum torque " + ownmax.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tMaximum acceleration torque " + tempmax.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tMaximum deceleration torque " + tempmin.ToString();

            double max80 = MotorMaxCurrent * 0.80;
            // Uses the same bit scheme as CheckUseTorque: 1 means acceleration is over the limit
            // and 2 means deceleration is over it. There is no time check.
            if (tempmax > ownmax)
            {
                temp++;
            }
            if (tempmin > ownmax)
            {
                temp = temp + 2;
            }

            // With dontupTorque, the times are never changed. A pass finishes the step and any
            // overuse stops the adjustment.
            if (dontupTorque)
            {
                if (temp == 0)
                {
                    //１００％終了
                    usb.WriteWordData(Usb.DeviceTypes.Speed, 21040, 1);
                    CheckTrqCountstep1 = -1;

                    return true;
                }
                else
                {
                    OscTestlog = DateTime.Now.ToString() + "\tMaximum torque used in operation for calculated time";

                    TrqCheckNG();
                    return false;
                }
            }

            switch (temp)
            {
                case 0:
                    //１００％終了
                    usb.WriteWordData(Usb.DeviceTypes.Speed, 21040, 1);
                    CheckTrqCountstep1 = -1;
                    return true;
                case 1:
                    OscTestlog = DateTime.Now.ToString() + "\tExcessive use of acceleration torque";
                    OscTestlog = DateTime.Now.ToString() + "\tExtend acceleration time";

                    // Retargets to 80%, not 99%, to leave margin. With a maximum of 300 and a peak
                    // of 310, the ratio is (610*609.9)/(540*539.9), about 1.276. Its square root
                    // is about 1.1297, so 1000 becomes 1129.
                    ChangeAccDec(1, 0, tempmax, tempmin, max80);

                    double temppp;
                    temppp = CalcPositioningTime();
                    OscTestlog = DateTime.Now.ToString() + "\tcalculation time " + temppp.ToString();
                    break;
                case 2:
                    OscTestlog = DateTime.Now.ToString() + "\tExcessive use of deceleration torque";
                    OscTestlog = DateTime.Now.ToString() + "\tExtend deceleration time";

                    ChangeAccDec(0, 1, tempmax, tempmin, max80);
                    double tempp;
                    tempp = CalcPositioningTime();
                    OscTestlog = DateTime.Now.ToString() + "\tcalculation time " + tempp.ToString();
                    break;
                case 3:
                    OscTestlog = DateTime.Now.ToString() + "\tExcessive use of acceleration / deceleration torque";
                    OscTestlog = DateTime.Now.ToString() + "\tExtend acceleration time, extend deceleration time";

                    ChangeAccDec(1, 1, tempmax, tempmin, max80);
                    double temp1;
                    temp1 = CalcPositioningTime();
                    OscTestlog = DateTime.Now.ToString() + "\tcalculation time " + temp1.ToString();
                    break;
                default:
                    OscTestlog = DateTime.Now.ToString() + "\tProgram error CheckUseTorquestep1";
                    TrqCheckNG();
                    break;
            }
            // Asks for another run with the changed times.
            return false;
        }

        /// <summary>
        /// The shared failure path. It sets the wizard status text when an ObdeLorData instance
        /// exists, logs, stops the test and clears its data, and then hands over to CheckWindowEnd,
        /// which may write back the backup and close the view.
        /// </summary>
        private void TrqCheckNG()
        {
            ObdeLorData data = ObdeLorData.Instance;
            if (data != null)
            {
                data.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus07");
            }
            OscTestlog = DateTime.Now.ToString() + "\tExcessive use of torque. Cannot be adjusted by automatic adjustment, stop";
            StopandDataclear(false,true);
            CheckWindowEnd();
        }

        /// <summary>
        /// Acts only when the stopping-time text parses to 1 or less. For example, DirectionIndex 2
        /// writes 1000000 + 20 + 2 = 1000022.
        /// </summary>
        private void UpdateStopTimeForAdjust()
        {
            double tempstoptime;
            if (double.TryParse(stoptimeTextBox, out tempstoptime) && tempstoptime <= 1)
            {
                int temp = 1000000;
                temp +=DirectionIndex*10;
                temp += 2;
                usb.WriteLongData(Usb.DeviceTypes.Position, StoppingTimeDevicenum, temp);
            }
        }

        /// <summary>
        /// Sends the data set's stored acceleration time and half of its S-shape time to the
        /// device, then makes the completion write. The deceleration device is not written here.
        /// </summary>
        public void SetAccDec()
        {
            PositioningTestOperationDataSet data = Data as PositioningTestOperationDataSet;
            usb.WriteLongData(Usb.DeviceTypes.Position, AccTimeDevicenum, data.AccelerationTime);
            WriteStime(data.SShapeAccelDecelTime / 2);
            usb.WriteWordData(Usb.DeviceTypes.Speed, 21040, 1);
        }

        /// <summary>
        /// Scales the acceleration time by the square root of the ratio between the
        /// torque-dependent terms. For example, with a motor maximum of 300, a measured 330 and a
        /// target of 270, the ratio is (630*629.9)/(570*569.9), about 1.2216. Its square root is
        /// about 1.105, so 1000 becomes 1105. A measured torque above the target lengthens the
        /// time, and one below shortens it. Deceleration is scaled the same way from its own torque.
        /// </summary>
        private void ChangeAccDec(int Accflag, int Decflag, double Acctrq, double DecTrq, double Max90trq)
        {
            //AccExtend DecExtend
            PositioningTestOperationDataSet data = Data as PositioningTestOperationDataSet;
            // Both terms share the factor 2π·Speed/360/1000·LoadInertia. It cancels in the ratio
            // that ScaleTimeByTorque takes, so only the torque sums decide the scaling.
            double temp = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((Acctrq + MotorMaxCurrent) * (Acctrq + MotorMaxCurrent - 0.1));
            double temp1 = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((Max90trq + MotorMaxCurrent) * (Max90trq + MotorMaxCurrent - 0.1));
            
            // The acceleration time is written to the device even when Accflag is 0, and the same
            // holds for deceleration below. Both times are always sent again.
            OscTestlog = DateTime.Now.ToString() + "\tacceleration time" + data.AccelerationTime.ToString();
            if (Accflag != 0)
            {
                data.AccelerationTime = ScaleTimeByTorque(data.AccelerationTime, temp1, temp, true);
            }
            OscTestlog = DateTime.Now.ToString() + "\tUpdate acceleration time" + data.AccelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, AccTimeDevicenum, data.AccelerationTime);

            if (Decflag != 0)
            {
                double tempdec = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((DecTrq + MotorMaxCurrent) * (DecTrq + MotorMaxCurrent - 0.1));
                data.DecelerationTime = ScaleTimeByTorque(data.DecelerationTime, temp1, tempdec, true);
            }

            OscTestlog = DateTime.Now.ToString() + "\tUpdate deceleration time" + data.DecelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, DecTimeDevicenum, data.DecelerationTime);

            OscTestlog = DateTime.Now.ToString() + "\tS-shaped time" + data.SShapeAccelDecelTime.ToString();
            // The S-shape time comes from the integer mean of the two times, capped at 20000. For
            // example, 1105 and 1000 average to 1052. With SPercentage 0.1 and atimeadj 1, that
            // gives 105.
            data.SShapeAccelDecelTime = (int)(((data.AccelerationTime + data.DecelerationTime) / 2) * SPercentage * atimeadj);
            if (data.SShapeAccelDecelTime > 20000)
            {
                data.SShapeAccelDecelTime = 20000;
            }
            OscTestlog = DateTime.Now.ToString() + "\tUpdate S-shaped time" + data.SShapeAccelDecelTime.ToString();
            // The device gets half of the S-shape time, as in SetAccDec and UpDateAccDec.
            WriteStime(data.SShapeAccelDecelTime / 2);

            // The changed times are saved to the backup after every write.
            AccDectoBackup(data);
        }
        /// <summary>
        /// Scales a time by the square root of target / measured. With negativeFallback, a negative
        /// result, from a NaN or an overflow of the cast, falls back to 10. Truncation
        /// can leave the time unchanged, so adding 3 makes sure each call moves it and the loop
        /// cannot repeat the same run. maxTime is the upper bound.
        /// </summary>
        private int ScaleTimeByTorque(int time, double target, double measured, bool negativeFallback)
        {
            int scaled = (int)(time * Math.Sqrt(target / measured));
            if (negativeFallback && scaled < 0)
            {
                scaled = 10;
            }
            if (scaled == time)
            {
                scaled += 3;
            }
            return (scaled > maxTime) ? maxTime : scaled;
        }
        /// <summary>
        /// Works like ChangeAccDec with both flags set, but the target is the 85% level and there
        /// is no negative fallback. It is called only from case 8 of CheckUseTorque, where peaks
        /// below 85% usually shorten both times.
        /// </summary>
        private void UpDateAccDec(double Acctrq, double DecTrq, double Max85trq)
        {
            PositioningTestOperationDataSet data = Data as PositioningTestOperationDataSet;
            double temp = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((Acctrq + MotorMaxCurrent) * (Acctrq + MotorMaxCurrent - 0.1));
            double temp1 = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((Max85trq + MotorMaxCurrent) * (Max85trq + MotorMaxCurrent - 0.1));

            OscTestlog = DateTime.Now.ToString() + "\tacceleration time" + data.AccelerationTime.ToString();
            data.AccelerationTime = ScaleTimeByTorque(data.AccelerationTime, temp1, temp, false);
            OscTestlog = DateTime.Now.ToString() + "\tUpdate acceleration time" + data.AccelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, AccTimeDevicenum, data.AccelerationTime);

            // Deceleration is scaled from its own peak against the same 85% term used for
            // acceleration.
            double tempdec = 6.283185307179586 * data.Speed / 360.0 / 1000.0 * LoadInertia / ((DecTrq + MotorMaxCurrent) * (DecTrq + MotorMaxCurrent - 0.1));
            data.DecelerationTime = ScaleTimeByTorque(data.DecelerationTime, temp1, tempdec, false);

            OscTestlog = DateTime.Now.ToString() + "\tUpdate deceleration time" + data.DecelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, DecTimeDevicenum, data.DecelerationTime);

            OscTestlog = DateTime.Now.ToString() + "\tS-shaped time" + data.SShapeAccelDecelTime.ToString();
            data.SShapeAccelDecelTime = (int)(((data.AccelerationTime + data.DecelerationTime) / 2) * SPercentage * atimeadj);
            if (data.SShapeAccelDecelTime > 20000)
            {
                data.SShapeAccelDecelTime = 20000;
            }
            OscTestlog = DateTime.Now.ToString() + "\tUpdate S-shaped time" + data.SShapeAccelDecelTime.ToString();
            WriteStime(data.SShapeAccelDecelTime / 2);

            AccDectoBackup(data);
        }

        /// <summary>
        /// Derives acceleration, deceleration and S-shape times that make a move of data.Distance
        /// at data.Speed take calctime. It also stores the predicted duration in Positioningtime.
        /// acc holds the time to reach RatedSpeed, and mov holds the ramp time to the commanded
        /// speed.
        /// </summary>
        private void CalcAccDec(double calctime)
        {
            //加減速時間算出関数
            PositioningTestOperationDataSet data = Data as PositioningTestOperationDataSet;
            // Speed and distance are converted by the same
            // CommandUnit·dividendratio/movecorrection factor. posspeed is the commanded speed as
            // a fraction of RatedSpeed. timediff is what is left of calctime after crossing the
            // whole distance at full speed.
            double tempspeed = data.Speed*data.CommandUnit*dividendratio / movecorrection;

            double tempdistance = data.Distance*data.CommandUnit*dividendratio/movecorrection;
            double posspeed = tempspeed/RatedSpeed;
            double timediff = calctime - (tempdistance / tempspeed);

            double mov;
            double acc;
            double Sshape;

            double temp;
            double posmov;

            // With no S-shape, the profile is a trapezoid if half the time at full speed falls
            // short of the distance, and a triangle otherwise.
            if (SPercentage == 0)
            {
                Sshape = 0;
                mov = calctime / 2;
                acc = mov / posspeed;
                temp = tempdistance - mov * tempspeed;
                //Sshapeないんだったらほぼ台形だから―
                if (temp > 0)
                {
                    // Trapezoid case. For example, distance 1000, speed 500 and calctime 3 give a
                    // cruise of 2 and a ramp of 1 each way. That leaves 1 at constant speed and a
                    // Positioningtime of 3.
                    posmov = (tempdistance / tempspeed);
                    mov = calctime - posmov;
                    acc = mov / posspeed;
                    posmov = calctime - mov * 2;

                    Positioningtime = mov * 2 + posmov;
                }
                else
                {
                    // Triangle case. The peak speed 2·distance/calctime divided by the ramp time
                    // calctime/2 gives the acceleration rate. RatedSpeed divided by that rate is
                    // the time to rated speed. For example, distance 100 and calctime 2 give a
                    // rate of 100.
                    mov = tempdistance * 2 / calctime / mov;
                    acc =  (RatedSpeed / mov);
                    mov = calctime/2;

                    Positioningtime = mov * 2;
                }
            }
            else
            {
                // The ramp and the S-shape share timediff. Since Sshape =
                // mov/posspeed·SPercentage, solving mov + Sshape = timediff gives this divisor.
                mov = (calctime - (tempdistance / tempspeed)) / (1 + SPercentage / posspeed);
                acc = mov / posspeed;
                Sshape = acc * SPercentage;
                // The S-shape is capped at 2, and the freed time goes back into the ramp.
                if (Sshape> 2)
                {
                    Sshape = 2;
                    mov = calctime - Sshape - tempdistance / tempspeed;
                    acc = mov / posspeed;
                }

                // At the cap of 99.9999, the ramp is recomputed from the capped value, and any
                // slack in calctime is moved into the S-shape, again no more than 2.
                if (acc > 99.9999)
                {
                    acc = 99.9999;
                    mov = acc * posspeed;
                    temp = tempdistance - (mov + Sshape) * tempspeed;
                    posmov = temp / tempspeed;

                    Positioningtime = mov * 2 + posmov + Sshape * 2;
                    if (calctime > Positioningtime)
                    {
                        Sshape = Sshape + (calctime - Positioningtime);
                    }
                    if (Sshape > 2)
                    {
                        Sshape = 2;
                    }

                }

                // Truncating to four decimals matches the ×10000 integer conversion at the end.
                acc = Math.Truncate(acc * 10000) / 10000;
                Sshape = Math.Truncate(Sshape * 10000) / 10000;
                temp = tempdistance - (mov + Sshape) * tempspeed;
                // A positive remainder means a constant-speed section exists. Otherwise the
                // commanded speed is never reached, and the ramp comes from the positive root of
                // mov² + 2·tempp·mov = calctime·tempp.
                if (temp > 0)
                {
                    posmov = temp / tempspeed;
                    Positioningtime = mov *2+ posmov + Sshape * 2;
                }
                else
                {
                    double tempp = tempdistance / RatedSpeed/SPercentage;
                    mov = Math.Sqrt(calctime * tempp + Math.Pow(tempp, 2)) - tempp;
                    Sshape=calctime - mov * 2;
                    acc = Sshape / SPercentage;

                    if (Sshape > 2)
                    {
                        Sshape = 2;
                        mov = (calctime - Sshape) / 2;
                        // With the S-shape fixed at 2, the ramp takes the remaining time, and acc
                        // is derived back from the distance.
                        acc = mov*mov * RatedSpeed / tempdistance;
                    }

                    if (acc > 99.9999)
                    {
                        acc = 99.9999;
                        mov = Math.Sqrt(acc * tempdistance / RatedSpeed);
                        Sshape = calctime - mov * 2;
                        if (Sshape > 2)
                        {
                            Sshape = 2;
                        }
                    }
                    acc = Math.Truncate(acc * 10000) / 10000;
                    Sshape = Math.Truncate(Sshape * 10000) / 10000;
                    Positioningtime = mov * 2 + Sshape;
                    // tempp is reused as the peak speed that the solved profile reaches. If the
                    // peak would pass the commanded speed, the profile is redone from timediff as
                    // in the cruise case.
                    tempp = RatedSpeed / acc * mov;
                    if (tempp > tempspeed)
                    {
                        mov = timediff / (1 + SPercentage / posspeed);
                        acc = mov / posspeed;
                        Sshape = acc * SPercentage;
                        if (Sshape > 2)
                        {
                            Sshape = 2;
                            mov = timediff - Sshape;
                            acc = mov / posspeed;
                        }

                        if (acc > 99.9999)
                        {
                            acc = 99.9999;
                            mov = acc * posspeed;
                            Sshape = timediff - mov;
                            if (Sshape > 2)
                            {
                                Sshape = 2;
                            }
                        }
                 
                        acc = Math.Truncate(acc * 10000) / 10000;
                        Sshape = Math.Truncate(Sshape * 10000) / 10000;
                        Positioningtime = mov + Sshape + (tempdistance / tempspeed);
                    }
                }
            }
            // Every branch adds the settling time to the predicted duration.
            Positioningtime +=SettlingTime;

            // Stored as ×10000 integers, with deceleration set equal to acceleration. For example,
            // acc 1.2345 becomes 12345.
            data.AccelerationTime= (int)(acc*10000);
            data.DecelerationTime = data.AccelerationTime;
            data.SShapeAccelDecelTime= (int)(Sshape * 10000);
            OscTestlog = DateTime.Now.ToString() + "\tUpdate acceleration time" + data.AccelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, AccTimeDevicenum, data.AccelerationTime);
            OscTestlog = DateTime.Now.ToString() + "\tUpdate deceleration time" + data.DecelerationTime.ToString();
            usb.WriteLongData(Usb.DeviceTypes.Position, DecTimeDevicenum, data.DecelerationTime);
            OscTestlog = DateTime.Now.ToString() + "\tUpdate S-shaped time" + data.SShapeAccelDecelTime.ToString();
            WriteStime(data.SShapeAccelDecelTime/2);

            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + Positioningtime.ToString();
            // Logs both this method's own prediction and the result of CalcPositioningTime.
            OscTestlog = DateTime.Now.ToString() + "\tCalculation time " + CalcPositioningTime().ToString();
            AccDectoBackup(data);
        }
        /// <summary>
        /// Reads speed device 24 as an INT. A load equal to Load_Max still passes, and only a
        /// larger one fails.
        /// </summary>
        public bool CheckLoad()
        {
            double inTemp = ReadDeviceValue(Usb.DeviceTypes.Speed, 24, DeviceValueTypes.INT);
            if (inTemp > oscData_.Condition.Load_Max)
            {
                return false;
            }
            return true;
        }

        public void CheckWindowEnd()
        {
            ObdeLorData data = ObdeLorData.Instance;

            // Any exception from the backup write is swallowed, so the close or reset logic below
            // still runs.
            try
            {
                if (backupdone)
                {
                    WriteRAMfromBackup();
                }
            }
            catch
            {
            }

            if (data != null)
            {
                // && binds tighter than ||, so this means: past Start with HideAndClose above 1,
                // or at Flow78.
                if (data.NiEATstep != ObdeLorData.step.Start && data.HideAndClose>1 || data.NiEATstep == ObdeLorData.step.Flow78)
                {
                    // CloseWindowRun is set before the wait, so a second call cannot start another
                    // close while this one waits.
                    if (!CloseWindowRun)
                    {
                        CloseWindowRun = true;
                        // Polls the device with no delay and blocks the calling thread until the
                        // device reports it is not running or the USB link is closed.
                        while (IsRunningFromDevice())
                        {
                            if (!usb.IsOpen)
                            {
                                break;
                            }
                        }
                        CloseView(false);
                    }
                }
                else
                {
                    // When the view is not closed, the wizard step goes back to Start.
                    data.NiEATstep = ObdeLorData.step.Start;
                }
            }
        }

        /// <summary>
        /// Queues, in order 1 to 4, each notch device whose raw value reads 0. The NotchSetting
        /// methods take these entries from the front.
        /// </summary>
        private void NotchCheck()
        {
            if (usb.ReadLongData(Usb.DeviceTypes.Position, Notch1Devicenum, Usb.AccessModeCheck.Raw) == 0)
            {
                NotchEnable.Add(Notch1Devicenum);
            }
            if (usb.ReadLongData(Usb.DeviceTypes.Position, Notch2Devicenum, Usb.AccessModeCheck.Raw) == 0)
            {
                NotchEnable.Add(Notch2Devicenum);
            }
            if (usb.ReadLongData(Usb.DeviceTypes.Position, Notch3Devicenum, Usb.AccessModeCheck.Raw) == 0)
            {
                NotchEnable.Add(Notch3Devicenum);
            }
            if (usb.ReadLongData(Usb.DeviceTypes.Position, Notch4Devicenum, Usb.AccessModeCheck.Raw) == 0)
            {
                NotchEnable.Add(Notch4Devicenum);
            }
        }
        /// <summary>
        /// Force-stops first. It needs at least two entries queued, so this overload leaves the
        /// last one unused. It takes the front entry and uses nowfrequency unless freq is nonzero.
        /// </summary>
        public bool NotchSetting(double freq=0)
        {
            ForceStopExecute();
            if (NotchEnable.Count > 1)
            {
                int temp = NotchEnable[0];
                NotchEnable.RemoveAt(0);
                int tempfrequency = (int)nowfrequency;
                if (freq != 0)
                {
                    tempfrequency = (int)freq;
                }
                // The entry has already been removed, so a frequency below 200 uses it up without
                // writing anything.
                if (tempfrequency < 200)
                {
                    OscTestlog = DateTime.Now.ToString() + "\tLow Frequency " + tempfrequency.ToString();
                    return false;
                }
                if (tempfrequency > 9999)
                {
                    tempfrequency = 9999;
                }
                // Frequencies are clamped to 9999 before the offset. For example, 1500 is written
                // as 201500 and 12000 as 209999.
                tempfrequency += 200000;
                OscTestlog = DateTime.Now.ToString() + "\tnotch " + tempfrequency.ToString();
                WriteDeviceValue(Usb.DeviceTypes.Position, temp, DeviceValueTypes.INT, tempfrequency);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same as NotchSetting(double), except that it does not force-stop first.
        /// </summary>
        public bool NotchSettingStart(double freq = 0)
        {
            if (NotchEnable.Count > 1)
            {
                int temp = NotchEnable[0];
                NotchEnable.RemoveAt(0);
                int tempfrequency = (int)nowfrequency;
                if (freq != 0)
                {
                    tempfrequency = (int)freq;
                }
                if (tempfrequency < 200)
                {
                    OscTestlog = DateTime.Now.ToString() + "\tLow Frequency " + tempfrequency.ToString();
                    return false;
                }
                if (tempfrequency > 9999)
                {
                    tempfrequency = 9999;
                }
                tempfrequency += 200000;
                OscTestlog = DateTime.Now.ToString() + "\tnotch " + tempfrequency.ToString();
                WriteDeviceValue(Usb.DeviceTypes.Position, temp, DeviceValueTypes.INT, tempfrequency);
                return true;
            }
            return false;
        }

        /// <summary>
        /// i above 2 ends the test through the same stop path as TrqCheckNG, with status
        /// WizardStatus15. Otherwise it takes the front entry without checking the queue length and
        /// writes endfrequency.
        /// </summary>
        public bool NotchSettingStart(int i)
        {
            ForceStopExecute();
            if (i>2)
            {
                ObdeLorData data = ObdeLorData.Instance;
                if (data != null)
                {
                    data.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus15");
                }
                OscTestlog = DateTime.Now.ToString() + "\t共振が発生";
                StopandDataclear(false,true);
                CheckWindowEnd();
                return false;
            }
            int temp = NotchEnable[0];
            NotchEnable.RemoveAt(0);
            int tempfrequency = (int)endfrequency;
            if (tempfrequency < 200)
            {
                OscTestlog = DateTime.Now.ToString() + "\tnotchThrought " + tempfrequency.ToString();
                return false;
            }
            if (tempfrequency > 9999)
            {
                tempfrequency = 9999;
            }
            tempfrequency += 200000;
            OscTestlog = DateTime.Now.ToString() + "\tnotch " + tempfrequency.ToString();
            WriteDeviceValue(Usb.DeviceTypes.Position, temp, DeviceValueTypes.INT, tempfrequency);

            return true;
        }
        /// <summary>
        /// Acts only when i is 0 or less and an entry is queued. Like the other overloads, it
        /// removes the entry before the frequency check.
        /// </summary>
        public bool NotchSetting(int i)
        {
            if (NotchEnable.Count==0 || i > 0)
            {
                OscTestlog = DateTime.Now.ToString() + "\tnotch do nothing";
                return false;
            }
            int temp = NotchEnable[0];
            NotchEnable.RemoveAt(0);
            int tempfrequency = (int)endfrequency;
            if (tempfrequency<200)
            {
                OscTestlog = DateTime.Now.ToString() + "\tnotchThrought " + tempfrequency.ToString();
                return false;
            }
            if(tempfrequency>9999)
            {
                tempfrequency = 9999;
            }
            tempfrequency += 200000;
            OscTestlog = DateTime.Now.ToString() + "\tnotch " + tempfrequency.ToString();
            WriteDeviceValue(Usb.DeviceTypes.Position, temp, DeviceValueTypes.INT, tempfrequency);

            return true;
        }
        /// <summary>
        /// For i from 0 to 4, it lowers the low-speed speed and position gains to 70% and raises
        /// the integral to 250%, with each result truncated. Repeated calls compound, so after five
        /// calls a gain is about 0.168 of where it started. At i of 5 or more, the adjustment
        /// stops.
        /// </summary>
        public bool LowGainSetting(int i)
        {
            //ゲイン時定数補正値
            double gainFactor = 0.7;
            double integralFactor = 2.5;
            if (i < 5)
            {
                if (i == 0)
                {
                    //ここの設定の範囲か偏差範囲が小さめだったら、
                    //同じ速度でどっかから出入りを繰り返して空回りする可能性。
                    //とりあえず範囲をちょい狭くしますか。
                    int deviationRange = usb.ReadLongData(Usb.DeviceTypes.Position, DeviationRange1Devicenum, Usb.AccessModeCheck.Raw);
                    // Only ranges of 10 or less are narrowed. For example, 10 becomes 8, and 3
                    // becomes ceil(2.4) = 3.
                    if (deviationRange < 11)
                    {
                        int lowGainChange = (int)Math.Ceiling(deviationRange * 0.8);
                        usb.WriteLongData(Usb.DeviceTypes.Position, LowGainChangeDevicenum, lowGainChange);
                        OscTestlog = DateTime.Now.ToString() + "\tLowGainChange" + lowGainChange.ToString();
                    }
                }
                int Lowspeedgain = usb.ReadLongData(Usb.DeviceTypes.Position, LowSpeedGainDevicenum, Usb.AccessModeCheck.Raw);
                int Lowspeedintegral = usb.ReadLongData(Usb.DeviceTypes.Position, LowSpeedIntegralDevicenum, Usb.AccessModeCheck.Raw);
                int Lowposgain = usb.ReadLongData(Usb.DeviceTypes.Position, LowPositionGainDevicenum, Usb.AccessModeCheck.Raw);

                OscTestlog = DateTime.Now.ToString() + "\tLowspeedgain" + i.ToString() + " " + Lowspeedgain.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tLowspeedintegral" + i.ToString() + " " + Lowspeedintegral.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tLowposgain" + i.ToString() + " " + Lowposgain.ToString();
                // For example, a gain of 100 becomes 70, and an integral of 20 becomes 50.
                Lowspeedgain = (int)(Lowspeedgain * gainFactor);
                Lowspeedintegral = (int)(Lowspeedintegral * integralFactor);
                Lowposgain = (int)(Lowposgain * gainFactor);
                OscTestlog = DateTime.Now.ToString() + "\tUpdate Lowspeedgain" + Lowspeedgain.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tUpdate Lowspeedintegral" + Lowspeedintegral.ToString();
                OscTestlog = DateTime.Now.ToString() + "\tUpdate Lowposgain" + Lowposgain.ToString();

                usb.WriteLongData(Usb.DeviceTypes.Position, LowSpeedGainDevicenum, Lowspeedgain);
                usb.WriteLongData(Usb.DeviceTypes.Position, LowSpeedIntegralDevicenum, Lowspeedintegral);
                usb.WriteLongData(Usb.DeviceTypes.Position, LowPositionGainDevicenum, Lowposgain);
                Thread.Sleep(10);
                return true;
            }
            // The failure path writes the backup directly, without the backupdone check or the
            // exception guard that CheckWindowEnd uses.
            ForceStopandDataclear();
            ObdeLorData data = ObdeLorData.Instance;
            if (data != null)
            {
                data.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus06");
            }
            WriteRAMfromBackup();
            CheckWindowEnd();
            return false;
        }
        /// <summary>
        /// Sets the torque limit from a peak at peak*10 + 120, e.g. 15.3 gives 273. A negative
        /// result is clamped to 0, and a positive result is capped at the motor maximum. The device
        /// is given that value times 10. The return value is peak + 10, or the cap - 0.1
        /// when both are capped.
        /// </summary>
        public double ChangeMaxTorque(double peakTorque)
        {
            int torqueLimit = (int)(peakTorque *10) + 120;
            double checkTorque = peakTorque + 10;
            if (peakTorque < 0)
            {
                if (torqueLimit<=0)
                {
                    torqueLimit = 0;
                }
            }
            else
            {
                if (torqueLimit > MotorMaxCurrent)
                {
                    torqueLimit = (int)MotorMaxCurrent;
                    if (checkTorque > MotorMaxCurrent)
                    {
                        checkTorque = torqueLimit- 0.1;
                    }
                }
            }
            // The device value is ten times the limit. For example, a limit of 273 is written as
            // 2730.
            usb.WriteLongData(Usb.DeviceTypes.Position, MaxTorqueDevicenum, torqueLimit * 10);
            OscTestlog = DateTime.Now.ToString() + "\tChangeMaxTorqueTemp" + torqueLimit.ToString();
            // When DirectionIndex is nonzero, the positioning amount is also written again from
            // rambackupMove.
            if (ObdeLorData.Instance.DirectionIndex != 0)
            {
                usb.WriteLongData(Usb.DeviceTypes.Position, PositioningAmountDevicenum, rambackupMove);
            }
            return checkTorque;
        }
    }
}
