/*
 * Prepares and launches positioning test runs on the motor device through the usb object. Each
 * method reads device parameters, derives the gear ratio (dividendratio) and a movement correction
 * from them, writes motion and completion settings, and then arms the run through
 * StartSelfDiagnosisMode and common word 956. StartPostionTest and TestRunStart compute a
 * start-position move from ObdeLorData's AccumEncoderPulse minus the current pulse, and stop the
 * wizard step when that move falls outside the Int32 range. StartPostionTestfromCheck instead sets
 * up a short check move with zero acceleration and a fixed large stop time. The methods share
 * fields such as numerator, denominator, dividendratio, movecorrection, EncoderPulse and
 * FBfilterSetting with the rest of the class.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Interactivity;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.SystemCommon;
using Microsoft.Practices.Prism.Interactivity;
using System.Windows.Controls;

using ZalroRo.Service.UnitSystem;



namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// OscTestViewModelクラスです。
    /// OscTestViewで表示される機能を持つビューモデルクラスです。
    /// </summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns false only on the out-of-range start-position path, after resetting the UI and
        /// saving the log; otherwise it starts measuringTask_, writes the full motion setup and
        /// returns true.
        /// </summary>
        private bool StartPostionTest(PositioningTestOperationDataSet cd)
        {

            // Only the remainder of the read value modulo 10 is kept, so series is
            // always below 10 for a non-negative reading.
            series = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 14400, Usb.AccessModeCheck.CheckChange) % 10;

            int Stoptime = cd.StopTime * 1000 + DirectionIndex * 10;
            // The stop time is StopTime seconds in milliseconds plus a direction offset. For
            // example, StopTime 2 and DirectionIndex 1 give 2000 + 10 + 2.
            Stoptime = cd.StopTime * 1000 + DirectionIndex * 10 + 2;
            // The device stop-time register receives this combined value before any other setup is
            // written.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, StoppingTimeDevicenum, Stoptime);

            // EncoderPulse is later the divisor that converts the start-position move from encoder
            // pulses into machine units.
            EncoderPulse = usb.ReadLongData(Usb.DeviceTypes.MotorDev, EncoderPulseDevicenum, Usb.AccessModeCheck.CheckChange);//エンコーダ値

            // CreateInstance is called before Instance is read; TestRunStart reads Instance
            // without this call.
            ObdeLorData.CreateInstance();
            ObdeLorData myEatData = ObdeLorData.Instance;

            int a = usb.ReadLongData(Usb.DeviceTypes.CommonDev, 46, Usb.AccessModeCheck.CheckChange);
            // The pulse distance back to the start position is the stored accumulated pulse minus
            // the live pulse from common register 46, e.g. 5000 - 2000 = 3000. It is held as a
            // long so that the range check below can see values beyond Int32.
            long movestart = myEatData.AccumEncoderPulse - a;
            OscTestlog = DateTime.Now.ToString() + "\tcurrentpulse\t" + a.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t開始位置への移動pulse\t" + movestart.ToString();
            // The range test applies only when DirectionIndex is 0, because only that direction
            // writes the converted start position to the device below.
            if (Math.Abs(movestart) > Int32.MaxValue && myEatData.DirectionIndex == 0)
            {
                OscTestlog = DateTime.Now.ToString() + "\t開始位置がオーバフローするような位置\t" + movestart.ToString();
                // The wizard step returns to StartPositionTest unless it is on the welcome page or
                // HideAndClose is 1 or less.
                if (myEatData.NiEATstep != ObdeLorData.step.WelcomePage && myEatData.HideAndClose > 1)
                {
                    myEatData.NiEATstep = ObdeLorData.step.StartPositionTest;
                }
                // Abort path: it stops the draw timer, shows status WizardStatus13, re-enables the
                // begin and settings controls, saves the log and checks for window end, all before
                // measuringTask_ would start.
                drawTimer_.Stop();
                beginningEnable = false;
                if (myEatData != null)
                {
                    myEatData.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus13");
                }
                beginningEnable = true;
                SettinEnable = true;
                LogSave();
                CheckWindowEnd();
                return false;
            }
            // The narrowed value reaches the device only in the DirectionIndex 0 branch, where the
            // check above bounds it.
            Int32 ImovestartClear = (Int32)movestart;
            // When the register for I164 reads 0, I164 falls back to EncoderPulse, or to the fixed
            // 4194304 when VPHType reports 2.
            int I164 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, P164Devicenum, Usb.AccessModeCheck.CheckChange);
            if (I164 == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.CheckChange) != 2) { I164 = EncoderPulse; }
                else { I164 = 4194304; }
            }
            // A zero numerator or denominator is replaced by 1, so the ratio below never divides
            // by zero; with both unset the ratio is 1.
            numerator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5324, Usb.AccessModeCheck.CheckChange);
            if (numerator == 0) { numerator = 1; }
            denominator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5326, Usb.AccessModeCheck.CheckChange);
            if (denominator == 0) { denominator = 1; }
            // The ratio is denominator over numerator, e.g. numerator 4 and denominator 1 give
            // 0.25.
            dividendratio = (double)denominator / (double)numerator;
            // movecorrection is I164 per degree times CommandUnit, e.g. I164 3600 and CommandUnit
            // 2 give 10 * 2 = 20.
            movecorrection = ((double)I164 / 360) * cd.CommandUnit;
            // Encoder pulses are scaled to I164 units and divided by the ratio, then truncated
            // toward zero. For example, 1000 pulses with EncoderPulse 1000, I164 3600 and ratio
            // 0.25 give 1000 / 1000 * 3600 / 0.25 = 14400.
            ImovestartClear = (Int32)((double)ImovestartClear / (double)EncoderPulse * (double)I164 / dividendratio);
            // Only direction 0 moves to the computed start position; every other direction writes
            // 0, so no start move is made.
            if (myEatData.DirectionIndex == 0)
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, ImovestartClear);
                OscTestlog = DateTime.Now.ToString() + "\t動作設定\t" + ImovestartClear.ToString();
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, 0);
            }
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosSpeedDevicenum, cd.Speed);

            // Two fixed motor registers are zeroed before the acceleration calculation;
            // StartPostionTestfromCheck performs the same two writes.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1036, 0);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1038, 0);
            CalcMotorAccDecS();
            OscTestlog = DateTime.Now.ToString() + "\t分子 " + numerator.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t分母 " + denominator.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t分周比 " + dividendratio.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t移動量補正値 " + movecorrection.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tエンコーダ " + EncoderPulse.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t機械移動量 " + I164.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t開始位置移動速度 " + cd.Speed.ToString();
            // With StopperCheck set, the distance goes to the positioning-amount register and
            // cd.Distance is then overwritten with rambackupMove, so the caller's dataset changes.
            // Otherwise the distance goes to fixed register 1212 and cd is left as it is.
            if (StopperCheck == true)
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningAmountDevicenum, cd.Distance);
                cd.Distance = rambackupMove;
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1212, cd.Distance);
            }
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, TuningLvDevicenum, 130);//トルクレベル
            FBfilterSetting = usb.ReadLongData(Usb.DeviceTypes.MotorDev, FBfilterSettingDevicenum, Usb.AccessModeCheck.CheckChange);
            // In auto mode (setting above 1) the value is decremented and requested through
            // ReqFBfilterDevicenum, with FBupdateflag set; for example, 3 becomes 2. At 1 or below
            // nothing is written and the flag is cleared.
            if (FBfilterSetting > 1)
            {
                FBfilterSetting--;
                FBupdateflag = true;
                WriteDeviceValue(Usb.DeviceTypes.CommonDev, ReqFBfilterDevicenum, DeviceValueTypes.Word, FBfilterSetting);
                OscTestlog = DateTime.Now.ToString() + "\tFBfilter:Auto " + FBfilterSetting.ToString();
            }
            else
            {
                FBupdateflag = false;
                OscTestlog = DateTime.Now.ToString() + "\tFBfilter:Manual";
            }
            // The current filter value and the start position just written are read back only for
            // the log.
            int Fbfilter = usb.ReadLongData(Usb.DeviceTypes.MotorDev, FBfilterDevicenum, Usb.AccessModeCheck.CheckChange);
            OscTestlog = DateTime.Now.ToString() + "\tFBfilter" + Fbfilter.ToString();

            int I1200 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, Usb.AccessModeCheck.CheckChange);
            OscTestlog = DateTime.Now.ToString() + "\tStart position movement amount:" + I1200.ToString();

            // The displayed inertia is the raw register value times 10 to the minus InertiaRange,
            // e.g. 1234 with InertiaRange 2 gives 12.34. InertiaRange is not re-read here, so the
            // field's current value is used.
            myEatData.InertiaTextBlock = ((double)(usb.ReadLongData(Usb.DeviceTypes.MotorDev, LoadInertiaDevicenum, Usb.AccessModeCheck.CheckChange)) * Math.Pow(10, -InertiaRange)).ToString();


            // Measurement starts before the motion parameters are written. The sleep below lets at
            // least 10 milliseconds pass before the writes.
            measuringTask_.Start();

            Thread.Sleep(10);

            // Speed, acceleration and deceleration go to the device only after measuringTask_ is
            // running.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningSpeedDevicenum, cd.Speed);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, AccTimeDevicenum, cd.AccelerationTime);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, DecTimeDevicenum, cd.DecelerationTime);

            // Half of SShapeAccelDecelTime is written, e.g. 100 becomes 50.
            WriteStime(cd.SShapeAccelDecelTime / 2);

            // The three completion settings are parsed from text with Int32.Parse, which throws on
            // non-numeric text; by then measuringTask_ has already started.
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21070, Int32.Parse(myEatData.CompleteCheckTimeText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21071, Int32.Parse(myEatData.TimeOutText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21072, Int32.Parse(myEatData.CompleteCountText));

            // The device's values at motor registers 160 and 162 are copied into the max and min
            // torque registers.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, MaxTorqueDevicenum, ReadDeviceValue(Usb.DeviceTypes.MotorDev, 160, DeviceValueTypes.Long));//トルク制限値
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, MinTorqueDevicenum, ReadDeviceValue(Usb.DeviceTypes.MotorDev, 162, DeviceValueTypes.Long));//トルク制限値
            
            // Arming order: self-diagnosis mode with "D900" and -1, then common word 956 set to 1,
            // then a 10 ms pause before word 900 is checked.
            usb.StartSelfDiagnosisMode("D900", -1);

            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 956, 1);

            Thread.Sleep(10);
            // OscSaved is cleared for the new run. If word 900 reads 1, word 901 is written 0 and
            // then 5, in that order.
            myEatData.OscSaved = false;
            if (usb.ReadWordData(Usb.DeviceTypes.CommonDev, 900, Usb.AccessModeCheck.CheckChange) == 1)
            {
                usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 0);
                usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 5);
            }
            // These log lines only record the values written above; they write nothing to the
            // device.
            OscTestlog = DateTime.Now.ToString() + "\t//***動作開始時に以下を書込み";
            OscTestlog = DateTime.Now.ToString() + "\t速度 " + cd.Speed.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t加速 " + cd.AccelerationTime.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t減速 " + cd.DecelerationTime.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tS字時間 " + (cd.SShapeAccelDecelTime / 2).ToString();
            OscTestlog = DateTime.Now.ToString() + "\t完了確認時間 " + myEatData.CompleteCheckTimeText;
            OscTestlog = DateTime.Now.ToString() + "\tタイムアウト " + myEatData.TimeOutText;
            OscTestlog = DateTime.Now.ToString() + "\t完了推定カウント " + myEatData.CompleteCountText;
            OscTestlog = DateTime.Now.ToString() + "\tトルク値ROM→RAMにコピー";
            OscTestlog = DateTime.Now.ToString() + "\tUSB切断時停止設定";
            return true;
        }

        /// <summary>
        /// Sets up a check run and has no abort path: it returns true whenever it completes. The
        /// check move distance comes from movecorrection rather than cd.Distance.
        /// </summary>
        private bool StartPostionTestfromCheck(PositioningTestOperationDataSet cd)
        {
            // The same gear-ratio derivation as StartPostionTest follows, with the same zero
            // fallbacks.
            series = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 14400, Usb.AccessModeCheck.CheckChange) % 10;

            EncoderPulse = usb.ReadLongData(Usb.DeviceTypes.MotorDev, EncoderPulseDevicenum, Usb.AccessModeCheck.CheckChange);//エンコーダ値

            ObdeLorData.CreateInstance();
            ObdeLorData myEatData = ObdeLorData.Instance;

            int I164 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, P164Devicenum, Usb.AccessModeCheck.CheckChange);
            if (I164 == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.CheckChange) != 2) { I164 = EncoderPulse; }
                else { I164 = 4194304; }
            }
            numerator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5324, Usb.AccessModeCheck.CheckChange);
            if (numerator == 0) { numerator = 1; }
            denominator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5326, Usb.AccessModeCheck.CheckChange);
            if (denominator == 0) { denominator = 1; }
            dividendratio = (double)denominator / (double)numerator;
            movecorrection = ((double)I164 / 360) * cd.CommandUnit;
            // The start position is cleared here; only the reverse branch below writes a nonzero
            // start position.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, 0);

            //指示クリア
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1036, 0);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1038, 0);

            // A single log line records the whole test configuration before any motion settings
            // are written.
            OscTestlog = "DirectionIndex " + DirectionIndex.ToString() + "  distanceTextBox " + distanceTextBox + "  TargetTime " + targetDiff.ToString() + "sec  SettlingTime " + SettlingTime.ToString() + "sec  StopTime " + stoptimeTextBox + "sec  MaxSpeed " + speedTextBox + "/sec  CheckTime " + myEatData.CompleteCheckTimeText + "msec  TimeOut " + myEatData.TimeOutText + "msec  ComCount " + myEatData.CompleteCountText + "times  AW " + myEatData.AllowWidthTextBlock + "%  AL " + myEatData.AllowLoadTextBlock + "%  Slevel " + myEatData.SLevelTextBlock + "% StopperCheck " + StopperCheck.ToString()+" adjustmentcount " + myEatData.adjustCountLimit.ToString()+"times gainlimit "+ myEatData.GainLimit.ToString();

            //トルクレベルの指定
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, TuningLvDevicenum, 130);
            FBfilterSetting = usb.ReadLongData(Usb.DeviceTypes.MotorDev, FBfilterSettingDevicenum, Usb.AccessModeCheck.CheckChange);
            if (FBfilterSetting > 1)
            {
                FBfilterSetting--;
                FBupdateflag = true;
                WriteDeviceValue(Usb.DeviceTypes.CommonDev, ReqFBfilterDevicenum, DeviceValueTypes.Word, FBfilterSetting);
                OscTestlog = DateTime.Now.ToString() + "\tFBfilter:Auto " + FBfilterSetting.ToString();
            }
            else
            {
                FBupdateflag = false;
                OscTestlog = DateTime.Now.ToString() + "\tFBfilter:Manual";
            }
            int Fbfilter = usb.ReadLongData(Usb.DeviceTypes.MotorDev, FBfilterDevicenum, Usb.AccessModeCheck.CheckChange);
            OscTestlog = DateTime.Now.ToString() + "\tFBfilter" + Fbfilter.ToString();

            int I1200 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, Usb.AccessModeCheck.CheckChange);
            OscTestlog = DateTime.Now.ToString() + "\tStart position movement amount:" + I1200.ToString();

            // Unlike StartPostionTest, InertiaRange is read from the device before it is used to
            // scale the inertia.
            InertiaRange = usb.ReadLongData(Usb.DeviceTypes.MotorDev, InertiaRangeDevicenum, Usb.AccessModeCheck.CheckChange);
            myEatData.InertiaTextBlock = ((double)(usb.ReadLongData(Usb.DeviceTypes.MotorDev, LoadInertiaDevicenum, Usb.AccessModeCheck.CheckChange)) * Math.Pow(10, -InertiaRange)).ToString();


            // Measurement starts before the check-move parameters are written.
            measuringTask_.Start();
            Thread.Sleep(10);

            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21070, Int32.Parse(myEatData.CompleteCheckTimeText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21071, Int32.Parse(myEatData.TimeOutText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21072, Int32.Parse(myEatData.CompleteCountText));

            usb.WriteLongData(Usb.DeviceTypes.MotorDev, MaxTorqueDevicenum, ReadDeviceValue(Usb.DeviceTypes.MotorDev, 160, DeviceValueTypes.Long));//トルク制限値
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, MinTorqueDevicenum, ReadDeviceValue(Usb.DeviceTypes.MotorDev, 162, DeviceValueTypes.Long));//トルク制限値

            // The stop time for the check run is a fixed large value rather than StopTime seconds.
            int movestart = 999999000;
            
            // The check distance is movecorrection times CommandUnitInv divided by the ratio, then
            // truncated. For example, 20 * 0.5 / 0.25 = 40.
            int test_amount = (int)(movecorrection * (double)cd.CommandUnitInv / dividendratio);
            OscTestlog = DateTime.Now.ToString() + "\tcheck move value:" + test_amount.ToString();
            // The live pulse read from common register 46 chooses the branch below.
            int currentpulse = usb.ReadLongData(Usb.DeviceTypes.CommonDev, 46, Usb.AccessModeCheck.CheckChange);

            // The check move runs at speed 99999999 with acceleration, deceleration and S-shape
            // time all zero.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningAmountDevicenum, test_amount);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningSpeedDevicenum, 99999999);

            usb.WriteLongData(Usb.DeviceTypes.MotorDev, AccTimeDevicenum, 0);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, DecTimeDevicenum, 0);
            WriteStime(0);
            OscTestlog = DateTime.Now.ToString() + "\t//***共振確認用のテスト運転";
            OscTestlog = DateTime.Now.ToString() + "\t移動量 " + test_amount.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t速度 " + 300000000.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t加減速S字 " + 0.ToString();

            // DirectionIndex 1 writes no start move. Otherwise the move is reversed when the live
            // pulse lies past the midpoint of the test distance or myEatData.DirectionIndex is 2.
            // For example, AccumEncoderPulse 10000, distance 90 and EncoderPulse 3600 give a
            // threshold of 10000 + 90 * 3600 / 360 / 2 = 10450.
            if (DirectionIndex == 1)
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StoppingTimeDevicenum, movestart);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, 0);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosSpeedDevicenum, 0);
                OscTestlog = DateTime.Now.ToString() + "\t停止時間 " + movestart.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t開始位置・開始位置移動速度 " + 0.ToString();
            }
            else if (currentpulse > myEatData.AccumEncoderPulse + double.Parse(myEatData.distanceTextBox) * (double)EncoderPulse / 360 / 2 || myEatData.DirectionIndex == 2)
            {
                // Only the start position becomes negative; the positioning-amount register keeps
                // the positive value written above.
                test_amount *= -1;
                // The reverse branch adds the same direction offset used in StartPostionTest, e.g.
                // DirectionIndex 2 gives 999999000 + 20 + 2 = 999999022.
                movestart = 999999000 + DirectionIndex * 10 + 2;
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StoppingTimeDevicenum, movestart);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, test_amount);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosSpeedDevicenum, 99999999);

                OscTestlog = DateTime.Now.ToString() + "\t停止時間 " + movestart.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t開始位置 " + test_amount.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t開始位置移動速度 " + 300000000.ToString();
            }
            else
            {
                // No start move: the start position and its speed are both zero.
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StoppingTimeDevicenum, movestart);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, 0);
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosSpeedDevicenum, 0);

                OscTestlog = DateTime.Now.ToString() + "\t停止時間 " + movestart.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t開始位置・開始位置移動速度 " + 0.ToString();
            }


                // The run is armed with the same sequence as StartPostionTest.
                usb.StartSelfDiagnosisMode("D900", -1);
                usb.WriteWordData(Usb.DeviceTypes.CommonDev, 956, 1);

                Thread.Sleep(10);
                myEatData.OscSaved = false;
                if (usb.ReadWordData(Usb.DeviceTypes.CommonDev, 900, Usb.AccessModeCheck.CheckChange) == 1)
                {
                    usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 0);
                    usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 5);
                }
                return true;
        }
        /// <summary>
        /// 開始時共振確認操作
        /// </summary>
        public bool TestRunStart()
        {
            

            // DecelerationStop is called first. The loop acts as a single check: if the device
            // still reports running, the method returns false at once without waiting, and
            // beginningEnable stays false.
            DecelerationStop();
            beginningEnable = false;

            while (IsRunningFromDevice())
            {
                return false;
            }

            OscTestlog = DateTime.Now.ToString() + "\t 開始時共振確認後の動作開始";
            // Data is expected to hold a PositioningTestOperationDataSet, because cd is used
            // without a null check.
            PositioningTestOperationDataSet cd = Data as PositioningTestOperationDataSet;

            // The stop time uses the same formula as StartPostionTest.
            int stoptime = cd.StopTime * 1000 + DirectionIndex * 10 + 2;
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, StoppingTimeDevicenum, stoptime);

            // CreateInstance is not called here, so ObdeLorData.Instance must already exist.
            ObdeLorData myEatData = ObdeLorData.Instance;

            int a = usb.ReadLongData(Usb.DeviceTypes.CommonDev, 46, Usb.AccessModeCheck.CheckChange);
            long movestart = myEatData.AccumEncoderPulse - a;
            OscTestlog = DateTime.Now.ToString() + "\tcurrentpulse\t" + a.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t開始位置への移動pulse\t" + movestart.ToString();

            // The same Int32 range check and abort path as StartPostionTest apply here, for
            // direction 0 only.
            if (Math.Abs(movestart) > Int32.MaxValue && myEatData.DirectionIndex == 0)
            {
                OscTestlog = DateTime.Now.ToString() + "\t開始位置がオーバフローするような位置\t" + movestart.ToString();
                if (myEatData.NiEATstep != ObdeLorData.step.WelcomePage && myEatData.HideAndClose > 1)
                {
                    myEatData.NiEATstep = ObdeLorData.step.StartPositionTest;
                }
                drawTimer_.Stop();
                beginningEnable = false;
                if (myEatData != null)
                {
                    myEatData.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus13");
                }
                beginningEnable = true;
                SettinEnable = true;
                LogSave();
                CheckWindowEnd();
                return false;
            }
            Int32 ImovestartClear = (Int32)movestart;
        


            // The same I164 fallback and gear-ratio derivation as StartPostionTest follow.
            int I164 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, P164Devicenum, Usb.AccessModeCheck.CheckChange);
            if (I164 == 0)
            {
                if (usb.VPHType(Usb.AccessModeCheck.CheckChange) != 2) { I164 = EncoderPulse; }
                else { I164 = 4194304; }
            }
            numerator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5324, Usb.AccessModeCheck.CheckChange);
            if (numerator == 0) { numerator = 1; }
            denominator = usb.ReadLongData(Usb.DeviceTypes.MotorDev, 5326, Usb.AccessModeCheck.CheckChange);
            if (denominator == 0) { denominator = 1; }
            dividendratio = (double)denominator / (double)numerator;
            movecorrection = ((double)I164 / 360) * cd.CommandUnit;
            ImovestartClear = (Int32)((double)ImovestartClear / (double)EncoderPulse * (double)I164 / dividendratio);
            if (myEatData.DirectionIndex == 0)
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, ImovestartClear);
                OscTestlog = DateTime.Now.ToString() + "\t動作設定\t" + ImovestartClear.ToString();
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, 0);
            }
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, StartPosSpeedDevicenum, cd.Speed);


            // Unlike StartPostionTest, this path does not clear the two fixed registers, set the
            // tuning level or feedback filter, copy torque limits, show inertia or start
            // measuringTask_.
            CalcMotorAccDecS();
            OscTestlog = DateTime.Now.ToString() + "\t分子 " + numerator.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t分母 " + denominator.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t分周比 " + dividendratio.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t移動量補正値 " + movecorrection.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tエンコーダ " + EncoderPulse.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t機械移動量 " + I164.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t開始位置移動速度 " + cd.Speed.ToString();
            // With StopperCheck set, cd.Distance is again replaced by rambackupMove after it is
            // written.
            if (StopperCheck == true)
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningAmountDevicenum, cd.Distance);
                cd.Distance = rambackupMove;
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.MotorDev, 1212, cd.Distance);
            }
            int I1200 = usb.ReadLongData(Usb.DeviceTypes.MotorDev, StartPosDevicenum, Usb.AccessModeCheck.CheckChange);
            OscTestlog = DateTime.Now.ToString() + "\tStart position movement amount:" + I1200.ToString();
  

            // The motion profile is written with S-shape time halved, as in StartPostionTest.
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, PositioningSpeedDevicenum, cd.Speed);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, AccTimeDevicenum, cd.AccelerationTime);
            usb.WriteLongData(Usb.DeviceTypes.MotorDev, DecTimeDevicenum, cd.DecelerationTime);
            WriteStime(cd.SShapeAccelDecelTime / 2);

            // Int32.Parse throws on non-numeric completion settings before the run is armed.
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21070, Int32.Parse(myEatData.CompleteCheckTimeText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21071, Int32.Parse(myEatData.TimeOutText));
            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 21072, Int32.Parse(myEatData.CompleteCountText));
            // The arming sequence matches the other two methods: diagnosis mode, word 956, a 10 ms
            // pause, then the conditional 0-then-5 writes to word 901.
            usb.StartSelfDiagnosisMode("D900", -1);

            usb.WriteWordData(Usb.DeviceTypes.CommonDev, 956, 1);
            Thread.Sleep(10);
            myEatData.OscSaved = false;
            if (usb.ReadWordData(Usb.DeviceTypes.CommonDev, 900, Usb.AccessModeCheck.CheckChange) == 1)
            {
                usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 0);
                usb.WriteWordData(Usb.DeviceTypes.CommonDev, 901, 5);
            }
            // These log lines record the values written above; the torque and USB-disconnect
            // entries name no writes made in this method.
            OscTestlog = DateTime.Now.ToString() + "\t//***動作開始時に以下を書込み";
            OscTestlog = DateTime.Now.ToString() + "\t速度 " + cd.Speed.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t加速 " + cd.AccelerationTime.ToString();
            OscTestlog = DateTime.Now.ToString() + "\t減速 " + cd.DecelerationTime.ToString();
            OscTestlog = DateTime.Now.ToString() + "\tS字時間 " + (cd.SShapeAccelDecelTime / 2).ToString();
            OscTestlog = DateTime.Now.ToString() + "\t完了確認時間 " + myEatData.CompleteCheckTimeText;
            OscTestlog = DateTime.Now.ToString() + "\tタイムアウト " + myEatData.TimeOutText;
            OscTestlog = DateTime.Now.ToString() + "\t完了推定カウント " + myEatData.CompleteCountText;
            OscTestlog = DateTime.Now.ToString() + "\tトルク値ROM→RAMにコピー";
            OscTestlog = DateTime.Now.ToString() + "\tUSB切断時停止設定";
            return true;
        }

    }
}
