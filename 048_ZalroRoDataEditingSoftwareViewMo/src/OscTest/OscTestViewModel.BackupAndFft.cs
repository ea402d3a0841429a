/*
 * Drives a test run on a servo drive over USB, saves and restores the drive's motion and torque
 * settings, writes logs and oscilloscope data to files, and computes a spectrum of captured
 * samples. Before a resonance-check run, RAMtoBackup or DatatoBackup copy the current settings
 * into the rambackup fields, and AccDectoBackup refreshes only the acceleration part.
 * TestRunforCheck then writes a move profile with zero ramp times to the drive, and
 * WriteRAMfromBackup or WriteRAMfromBackupData write the saved values back, so a backup has to be
 * taken before the run for the restore to hold meaningful values. Each step assigns timestamped
 * text to OscTestlog, and LogSave writes that text to a file together with the oscilloscope data
 * and the position data list. dofft fits the samples to a power-of-two block between 256 and 1024,
 * applies a Hamming window and runs the radix-2 FFT built on BitScrollArray.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using System.Windows.Forms;


namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// オシロ測定画面クラス
    /// </summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>
        /// Derives the negative torque limit from peakTorque, writes ten times that limit to
        /// MinTorqueDevicenum, and returns peakTorque minus 10. The limit starts as the truncated
        /// tenfold input minus 120. Example: peakTorque 5.0 gives 50 - 120 = -70, flipped to 70, so
        /// the device gets 700 and the method returns -5.0; peakTorque 15.0 gives 30, which is not
        /// negative, so the limit becomes 0.
        /// </summary>
        public double ChangeMaxTorqueMinus(double peakTorque)
        {

            //+・-を判定する
            int peakTorqueN = (int)(peakTorque * 10) - 120;
            // The returned value is 10 below the input unless the clamp further down replaces it.
            double peakTorqueP = peakTorque - 10;

            // Positive input: a negative intermediate is made positive and anything else becomes
            // 0, so a peak of 12.0 or more yields no negative limit.
            if (peakTorque > 0)
            {
                if (peakTorqueN < 0)
                {
                    peakTorqueN = peakTorqueN * -1;
                }
                else
                {
                    peakTorqueN = 0;
                }
            }
            else
            {
                // Zero or negative input: the intermediate is at most -120 here, so negating it
                // gives a positive limit; e.g. -3.0 gives -30 - 120 = -150, flipped to 150.
                peakTorqueN = peakTorqueN * -1;
                // The limit is clamped to MotorMinCurrent, truncated to int; with MotorMinCurrent
                // 100 the 150 above becomes 100.
                if (peakTorqueN > MotorMinCurrent)
                {
                    peakTorqueN = (int)MotorMinCurrent;
                    if (peakTorqueP > MotorMinCurrent)
                    {
                        peakTorqueP = peakTorqueN + 0.1; //if文の不等号"<"であるため、かならずトルク値は大きくなるよう加算。
                    }
                }
            }

            // トルク最小制限設定用
            usb.WriteLongData(Usb.DeviceTypes.U32, MinTorqueDevicenum, peakTorqueN * 10);
            // The drive receives the tenfold value, while the log records the unscaled limit.
            OscTestlog = DateTime.Now.ToString() +"\t"+ "ChangeMaxTorqueMinusTemp" + peakTorqueN;
            // Uses the shared ObdeLorData direction, not this view model's DirectionIndex, to
            // decide whether to rewrite the move amount from rambackupMove, which must already
            // hold a backup.
            if (ObdeLorData.Instance.DirectionIndex != 0)
            {
                // 移動量設定用
                usb.WriteLongData(Usb.DeviceTypes.U32, PositioningAmountDevicenum, rambackupMove);
            }
            return peakTorqueP;
        }

        /// <summary>
        /// 共振確認用のテスト運転の内容
        /// </summary>
        private void TestRunforCheck()
        {

            // Data is expected to be a PositioningTestOperationDataSet; otherwise the as cast
            // gives null and the CommandUnitInv read below throws.
            ZalroRo.Application.Data.PositioningTestOperationDataSet data = Data as ZalroRo.Application.Data.PositioningTestOperationDataSet;

            // 移動量設定
            int curmove = 999999000;


            // Move amount in command units: movecorrection times CommandUnitInv divided by
            // dividendratio, truncated toward zero; e.g. 1000 × 2 / 4 = 500.
            int posiNewMove = (int)(movecorrection * data.CommandUnitInv / dividendratio);
            OscTestlog = DateTime.Now.ToString() +"\t"+ "check move value:" + posiNewMove;

            int devicevalue1;
            // Device 46 is read before any parameter changes; its value is used only in the
            // direction test further down.
            devicevalue1 = usb.ReadLongData(Usb.DeviceTypes.U16, 46, Usb.AccessModeCheck.Disable);
            // The shared data instance supplies AccumEncoderPulse and the distance for that
            // direction test.
            ZalroRo.Application.Data.ObdeLorData obdeLorData = ZalroRo.Application.Data.ObdeLorData.Instance;
            // The positive move is written here; the reverse case later negates the local value
            // and writes it as a start position, but it does not rewrite this register.
            usb.WriteLongData(Usb.DeviceTypes.U32, PositioningAmountDevicenum, posiNewMove);

            // 移動速度設定
            usb.WriteLongData(Usb.DeviceTypes.U32, PositioningSpeedDevicenum, 99999999);

            // 加減速時間（0ms）
            usb.WriteLongData(Usb.DeviceTypes.U32, AccTimeDevicenum, 0);
            // Acceleration and deceleration times are both 0, and WriteStime then zeroes the
            // S-curve registers for the current series, so no ramp time is left in the profile.
            usb.WriteLongData(Usb.DeviceTypes.U32, DecTimeDevicenum, 0);
            // 加減速S字（0ms） シリーズごとに値が異なる
            WriteStime(0);

            // These log lines are written before the direction case is chosen, so they appear for
            // all three cases.
            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***共振確認用のテスト運転";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "移動量 " + posiNewMove;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "速度 " + 300000000;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "加減速S字 " + 0;


            // Three cases set the stop time and start position. If this view model's
            // DirectionIndex is 1, the forward case is always used. Otherwise the reverse case is
            // used when the shared direction is 2, or when the device 46 reading is above
            // AccumEncoderPulse plus half the distance in pulses; e.g. distance 90 and
            // EncoderPulse 3600 give 90 × 3600 / 360 / 2 = 450. Every other case falls through to
            // the same forward setup. double.Parse throws if distanceTextBox is not a number in
            // the current culture.
            if (DirectionIndex == 1)
            {
                // 停止時間
                usb.WriteLongData(Usb.DeviceTypes.U32, StoppingTimeDevicenum, curmove);

                // 開始位置（0mm）
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosDevicenum, 0);

                // 開始位置移動速度
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosSpeedDevicenum, 0);

                OscTestlog = DateTime.Now.ToString() +"\t"+ "停止時間 " + curmove;
                OscTestlog = DateTime.Now.ToString() +"\t"+ "開始位置・開始位置移動速度 " + 0;
            }
            else if (devicevalue1 > obdeLorData.AccumEncoderPulse + double.Parse(ObdeLorData.Instance.distanceTextBox) * EncoderPulse / 360 / 2
                || ObdeLorData.Instance.DirectionIndex == 2)
            {
                // Reverse case: the negated move becomes the start position, with the high start
                // speed. curmove becomes 999999002 when DirectionIndex is 0 and 999999022 when it
                // is 2.
                posiNewMove *= -1;
                // The stop time here depends on DirectionIndex, so it differs
                // from the forward case.
                curmove = 999999000 + DirectionIndex * 10 + 2;

                // 停止時間
                usb.WriteLongData(Usb.DeviceTypes.U32, StoppingTimeDevicenum, curmove);

                // 開始位置
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosDevicenum, posiNewMove);

                // 開始位置移動速度
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosSpeedDevicenum, 99999999);

                OscTestlog = DateTime.Now.ToString() +"\t"+ "停止時間 " + curmove;
                OscTestlog = DateTime.Now.ToString() +"\t"+ "開始位置 " + posiNewMove;
                OscTestlog = DateTime.Now.ToString() +"\t"+ "開始位置移動速度 " + 300000000;
            }
            else
            {
                // 停止時間
                usb.WriteLongData(Usb.DeviceTypes.U32, StoppingTimeDevicenum, curmove);

                // 開始位置（0mm）
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosDevicenum, 0);

                // 開始位置移動速度
                usb.WriteLongData(Usb.DeviceTypes.U32, StartPosSpeedDevicenum, 0);

                OscTestlog = DateTime.Now.ToString() +"\t"+ "停止時間 " + curmove;
                OscTestlog = DateTime.Now.ToString() +"\t"+ "開始位置・開始位置移動速度 " + 0;
            }

            // 自己診断モード開始
            usb.StartSelfDiagnosisMode("D900", -1);

            // mode c指令
            usb.WriteWordData(Usb.DeviceTypes.U16, 956, 1);


            // A 10 ms delay gives the drive time to take the mode command before the ready state
            // is read.
            Thread.Sleep(10);

            int devicevalue;
            // Device 900 is read only after the mode command and the short wait.
            devicevalue = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.U16, 900, Usb.AccessModeCheck.Disable);

            // Only the value 1 triggers the ready toggle on 901, with 0 written before 5; any
            // other value leaves 901 untouched and the method returns.
            if (devicevalue == 1)
            {
                // レディ解除
                usb.WriteWordData(Usb.DeviceTypes.U16, 901, 0);

                // 再度レディ指令ON
                usb.WriteWordData(Usb.DeviceTypes.U16, 901, 5);
            }

        }

        /// <summary>
        /// S字時間書込み処理
        /// </summary>
        /// <param name="stime">S字時間</param>
        private void WriteStime(int stime)
        {
            // 加減速S字（0ms） シリーズごとに値が異なる
            usb.WriteLongData(Usb.DeviceTypes.U32, SshapeTime1Devicenum, stime);
            // S字2
            usb.WriteLongData(Usb.DeviceTypes.U32, SshapeTime2Devicenum, stime);

            // パルス列加減速S字用
            if (series == 1 || series == 3)
            {
                // Series 1 and 3 write the pulse-train S-curve register and return; every other
                // series writes the NET register instead, so each call writes three registers.
                usb.WriteLongData(Usb.DeviceTypes.U32, PLSSshapeTime1Devicenum, stime);
                return;
            }
            // NET2nd加減速S字用
            usb.WriteLongData(Usb.DeviceTypes.U32, NETSshapeTime1Devicenum, stime);
        }



        /// <summary>
        /// RAMへ退避データの書き戻し
        /// </summary>
        public void WriteRAMfromBackup()
        {
            //1:停止時間
            usb.WriteLongData(Usb.DeviceTypes.U32, StoppingTimeDevicenum, rambackupStoptime);
            //2:移動量
            usb.WriteLongData(Usb.DeviceTypes.U32, PositioningAmountDevicenum, rambackupMove);
            //3:速度
            usb.WriteLongData(Usb.DeviceTypes.U32, PositioningSpeedDevicenum, rambackupSpeed);
            //4:最大トルク制限
            usb.WriteLongData(Usb.DeviceTypes.U32, MaxTorqueDevicenum, rambackupPeakTorque);
            //4-2:最少トルク制限
            usb.WriteLongData(Usb.DeviceTypes.U32, MinTorqueDevicenum, rambackupPeakTorqueN);
            //5:加速時間
            usb.WriteLongData(Usb.DeviceTypes.U32, AccTimeDevicenum, rambackupAcctime);
            //6:減速時間
            usb.WriteLongData(Usb.DeviceTypes.U32, DecTimeDevicenum, rambackupDectime);
            //7:S字加減速
            WriteStime(rambackupS1time);

            // By this point the drive has the backed-up stop time, move, speed, both torque
            // limits, acceleration, deceleration and S-curve, in that order. Both S-curve
            // registers receive rambackupS1time through WriteStime, so rambackupS2time is only
            // logged.
            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***退避した動作・調整データを戻す";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteMove " + rambackupMove;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteSpeed " + rambackupSpeed;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteStoptime " + rambackupStoptime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteAcctime " + rambackupAcctime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteDectime " + rambackupDectime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteS1time " + rambackupS1time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteS2time " + rambackupS2time;
            // The log names the register that WriteStime chose for the current series.
            if (series == 1 || series == 3) { OscTestlog = DateTime.Now.ToString() +"\t"+ "WritePulseStime " + rambackupS1time; }
            else { OscTestlog = DateTime.Now.ToString() +"\t"+ "WriteNetStime " + rambackupS1time; }

            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorque " + rambackupPeakTorque;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorqueN " + rambackupPeakTorqueN;
        }

        /// <summary>
        /// Copies the drive's current stop time, move, speed, acceleration, deceleration, both
        /// S-curve times and the values at devices 160 and 162 into the backup fields.
        /// WriteRAMfromBackup later writes the 160 and 162 values to MaxTorqueDevicenum and
        /// MinTorqueDevicenum. Unlike DatatoBackup, it takes every value from the drive and leaves
        /// backupdone unchanged.
        /// </summary>
        public void RAMtoBackup()
        {
            rambackupStoptime = ReadDeviceValue(Usb.DeviceTypes.U32, StoppingTimeDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupMove = ReadDeviceValue(Usb.DeviceTypes.U32, PositioningAmountDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupSpeed = ReadDeviceValue(Usb.DeviceTypes.U32, PositioningSpeedDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupAcctime = ReadDeviceValue(Usb.DeviceTypes.U32, AccTimeDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupDectime = ReadDeviceValue(Usb.DeviceTypes.U32, DecTimeDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupS1time = ReadDeviceValue(Usb.DeviceTypes.U32, SshapeTime1Devicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupS2time = ReadDeviceValue(Usb.DeviceTypes.U32, SshapeTime2Devicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupPeakTorque = ReadDeviceValue(Usb.DeviceTypes.U32, 160, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupPeakTorqueN = ReadDeviceValue(Usb.DeviceTypes.U32, 162, ZalroRo.DeviceValue.DeviceValueTypes.U32);

            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***共振確認前の段階で調整データのバックアップを更新する　いらないはず";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupMove " + rambackupMove;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupSpeed " + rambackupSpeed;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupStoptime " + rambackupStoptime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupAcctime " + rambackupAcctime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupDectime " + rambackupDectime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS1time " + rambackupS1time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS2time " + rambackupS2time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorque " + rambackupPeakTorque;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorqueN " + rambackupPeakTorqueN;
        }



        /// <summary>
        /// Takes the backup when a run starts: move, speed, acceleration and deceleration come from
        /// the data set, while stop time and the two torque values are read from the drive. The
        /// total S-curve time is split in half by integer division, so 25 becomes 12 and 12, and a
        /// later WriteRAMfromBackupData puts back 24.
        /// </summary>
        private void DatatoBackup(ZalroRo.Application.Data.PositioningTestOperationDataSet cd)
        {
            rambackupMove = cd.Distance;
            rambackupSpeed = cd.Speed;
            rambackupStoptime = ReadDeviceValue(Usb.DeviceTypes.U32, StoppingTimeDevicenum, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupPeakTorque = ReadDeviceValue(Usb.DeviceTypes.U32, 160, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupPeakTorqueN = ReadDeviceValue(Usb.DeviceTypes.U32, 162, ZalroRo.DeviceValue.DeviceValueTypes.U32);
            rambackupAcctime = cd.AccelerationTime;
            rambackupDectime = cd.DecelerationTime;
            rambackupS1time = cd.SShapeAccelDecelTime / 2;
            rambackupS2time = cd.SShapeAccelDecelTime / 2;

            // Only this method sets backupdone; RAMtoBackup and AccDectoBackup leave it as it is.
            backupdone = true;

            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***動作開始時に動作パラメータをバックアップする";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupMove " + rambackupMove;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupSpeed " + rambackupSpeed;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorque " + rambackupPeakTorque;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorqueN " + rambackupPeakTorqueN;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupStoptime " + rambackupStoptime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupAcctime " + rambackupAcctime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupDectime " + rambackupDectime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS1time " + rambackupS1time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS2time " + rambackupS2time;

        }

        /// <summary>
        /// Refreshes only the acceleration, deceleration and S-curve backups after those settings
        /// change. Move, speed, stop time and torque keep the values from the earlier backup. The
        /// S-curve time is halved the same way as in DatatoBackup.
        /// </summary>
        private void AccDectoBackup(ZalroRo.Application.Data.PositioningTestOperationDataSet cd)
        {
            rambackupAcctime = cd.AccelerationTime;
            rambackupDectime = cd.DecelerationTime;
            rambackupS1time = cd.SShapeAccelDecelTime / 2;
            rambackupS2time = cd.SShapeAccelDecelTime / 2;

            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***加減速変更時にバックアップを更新する";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupAcctime " + rambackupAcctime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupDectime " + rambackupDectime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS1time " + rambackupS1time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS2time " + rambackupS2time;
        }


        /// <summary>
        /// Writes the backup into both the data set and the drive. The move amount is not restored
        /// here. Both S-curve halves are written directly, so the series-specific pulse or NET
        /// register keeps whatever WriteStime last set; WriteRAMfromBackup is the method that
        /// rewrites it.
        /// </summary>
        public void WriteRAMfromBackupData()
        {
            // Data must be a PositioningTestOperationDataSet; otherwise cd is null and the first
            // assignment throws.
            ZalroRo.Application.Data.PositioningTestOperationDataSet cd = Data as ZalroRo.Application.Data.PositioningTestOperationDataSet;
            // Speed, timing and torque come back from the backup, while Distance in the data set
            // is left as it is.
            cd.Speed = rambackupSpeed;

            cd.AccelerationTime = rambackupAcctime;
            cd.DecelerationTime = rambackupDectime;
            // The data set gets the sum of the two halves, which is one less than the original
            // total when that total was odd.
            cd.SShapeAccelDecelTime = rambackupS1time + rambackupS2time;

            //1:速度
            usb.WriteLongData(Usb.DeviceTypes.U32, PositioningSpeedDevicenum, rambackupSpeed);
            //3:加速時間
            usb.WriteLongData(Usb.DeviceTypes.U32, AccTimeDevicenum, rambackupAcctime);
            //4:減速時間
            usb.WriteLongData(Usb.DeviceTypes.U32, DecTimeDevicenum, rambackupDectime);
            //5:S字1
            usb.WriteLongData(Usb.DeviceTypes.U32, SshapeTime1Devicenum, rambackupS1time);
            // 6:S字2
            usb.WriteLongData(Usb.DeviceTypes.U32, SshapeTime2Devicenum, rambackupS2time);
            // 7:最大トルク制限
            usb.WriteLongData(Usb.DeviceTypes.U32, MaxTorqueDevicenum, rambackupPeakTorque); // 最大トルク制限(+)
            // rambackupPeakTorqueN goes back to MinTorqueDevicenum, the register that
            // ChangeMaxTorqueMinus overwrites.
            usb.WriteLongData(Usb.DeviceTypes.U32, MinTorqueDevicenum, rambackupPeakTorqueN); // 最大トルク制限(-)
            // 8:停止時間
            usb.WriteLongData(Usb.DeviceTypes.U32, StoppingTimeDevicenum, rambackupStoptime);


            OscTestlog = DateTime.Now.ToString() +"\t"+ "//***ストッパー確認動作から調整動作にパラメータを戻す";
            OscTestlog = DateTime.Now.ToString() +"\t"+ "cd.Speed " + cd.Speed;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "cd.AccelerationTime " + cd.AccelerationTime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "cd.DecelerationTime " + cd.DecelerationTime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "cd.SShapeAccelDecelTime " + cd.SShapeAccelDecelTime;

            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupSpeed " + rambackupSpeed;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupAcctime " + rambackupAcctime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupDectime " + rambackupDectime;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS1time " + rambackupS1time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupS2time " + rambackupS2time;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorque " + rambackupPeakTorque;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupPeakTorqueN " + rambackupPeakTorqueN;
            OscTestlog = DateTime.Now.ToString() +"\t"+ "rambackupStoptime " + rambackupStoptime;
        }



        /// <summary>
        /// Logs the current reading of device 46, the same value TestRunforCheck uses in its
        /// direction test; nothing is written to the drive.
        /// </summary>
        public void CurrentPulse()
        {
            int devicevalue1;
            devicevalue1 = usb.ReadLongData(Usb.DeviceTypes.U16, 46, Usb.AccessModeCheck.Disable);
            OscTestlog = DateTime.Now.ToString() +"\t"+ "CurrentPulse" + "\t" + devicevalue1;
        }

        /// <summary>
        /// 計測ログのクリア
        /// </summary>
        private void LogClear()
        {
            // An empty log makes LogSave skip the device log file.
            OscTestlog = "";
        }

        /// <summary>
        /// 1. 計測ログの生成
        /// </summary>
        public void LogSave()
        {
            // Without the wizard's data (OscTest from the tool bar) a data object of its own gives
            // the log folder; the shared wizard data stays unset.
            ObdeLorData obdeLorData = ObdeLorData.Instance ?? new ObdeLorData();
            // All three outputs go below GetLogDirectory: the oscilloscope data in OscPosTestData,
            // and the text log and measurement list in OscPosTestLog.
            string path = obdeLorData.GetLogDirectory;
            //OSに適したディレクトリの区切り文字を取得
            path += Path.DirectorySeparatorChar + "OscPosTestData";



            //自動保存チェックありの場合
            //Bin取得データのファイル生成
            if (OscAutoSave)
            {
                //ディレクトリがない場合には作成する
                if (!Directory.Exists(path))
                {

                    Directory.CreateDirectory(path);
                }

                // The file name is the local time formatted as yyyyMMdd_HHmmss_ followed by
                // OscPosTestData.cxosc.
                path += Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMdd_HHmmss_") + "OscPosTestData.cxosc";

                // Save start and end are logged with milliseconds, so the log shows how long
                // AutoSave took, including its retry waits.
                OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscSaveStart";
                AutoSave(path);
                OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscSaveEnd";
            }

            //デバイスログ
            path = obdeLorData.GetLogDirectory;
            //OSに適したディレクトリの区切り文字を取得
            path += Path.DirectorySeparatorChar + "OscPosTestLog";
            // The device log file is written only when OscTestlog has content.
            if (OscTestlog != "")
            {
                //ディレクトリがない場合には作成する
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);

                }

                // Names have one-second resolution and the writer opens with append set to false,
                // so a second call in the same second replaces the earlier log.
                string fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss_") + "OscPosTest.log";
                string fileInternal = path + Path.DirectorySeparatorChar + fileName;

                // Joining a one-element list with an empty separator yields OscTestlog unchanged,
                // which is written as UTF-8.
                List<string> printlog = new List<string>() { OscTestlog };
                string[] printlog2 = printlog.ToArray();
                string printlog3 = string.Join("", printlog2);
                using (StreamWriter writer = new StreamWriter(fileInternal, false, Encoding.GetEncoding("utf-8")))
                {
                    writer.WriteLine(printlog3);
                }
            }

            //計測値リスト
            int posdatalist;
            string posdatalistloop;

            posdatalist = obdeLorData.PosDataList.Count;
            posdatalistloop = "";
            // The list file is written only when PosDataList has at least one entry.
            if (posdatalist != 0)   //リストデータが１つでも格納されている場合
            {
                path = obdeLorData.GetLogDirectory;
                //OSに適したディレクトリの区切り文字を取得
                path += Path.DirectorySeparatorChar + "OscPosTestLog";
                string fileInternal2 = path + Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMdd_HHmmss_") + "OscPosTestlist.log";
                // The header is written first, then one line per entry, with each field followed
                // by a comma and a tab. Sint and Pgin use the invariant culture, so they always
                // have a period as decimal separator, while the other fields use their default
                // ToString.
                posdatalistloop += "No.,\tAT Lv.,\tTime,\tchat,\tPtrq,\tNtrq,\r\n";
                for (int i = 0; i < posdatalist; i++)
                {
                    posdatalistloop += obdeLorData.PosDataList[i].No + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].atlv + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].time + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].chat + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].ptrq + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].ntrq + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].Sint.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\t";
                    posdatalistloop += obdeLorData.PosDataList[i].Pgin.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\r\n";
                }

                using (StreamWriter writer2 = new StreamWriter(fileInternal2, false, Encoding.GetEncoding("utf-8")))
                {
                    writer2.WriteLine(posdatalistloop);
                }
            }

            // OscSaved is set even when the oscilloscope save was skipped or failed, because
            // AutoSave only logs those cases.
            obdeLorData.OscSaved = true;
            // This line reaches OscTestlog after the file has been written, so it appears only in
            // a later save.
            OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscSaved";

        }

        /// <summary>
        /// スクロール用グラフ出力データの設定
        /// </summary>
        /// <param name="d">グラフ出力データ</param>
        public void SetScrolldata(double[] d)
        {
            // Stores the array reference, not a copy; later changes to the caller's array show up
            // in the next auto save.
            scrolldata = d;
        }

        /// <summary>
        /// オシロデータの自動保存
        /// </summary>
        /// <param name="path">保存先ファイルパス</param>
        private void AutoSave(string path)
        {
            // scrollValueList_ is set from the most recent scroll data before the output data is
            // built.
            scrollValueList_ = scrolldata;
            AutoSave(path, false, false);
        }

        /// <summary>
        /// オシロデータの自動保存（データ未取得時は1秒待って再取得する）
        /// </summary>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <param name="isCsv">CSV形式で保存するか</param>
        /// <param name="isBetweenCursors">カーソル間のみ保存するか</param>
        private void AutoSave(string filePath, bool isCsv, bool isBetweenCursors)
        {
            // The service is obtained from ServiceFactory for the current connection.
            IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(base.Connection);
            // The save data is rebuilt after a one-second wait whenever the measurement or IO list
            // is null or empty. A list that is still null after its retry ends the save with a log
            // line, while an empty list is retried once and then saved as it is. In the worst case
            // the four checks add about four seconds.
            OutputOscilloData outputData = CreateOutputOscilloData(filePath, isBetweenCursors);

            if (outputData.MeasurementDataList == null)
            {
                // The wait spins on DateTime.Now instead of sleeping, so the calling thread stays
                // busy for the full second.
                DateTime waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            }
            if (outputData.MeasurementDataList == null)
            {
                OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscData_null_notSave";
                // Returns without writing; LogSave still logs the save end and sets OscSaved.
                return;
            }
            if (outputData.MeasurementDataList.Count == 0)
            {
                DateTime waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            }

            if (outputData.MeasurementIODataList == null)
            {
                DateTime waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            }
            if (outputData.MeasurementIODataList == null)
            {
                OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscIOData_null_notSave";
                return;
            }
            if (outputData.MeasurementIODataList.Count == 0)
            {
                DateTime waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            }

            // A ServiceException from the write is logged. LogSave still sets OscSaved, which tells
            // the wizard that the save step has finished.
            try
            {
                // With isCsv false the oscilloscope file format is written; with true a CSV file
                // is written using the list from CreateConverterList. AutoSave(path) always passes
                // false.
                if (!isCsv)
                {
                    service.WriteOscilloDataFile(outputData);
                }
                else
                {
                    service.WriteCsvFile(outputData, CreateConverterList());
                }
            }
            catch (ServiceException ex)
            {
                // Only ServiceException is caught and logged; any other exception propagates to
                // LogSave, which then never reaches OscSaved.
                OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "OscSave_failed" + "\t" + ex.Message;
            }
        }

        /// <summary>
        /// Returns the real part of the FFT of a Hamming-windowed block, or null when fewer than
        /// 256 samples are given. The block is the first of 256, 512 or 1024 that holds all
        /// samples, capped at 1024: 300 samples are zero-padded to 512, and 5000 are cut to their
        /// first 1024. FrequencyRes is set as a side effect.
        /// </summary>
        public double[] dofft(double[] args)
        {
            // bitsize stays equal to 2 to the power of sizecal throughout the loop.
            int bitsize = 256;
            int sizecal = 8;
            if (args.Length < bitsize)
            {
                return null;
            }
            while (args.Length > bitsize)
            {
                bitsize *= 2;
                sizecal += 1;
                // The loop stops when sizecal reaches 10, so 1024 is the largest block.
                if (sizecal == 10)
                {
                    break;
                }
            }

            // Frequency step per bin is 1 / bitsize / dataResolution × 1000; e.g. 512 points with
            // dataResolution 0.5 give 3.90625.
            FrequencyRes = 1.0 / bitsize / dataResolution * 1000.0;
            //周波数分解能　（測定周期の逆数）/点数＊データ分解能


            OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "args.Length" + args.Length +
                "\r\n" + "\t" + "FrequencyRes " + FrequencyRes + "\r\n"
                + "\t" + "size" + bitsize + "\r\n" + "\t" + "bit" + sizecal;

            double[] returnargs = new double[bitsize];
            double[] outputRe;
            // The imaginary input is all zeros because the samples are real.
            double[] returnargsIm = new double[bitsize];
            // Array.Resize replaces only the local reference, so the caller's array is unchanged
            // while extra samples are dropped or zero padding is added.
            Array.Resize(ref args, bitsize);
            Array.Copy(args, returnargs, bitsize);

            // The window is applied after padding, so it spans the whole block, including the zero
            // tail.
            returnargs = Windowing(returnargs, WindowFunc.Hamming);
            // returnargsIm is passed as input and then replaced by the imaginary output; only the
            // real part is returned, not the magnitude.
            FFT(returnargs, returnargsIm, out outputRe, out returnargsIm, sizecal);

            OscTestlog = DateTime.Now.ToString() +"."+ DateTime.Now.Millisecond + "\t" + "FFT_Done";
            return outputRe;

        }

        /// <summary>
        /// Windowing
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="windowFunc">windowing name</param>
        /// <returns></returns>
        private double[] Windowing(double[] data, WindowFunc windowFunc)
        {
            // For a one-point array the divisor dataNum - 1 is zero; dofft always passes at least
            // 256 points.
            int dataNum = data.Length;
            double[] outputArray = new double[dataNum];

            for (int i = 0; i < dataNum; i++)
            {
                double wValue = 0.0;

                if (windowFunc == WindowFunc.Hamming)
                {
                    // Hamming weights are 0.54 - 0.46 = 0.08 at both ends and close to 1.0 in the
                    // middle.
                    wValue = 0.54 - 0.46 * Math.Cos(2 * Math.PI * i / (dataNum - 1));
                }
                else if (WindowFunc.Hanning == windowFunc)
                {
                    // Hanning weights go from 0 at the ends to about 1 in the middle.
                    wValue = 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / (dataNum - 1));
                }
                else if (WindowFunc.Blackman == windowFunc)
                {
                    // Blackman weights start at 0.42 - 0.5 + 0.08 = 0 at the ends.
                    wValue = 0.42 - 0.5 * Math.Cos(2 * Math.PI * i / (dataNum - 1))
                                  + 0.08 * Math.Cos(4 * Math.PI * i / (dataNum - 1));
                }
                else if (WindowFunc.Rectangular == windowFunc)
                {
                    wValue = 1.0;
                }
                else
                {
                    // Any other value is treated like the rectangular window and leaves the data
                    // unchanged.
                    wValue = 1.0;
                }

                outputArray[i] = data[i] * wValue;
            }

            return outputArray;
        }



        /// <summary>
        /// FFTの実行（DFT：離散フーリエ変換のこと）
        /// </summary>
        /// <param name="inputRe">実数部を処理したい数列</param>
        /// <param name="inputIm">虚数部を処理したい数列</param>
        /// <param name="outputRe">処理された実数部の数列</param>
        /// <param name="outputIm">処理された虚数部の数列</param>
        /// <param name="bitSize">フーリエ変換したい配列の要素数2^n</param>
        public static void FFT(double[] inputRe, double[] inputIm, out double[] outputRe, out double[] outputIm, int bitSize)
        {
            // Both input arrays must hold at least 2^bitSize elements, and only that many are
            // used. The outputs are new arrays, so the inputs are not modified.
            int size = 1 << bitSize;
            // Inputs are copied in bit-reversed order so the butterflies below can work in place
            // and leave the result in natural order.
            int[] bscrll = BitScrollArray(size);
            outputRe = new double[size];
            outputIm = new double[size];

            for (int i = 0; i < size; i++)
            {
                outputRe[i] = inputRe[bscrll[i]];
                outputIm[i] = inputIm[bscrll[i]];
            }

            // Stage i merges pairs of transforms of length n/2 into one of length n; at stage 1, n
            // is 2 and each pair a, b becomes a + b and a - b.
            for (int i = 1; i <= bitSize; i++)
            {
                int n = 1 << i;             // 1から入力配列を2のべき乗で分割する単位
                int nh = n >> 1;        // 分割した配列の大きさ
                // tn equals nh and is the distance between the two elements of each butterfly.
                int tn = n >> 1;        // 分割した配列の大きさ
                double wRe = 1.0;       // 分割配列の最初の回転因子
                double wIm = 0.0;       // 0度で固定
                // The twiddle step is e^(-iπ/tn); multiplying by it j times gives the factor for
                // position j, so this is a forward transform with no scaling.
                double wStepRe = Math.Cos(-Math.PI / tn);  // 回転因子の座標（単位円）
                double wStepIm = Math.Sin(-Math.PI / tn);

                for (int j = 0; j < nh; j++)      // 配列内の要素数に対して折り返し計算を実施
                {
                    // k visits position j in every block of length n across the array.
                    int k = j;

                    while (k < size)
                    {
                        int l = k + tn;
                        // t is the complex product of the twiddle w and x[l].
                        double tRe = outputRe[l] * wRe - outputIm[l] * wIm;
                        double tIm = outputRe[l] * wIm + outputIm[l] * wRe;
                        // Order matters: x[l] is computed from the old x[k] before x[k] is
                        // overwritten with x[k] + t.
                        outputRe[l] = outputRe[k] - tRe;
                        outputIm[l] = outputIm[k] - tIm;
                        outputRe[k] += tRe;
                        outputIm[k] += tIm;
                        k += n;
                    }

                    // The twiddle advances by complex multiplication instead of a Cos and Sin call
                    // for each j, so rounding error grows slightly along a block.
                    double tempWRe = wRe * wStepRe - wIm * wStepIm;
                    double tempWIm = wRe * wStepIm + wIm * wStepRe;
                    wRe = tempWRe;
                    wIm = tempWIm;
                }
            }
        }

        /// <summary>
        /// IFFTの実行
        /// </summary>
        /// <param name="inputRe">実数部を処理したい数列</param>
        /// <param name="inputIm">虚数部を処理したい数列</param>
        /// <param name="outputRe">処理された実数部の数列</param>
        /// <param name="outputIm">処理された虚数部の数列</param>
        /// <param name="bitSize">フーリエ変換したい配列の要素数2^n</param>
        public static void IFFT(double[] inputRe, double[] inputIm, out double[] outputRe, out double[] outputIm, int bitSize)
        {
            // Computes the inverse by conjugating the input, running FFT, scaling by 1/size and
            // conjugating again.
            int size = 1 << bitSize;
            outputRe = new double[size];
            // These arrays are replaced by the ones FFT allocates.
            outputIm = new double[size];

            for (int i = 0; i < size; i++)
            {
                // The caller's inputIm is negated in place and stays negated after the call.
                inputIm[i] = -inputIm[i];
            }

            FFT(inputRe, inputIm, out outputRe, out outputIm, bitSize);

            for (int i = 0; i < size; i++)
            {
                outputRe[i] /= size;
                // Dividing the imaginary part by -size both scales it and undoes the conjugation;
                // with size 4, real parts are divided by 4 and imaginary parts by -4.
                outputIm[i] /= -size;
            }
        }

        /// <summary>
        /// ビットスクロールの配列生成
        /// </summary>
        /// <param name="arraySize">ビットスクロールする配列の要素数</param>
        /// <returns>ビットスクロールの配列</returns>
        private static int[] BitScrollArray(int arraySize)
        {
            // arraySize must be a power of two. For size 8 the result is 0, 4, 2, 6, 1, 5, 3, 7:
            // each round copies the filled first part, adding currentFormSize, which halves from 4
            // to 2 to 1.
            int[] bsaDist = new int[arraySize];
            int currentFormSize = arraySize >> 1;
            bsaDist[0] = 0;

            for (int i = 1; i < arraySize; i <<= 1)
            {
                for (int j = 0; j < i; j++)
                {
                    bsaDist[j + i] = bsaDist[j] + currentFormSize;
                }

                currentFormSize >>= 1;
            }

            return bsaDist;
        }




        /// <summary>
        ///  アラームまたは警告状況を取得する
        /// </summary>
        /// <param name="almWngStatus">アラームまたは警告の状態が入ったいる出力引数</param>
        /// <returns>成功すればtrueを、失敗すればfalseを返す</returns>
        private bool GetAlmWngStatus(out string almWngStatus)
        {

            // パフォーマンス向上のため、DS に保存されているデータ取得機能を使用する
            ZalroRo.Application.Data.GlobalVariableSet dataService = ZalroRo.Application.Data.GlobalVariableSet.Instance;
            // Alarm and warning states are read through DeviceStatus, using the shared
            // GlobalVariableSet.
            ZalroRo.Application.Windows.Device.DeviceStatus deviceInfo = new ZalroRo.Application.Windows.Device.DeviceStatus(usb, dataService);

            //まずアラーム発生状況について取得する
            almWngStatus = "";
            // almWngStatus is set to an empty string first, so the out value is defined on every
            // return, including failures.
            string almType = "";
            string almCaption = "";
            string almDescription = "";
            int almValue = 0;
            try
            {
                // AL is queried for alarms; any exception makes the method return false with an
                // empty status.
                deviceInfo.GetDeviceAlarm("AL", out almType, out almCaption, out almDescription, out almValue);
            }
            catch (Exception)
            {
                //このメソッドを用いて発生したエラーは全て失敗とみなす（エラーダイアログの表示は不要）
                return false;
            }

            //次に警告発生状況について取得する
            string wngType = "";
            string wngCaption = "";
            string wngDescription = "";
            int wngValue = 0;
            try
            {
                // FL is queried for warnings the same way; this query runs only when the alarm
                // query succeeded.
                deviceInfo.GetDeviceAlarm("FL", out wngType, out wngCaption, out wngDescription, out wngValue);
            }
            catch (Exception)
            {
                //このメソッドを用いて発生したエラーは全て失敗とみなす（エラーダイアログの表示は不要）
                return false;
            }

            // An alarm takes priority, so when both values are non-zero only the alarm text is
            // built. The text is a localized prefix followed by ALARM_TOOLTIP or WARNING_TOOLTIP,
            // filled with description and then caption.
            if (almValue != 0)
            {
                //アラーム発生
                almWngStatus = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("WizardStatus09") + string.Format(ALARM_TOOLTIP, almDescription, almCaption);
            }
            else if (wngValue != 0)
            {
                //警告発生
                almWngStatus = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("WizardStatus22") + string.Format(WARNING_TOOLTIP, wngDescription, wngCaption);
            }

            // true with an empty string means both queries succeeded and neither an alarm nor a
            // warning is present.
            return true;
        }

        /// <summary> オシロデータファイルフィルタ設定</summary>
        private static readonly string DATA_FILE_FILTER = LanguageXmlSettings.getValue("oscDataFileFilter");

        /// <summary>モータメーカー設定異常時エラーメッセージ</summary>
        private static readonly string MSG_ERR_MOTOR_SETTING = LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage");

        /// <summary>画面タイトル</summary>
        private static readonly string TITLE = LanguageXmlSettings.getValue("oscTitle");

        /// <summary>秒</summary>
        private static readonly string UNIT_SEC = LanguageXmlSettings.getValue("commonUnitSecond");

        /// <summary>ステータスの区切り文字</summary>
        private static readonly string STATUS_DELIMITER = LanguageXmlSettings.getValue("oscStatusDelimiter");

        /// <summary>
        /// トリガタイプ表記Map
        /// </summary>
        private static readonly Dictionary<TriggerTypes, string> TRIGGER_TYPE_CAPTION_MAP =
            new Dictionary<TriggerTypes, string>() 
        {
            // シングルトリガ
            {TriggerTypes.Single, LanguageXmlSettings.getValue("oscSingleTrigger")},
            // ノーマルトリガ
            {TriggerTypes.Normal, LanguageXmlSettings.getValue("oscNormalTrigger")}
        };

        /// <summary>OscTestViewModelインスタンス（他User Controlと通信するためInstanceでおこなう）</summary>
        private static OscTestViewModel instance_ = null;

    }
}
