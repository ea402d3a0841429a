/*
 * Writes the wizard's choices into device parameters through the usb object, with one settings
 * group per method and a bool result that reports whether the writes succeeded. Most methods
 * follow the same pattern: build target values from view-model fields, compare each with a cached
 * Read... value or a fresh device read, write only the ones that differ, record a tag in NiEATlog
 * and call SaveParameterNameToDevice if anything changed. WriteNetUnitSetting and WriteIOSetting
 * share the reflectflag field, which they set but never clear here, so a write in the earlier call
 * also makes the later one save. WriteUnitChangePara instead rescales stored values to a new unit
 * exponent and resets any that fall out of range. It returns a text list of the parameters it
 * reset.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Input;

namespace ZalroRo.DataEditingSoftware.Views
{
    public partial class WizardViewModel : ZalroRo.DataEditingSoftware.ViewModels.ViewModelBase
    {
        // P573,P574,P575,P576,P577,P578,P579,P580,P582..単位ADJ
        private string WriteUnitChangePara(int read, int write)
        {
            // read and write are decimal exponents, so the scale factor is 10^write / 10^read. For
            // example, read = 2 and write = 4 give 10000 / 100 = 100, and a stored 1500 becomes
            // 150000. When write is below read the factor is a fraction, and the (int) cast then
            // truncates toward zero.
            double readx = Math.Pow(10, read);
            double multiple = Math.Pow(10, write) / readx;
            int buf;
            // Collects one entry per parameter that had to be reset, each starting with a CRLF.
            // The entry holds the parameter tag and its localized name from LanguageXmlSettings.
            // The string stays empty when nothing was reset, and the caller receives it as the
            // return value.
            string ReWriteLog= "";

            // P573(6146) CMDTRAPOS
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P573Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            // Each parameter block repeats one pattern: read the RAM value, scale it by multiple,
            // and check it against that parameter's allowed window. Only a value outside the
            // window causes a device write, and that write sends a fixed default rather than the
            // scaled value.
            if (buf > 300000000 || buf < -990000000)
            {
                // The out-of-range default for this group of parameters is 10000. It is written to
                // the device and logged in NiEATlog.
                buf = 10000;
                ReWriteLog += "\r\nP573:" + LanguageXmlSettings.getValue("settings.HA_name_P573");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1146, buf);
                NiEATlog = "WriteP573:" + buf.ToString();
            }


            // P574(6148) CMDTRAVPSV
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P574Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP574:" + LanguageXmlSettings.getValue("settings.HA_name_P574");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1148, buf);
                NiEATlog = "WriteP574:" + buf.ToString();
            }

            // P575(6150) CMDTRAATPSV
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P575Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP575:" + LanguageXmlSettings.getValue("settings.HA_name_P575");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1150, buf);
                NiEATlog = "WriteP575:" + buf.ToString();
            }

            // P576(6152) MONPOSOF
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P576Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP576:" + LanguageXmlSettings.getValue("settings.HA_name_P576");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1152, buf);
                NiEATlog = "WriteP576:" + buf.ToString();
            }

            // P577(6154) MONVELOF
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P577Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP577:" + LanguageXmlSettings.getValue("settings.HA_name_P577");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1154, buf);
                NiEATlog = "WriteP577:" + buf.ToString();
            }

            // P578(6156) MONTRQOF
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P578Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP578:" + LanguageXmlSettings.getValue("settings.HA_name_P578");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1156, buf);
                NiEATlog = "WriteP578:" + buf.ToString();
            }

            // P579(6158) PGLIMEMG
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P579Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP579:" + LanguageXmlSettings.getValue("settings.HA_name_P579");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1158, buf);
                NiEATlog = "WriteP579:" + buf.ToString();
            }

            // P580(6160) VCMG
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P580Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < -990000000)
            {
                buf = (10000);
                ReWriteLog += "\r\nP580:" + LanguageXmlSettings.getValue("settings.HA_name_P580");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1160, buf);
                NiEATlog = "WriteP560:" + buf.ToString();
            }

            // P582(6164) EGEAR
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P582Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            // For this parameter the lower bound is 1 rather than a negative limit, so a scaled
            // value of 0 or below is reset to 10000, as is anything above 300000000.
            if (buf > 300000000 || buf < 1)
            {
                buf = (10000);
                ReWriteLog += "\r\nP582:" + LanguageXmlSettings.getValue("settings.HA_name_P582");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1164, buf);
                NiEATlog = "WriteP582:" + buf.ToString();
            }

            // P605(6210) ONEPTPOS
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P605Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > Int32.MaxValue || buf < Int32.MinValue)
            {
                buf = (0);
                ReWriteLog += "\r\nP605:" + LanguageXmlSettings.getValue("settings.HA_name_P605");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1210, buf);
                NiEATlog = "WriteP605:" + buf.ToString();
            }

            // P606(6212) ONEPTVLMX
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P606Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > Int32.MaxValue || buf < 0)
            {
                buf = (0);
                ReWriteLog += "\r\nP606:" + LanguageXmlSettings.getValue("settings.HA_name_P606");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1212, buf);
                NiEATlog = "WriteP606:" + buf.ToString();
            }

            // P607(6214) ONEPTATMX
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P607Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            // For this parameter and the next three, negative scaled values are out of range, as
            // are values above 300000000. Any of them resets the parameter to 10000.
            if (buf > 300000000 || buf < 0)
            {
                buf = (10000);
                ReWriteLog += "\r\nP607:" + LanguageXmlSettings.getValue("settings.HA_name_P607");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1214, buf);
                NiEATlog = "WriteP607:" + buf.ToString();
            }

            // P608(6216) ONEPTATDC
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P608Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < 0)
            {
                buf = (10000);
                ReWriteLog += "\r\nP608:" + LanguageXmlSettings.getValue("settings.HA_name_P608");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1216, buf);
                NiEATlog = "WriteP608:" + buf.ToString();
            }

            // P651(6302) COMVLMX
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P651Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < 0)
            {
                buf = (10000);
                ReWriteLog += "\r\nP651:" + LanguageXmlSettings.getValue("settings.HA_name_P651");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1302, buf);
                NiEATlog = "WriteP651:" + buf.ToString();
            }

            // P652(6304) COMATMX
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P652Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > 300000000 || buf < 0)
            {
                buf = (10000);
                ReWriteLog += "\r\nP652:" + LanguageXmlSettings.getValue("settings.HA_name_P652");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1304, buf);
                NiEATlog = "WriteP652:" + buf.ToString();
            }

            // P657(6314) COMPATLIM
            buf = (int)(usb.ReadLongData(Usb.DeviceTypes.Device, P657Devicenum, Usb.AccessModeCheck.RAM) * multiple);
            if (buf > Int32.MaxValue || buf < Int32.MinValue)
            {
                buf = (1000);
                ReWriteLog += "\r\nP657:" + LanguageXmlSettings.getValue("settings.HA_name_P657");
                usb.WriteLongData(Usb.DeviceTypes.Device, 1314, buf);
                NiEATlog = "WriteP657:" + buf.ToString();
            }


            // This holds only the reset entries. Parameters whose scaled value stayed inside its
            // window are left on the device unchanged by this method.
            return ReWriteLog;
        }

        // E13
        private bool WriteNetUnitSetting()
        {

            // Encodes the rotation direction as 0 when UnitMotorCCWYes is true and 1 otherwise.
            // The next step adds the fixed 0x3c base, giving 60 or 61.
            int ccd;   // CCD
            if (UnitMotorCCWYes == true)
                ccd = 0;
            else
                ccd = 1;

            ccd = ccd + 0x3c;

            int absRead;
            // The movement-unit value taken from UnitWriteP164 is used only when the ABS encoder
            // option is visible and the one-round option is not chosen. Every other combination
            // writes 0.
            if (UnitABSEncoderVisible == true)
            {
                if (UnitUseOneRoundYes == true)
                    absRead = 0;
                else
                    absRead = UnitWriteP164;
            }
            else
                absRead = 0;

            // Any exception from a device write lands in the outer catch and returns false. Writes
            // that finished before the failure stay on the device, and their cached Read... values
            // have already been updated.
            try
            {
                //P161 モータ回転方向設定
                if (ReadP161 != ccd)
                {
                    // The cache field is updated only after the write returns. If the write
                    // throws, the cache keeps the old value, so the next call sees a difference
                    // and tries again.
                    usb.WriteLongData(Usb.DeviceTypes.Device, 322, ccd);
                    NiEATlog = "WriteP161:" + ccd.ToString();
                    ReadP161 = ccd;
                    reflectflag = 1;
                }

                //P164 移動量単位
                if (ReadP164 != absRead)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 328, absRead);
                    NiEATlog = "WriteP164:" + absRead.ToString();
                    ReadP164 = absRead;
                    reflectflag = 1;
                }

                // reflectflag is a shared field that this method sets but never resets. A value of
                // 1 left by another step also triggers the save and re-read here, even when both
                // writes were skipped.
                if (reflectflag == 1)
                {
                    // Saves first, then reloads the operation parameters, so the view model
                    // reflects what the device now holds.
                    SaveParameterNameToDevice();
                    
                    
                    try
                    {
                        ReceiveOperationParameters();
                    }
                    catch
                    {
                        // A failure while receiving the parameters is reported as false even
                        // though the writes and the save already went through.
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }

        }

        // E16
        private bool WriteIOSetting()
        {

            // When the user skipped I/O configuration, the step counts as successful and nothing
            // is written.
            if (IOSettingYes == false)
            {
                return true;
            }

            int CN1_4 = 0;
            int CN1_10 = 0;
            int P620buf = 0;
            int P621buf = 0;
            int P622buf = 0;
            int buf;

            // The switch type sets the highest input index (CN1_4) and the highest output index
            // (CN1_10). For example, "HA" packs inputs 7..0 and outputs 3..0. Any other string
            // leaves both at 0, so only input 0 and output 0 are encoded.
            switch (SwitchType)
            {
                case "HA":
                    CN1_4 = 7;//入力7個
                    CN1_10 = 3;//出力3個
                    break;
                case "HB":
                case "HC":
                    CN1_4 = 3;
                    CN1_10 = 1;
                    break;
                case "HD":
                case "HE":
                    CN1_4 = 4;
                    CN1_10 = 2;
                    break;
            }

            // Inputs at index 4 and above are packed into P621buf, and the loop counts down, so
            // the highest index ends up most significant. With m = moveminTime and "HA", the
            // result is ((s7*m + s6)*m + s5)*m + s4. For "HD", only s4 is used, with no multiply.
            while (CN1_4 >= 4)
            {
                buf = IOinputSignalNum[CN1_4];
                // Signal numbers above 14 are shifted up by one, so 15 is encoded as 16 and 14
                // stays 14. The output loop below does not apply this shift.
                if (buf > 14)
                    buf = buf + 1;

                // A negative-logic input adds stopminTime to its own encoded digit before that
                // digit is packed.
                if (IOinputNegative[CN1_4] == true)
                {
                    buf = buf + stopminTime;
                }

                P621buf = P621buf + buf;
                // The multiply is skipped on the last index of each range, so the least
                // significant digit is not scaled. Skipping it keeps the Horner-style packing
                // exact.
                if (CN1_4 != 4)
                {
                    P621buf = P621buf * moveminTime;
                }
                CN1_4--;
            }
            // This loop carries on from index 3, where the first loop left CN1_4, and packs inputs
            // 3..0 into P620buf in the same way: ((s3*m + s2)*m + s1)*m + s0.
            while (CN1_4 >= 0)
            {
                buf = IOinputSignalNum[CN1_4];
                if (buf > 14)
                    buf = buf + 1;

                if (IOinputNegative[CN1_4] == true)
                {
                    buf = buf + stopminTime;
                }
                P620buf = P620buf + buf;
                if (CN1_4 != 0)
                {
                    P620buf = P620buf * moveminTime;
                }
                CN1_4--;
            }
            // The outputs are packed into P622buf from index CN1_10 down to 0. Negative outputs
            // add stopminTime, but no shift is applied for numbers above 14.
            while (CN1_10 >= 0)
            {
                buf = IOoutputSignalNum[CN1_10];
                if (IOoutputNegative[CN1_10] == true)
                {
                    buf = buf + stopminTime;
                }

                P622buf = P622buf + buf;
                if (CN1_10 != 0)
                {
                    P622buf = P622buf * moveminTime;
                }
                CN1_10--;
            }

            // Each of the three words is written only when it differs from its cached reading. The
            // cache is updated after a successful write, and reflectflag is set to request the
            // save.
            try
            {
                //入力信号設定2
                if (ReadP620 != P620buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1240, P620buf);
                    NiEATlog = "WriteP620:" + P620buf.ToString();
                    ReadP620 = P620buf;
                    reflectflag = 1;
                }

                //入力信号設定1
                if (ReadP621 != P621buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1242, P621buf);
                    NiEATlog = "WriteP621:" + P621buf.ToString();
                    ReadP621 = P621buf;
                    reflectflag = 1;
                }

                //出力信号設定
                if (ReadP622 != P622buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1244, P622buf);
                    NiEATlog = "WriteP622:" + P622buf.ToString();
                    ReadP622 = P622buf;
                    reflectflag = 1;
                }

                // Unlike WriteNetUnitSetting, this step saves without calling
                // ReceiveOperationParameters afterwards.
                if (reflectflag == 1)
                {
                    SaveParameterNameToDevice();
                }



                return true;
            }

            catch
            {
                return false;
            }

        }

        // E17
        private bool WriteAdjustData()
        {
            if (WriteParaEnable == true)
            {


                // The confirmation is asked only when WriteParaEnable is true. Yes continues the
                // wizard, while No or a closed dialog (Cancel) returns false and stops it.
                if (ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardCheckWriteParadatas"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return true;

        }

        // E14
        private bool WritePulseInputSetting()
        {
            // A skipped pulse-input page reports success and writes nothing. NiEATlog records that
            // the step was bypassed.
            if (PulseInputYes == false)
            {
                NiEATlog = "WritePulseInputSetting Not Write";
                return true;
            }
            // 値設定/計算
            int P466buf = PulseDirectionIndex * 10 + PulseInputTypeIndex;
            // Eight parameter groups share the same layout, each using index 0..7 of SelGainvalue,
            // SelNumeratorvalue and SelDenominatorvalue. The gain goes in as 10 times the selected
            // value. The GetSpecifiedDigitValue results for positions 1 and 3 of the current
            // cached reading are combined with it, so those parts of the old value carry over. The
            // value at position 3 is multiplied by moveminTime.
            int P467buf = GetSpecifiedDigitValue(ReadP467, 1, 1) + 10 * SelGainvalue[0] + moveminTime * GetSpecifiedDigitValue(ReadP467, 3, 3);
            int P473buf = GetSpecifiedDigitValue(ReadP473, 1, 1) + 10 * SelGainvalue[1] + moveminTime * GetSpecifiedDigitValue(ReadP473, 3, 3);
            int P479buf = GetSpecifiedDigitValue(ReadP479, 1, 1) + 10 * SelGainvalue[2] + moveminTime * GetSpecifiedDigitValue(ReadP479, 3, 3);
            int P485buf = GetSpecifiedDigitValue(ReadP485, 1, 1) + 10 * SelGainvalue[3] + moveminTime * GetSpecifiedDigitValue(ReadP485, 3, 3);
            int P491buf = GetSpecifiedDigitValue(ReadP491, 1, 1) + 10 * SelGainvalue[4] + moveminTime * GetSpecifiedDigitValue(ReadP491, 3, 3);
            int P497buf = GetSpecifiedDigitValue(ReadP497, 1, 1) + 10 * SelGainvalue[5] + moveminTime * GetSpecifiedDigitValue(ReadP497, 3, 3);
            int P503buf = GetSpecifiedDigitValue(ReadP503, 1, 1) + 10 * SelGainvalue[6] + moveminTime * GetSpecifiedDigitValue(ReadP503, 3, 3);
            int P509buf = GetSpecifiedDigitValue(ReadP509, 1, 1) + 10 * SelGainvalue[7] + moveminTime * GetSpecifiedDigitValue(ReadP509, 3, 3);

            try
            {
                // ReWrite is local to this method, so the save below depends only on writes made
                // in this call and not on the shared reflectflag.
                bool ReWrite = false;

                //P466 指令パルス入力設定（極性/形態）
                if (ReadP466 != P466buf)
                {
                    // P466buf puts the direction index in the tens place and the input type index
                    // in the units place. For example, direction 1 with type 2 gives 12.
                    usb.WriteLongData(Usb.DeviceTypes.Device, 932, P466buf);
                    NiEATlog = "WriteP466:" + P466buf.ToString();
                    ReadP466 = P466buf;
                    ReWrite = true;
                }

                //P467　
                if (ReadP467 != P467buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 934, P467buf);
                    NiEATlog = "WriteP467:" + P467buf.ToString();
                    ReadP467 = P467buf;
                    ReWrite = true;
                }

                //P468　
                if (ReadP468 != SelNumeratorvalue[0])
                {
                    // Each numerator and denominator write follows the same compare, write, log
                    // and cache-update steps. The cache changes only after the device accepts the
                    // value.
                    usb.WriteLongData(Usb.DeviceTypes.Device, 936, SelNumeratorvalue[0]);
                    NiEATlog = "WriteP468:" + SelNumeratorvalue[0].ToString();
                    ReadP468 = SelNumeratorvalue[0];
                    ReWrite = true;
                }

                //P469　
                if (ReadP469 != SelDenominatorvalue[0])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 938, SelDenominatorvalue[0]);
                    NiEATlog = "WriteP469:" + SelDenominatorvalue[0].ToString();
                    ReadP469 = SelDenominatorvalue[0];
                    ReWrite = true;
                }

                //P473　
                if (ReadP473 != P473buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 946, P473buf);
                    NiEATlog = "WriteP473:" + P473buf.ToString();
                    ReadP473 = P473buf;
                    ReWrite = true;
                }

                //P474　
                if (ReadP474 != SelNumeratorvalue[1])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 948, SelNumeratorvalue[1]);
                    NiEATlog = "WriteP474:" + SelNumeratorvalue[1].ToString();
                    ReadP474 = SelNumeratorvalue[1];
                    ReWrite = true;
                }

                //P475　
                if (ReadP475 != SelDenominatorvalue[1])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 950, SelDenominatorvalue[1]);
                    NiEATlog = "WriteP475:" + SelDenominatorvalue[1].ToString();
                    ReadP475 = SelDenominatorvalue[1];
                    ReWrite = true;
                }

                //P479　
                if (ReadP479 != P479buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 958, P479buf);
                    NiEATlog = "WriteP479:" + P479buf.ToString();
                    ReadP479 = P479buf;
                    ReWrite = true;
                }

                //P480　
                if (ReadP480 != SelNumeratorvalue[2])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 960, SelNumeratorvalue[2]);
                    NiEATlog = "WriteP480:" + SelNumeratorvalue[2].ToString();
                    ReadP480 = SelNumeratorvalue[2];
                    ReWrite = true;
                }

                //P481　
                if (ReadP481 != SelDenominatorvalue[2])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 962, SelDenominatorvalue[2]);
                    NiEATlog = "WriteP481:" + SelDenominatorvalue[2].ToString();
                    ReadP481 = SelDenominatorvalue[2];
                    ReWrite = true;
                }

                //P485　
                if (ReadP485 != P485buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 970, P485buf);
                    NiEATlog = "WriteP485:" + P485buf.ToString();
                    ReadP485 = P485buf;
                    ReWrite = true;
                }

                //P486　
                if (ReadP486 != SelNumeratorvalue[3])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 972, SelNumeratorvalue[3]);
                    NiEATlog = "WriteP486:" + SelNumeratorvalue[3].ToString();
                    ReadP486 = SelNumeratorvalue[3];
                    ReWrite = true;
                }

                //P487　
                if (ReadP487 != SelDenominatorvalue[3])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 974, SelDenominatorvalue[3]);
                    NiEATlog = "WriteP487:" + SelDenominatorvalue[3].ToString();
                    ReadP487 = SelDenominatorvalue[3];
                    ReWrite = true;
                }

                //P491　
                if (ReadP491 != P491buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 982, P491buf);
                    NiEATlog = "WriteP491:" + P491buf.ToString();
                    ReadP491 = P491buf;
                    ReWrite = true;
                }

                //P492　
                if (ReadP492 != SelNumeratorvalue[4])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 984, SelNumeratorvalue[4]);
                    NiEATlog = "WriteP492:" + SelNumeratorvalue[4].ToString();
                    ReadP492 = SelNumeratorvalue[4];
                    ReWrite = true;
                }

                //P493　
                if (ReadP493 != SelDenominatorvalue[4])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 986, SelDenominatorvalue[4]);
                    NiEATlog = "WriteP493:" + SelDenominatorvalue[4].ToString();
                    ReadP493 = SelDenominatorvalue[4];
                    ReWrite = true;
                }

                //P497　
                if (ReadP497 != P497buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 994, P497buf);
                    NiEATlog = "WriteP497:" + P497buf.ToString();
                    ReadP497 = P497buf;
                    ReWrite = true;
                }

                //P498　
                if (ReadP498 != SelNumeratorvalue[5])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 996, SelNumeratorvalue[5]);
                    NiEATlog = "WriteP498:" + SelNumeratorvalue[5].ToString();
                    ReadP498 = SelNumeratorvalue[5];
                    ReWrite = true;
                }

                //P499　
                if (ReadP499 != SelDenominatorvalue[5])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 998, SelDenominatorvalue[5]);
                    NiEATlog = "WriteP499:" + SelDenominatorvalue[5].ToString();
                    ReadP499 = SelDenominatorvalue[5];
                    ReWrite = true;
                }

                //P503　
                if (ReadP503 != P503buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1006, P503buf);
                    NiEATlog = "WriteP503:" + P503buf.ToString();
                    ReadP503 = P503buf;
                    ReWrite = true;
                }

                //P504　
                if (ReadP504 != SelNumeratorvalue[6])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1008, SelNumeratorvalue[6]);
                    NiEATlog = "WriteP504:" + SelNumeratorvalue[6].ToString();
                    ReadP504 = SelNumeratorvalue[6];
                    ReWrite = true;
                }

                //P505　
                if (ReadP505 != SelDenominatorvalue[6])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1010, SelDenominatorvalue[6]);
                    NiEATlog = "WriteP505:" + SelDenominatorvalue[6].ToString();
                    ReadP505 = SelDenominatorvalue[6];
                    ReWrite = true;
                }

                //P509　
                if (ReadP509 != P509buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1018, P509buf);
                    NiEATlog = "WriteP509:" + P509buf.ToString();
                    ReadP509 = P509buf;
                    ReWrite = true;
                }

                //P510　
                if (ReadP510 != SelNumeratorvalue[7])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1020, SelNumeratorvalue[7]);
                    NiEATlog = "WriteP510:" + SelNumeratorvalue[7].ToString();
                    ReadP510 = SelNumeratorvalue[7];
                    ReWrite = true;
                }

                //P511　
                if (ReadP511 != SelDenominatorvalue[7])
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1022, SelDenominatorvalue[7]);
                    NiEATlog = "WriteP511:" + SelDenominatorvalue[7].ToString();
                    ReadP511 = SelDenominatorvalue[7];
                    ReWrite = true;
                }
                // The save runs once after all comparisons, and only if at least one of the 25
                // parameters was written.
                if (ReWrite)
                    SaveParameterNameToDevice();
                NiEATlog = "WritePulseInputSetting Wrote";
                return true;
            }
            catch
            {
                // An exception from any write ends the loop of comparisons early. Earlier writes
                // remain on the device without the save call.
                NiEATlog = "WritePulseInputSetting Write Fail";
                return false;
            }
        }

        // E12
        private bool WritePulseOutputSetting()
        {
            if (PulseOutputYes == false)
            {
                NiEATlog = "WritePulseOutputSetting Not Write";
                return true;
            }
            // 値設定/計算
            int P140buf;

            // The output type index fills the low part of P140buf. The GetSpecifiedDigitValue
            // result for position 3 of the current reading is multiplied by moveminTime and added,
            // so that part of the old value carries over.
            P140buf = PulseOutputTypeIndex + GetSpecifiedDigitValue(ReadP140,3,3) * moveminTime;
            // Both fractions are parsed before the try block, so non-numeric or empty text raises
            // an exception to the caller instead of returning false.
            int P141buf = int.Parse(PulseOutNumerator);
            int P142buf = int.Parse(PulseOutDenominator);

            try
            {
                // Each of P140 to P142 is written only when it differs from its cached reading.
                // The save runs only if at least one of them was written.
                bool ReWrite = false;

                //P140 出力パルスの出力形態
                if (ReadP140 != P140buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 280, P140buf);
                    NiEATlog = "WriteP140:" + P140buf.ToString();
                    ReadP140 = P140buf;
                    ReWrite = true;
                }

                //P141 出力パルス極性数の分子
                if (ReadP141 != P141buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 282, P141buf);
                    NiEATlog = "WriteP141:" + P141buf.ToString();
                    ReadP141 = P141buf;
                    ReWrite = true;
                }

                //P142出力パルス極性数の分母
                if (ReadP142 != P142buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 284, P142buf);
                    NiEATlog = "WriteP142:" + P142buf.ToString();
                    ReadP142 = P142buf;
                    ReWrite = true;
                }

                if (ReWrite)
                    SaveParameterNameToDevice();
                NiEATlog = "WritePulseOutputSetting Wrote";
                return true;
            }
            catch
            {
                NiEATlog = "WritePulseOutputSetting Write Fail";
                return false;
            }
        }

        // E18
        private bool WriteTestDriveSetting()
        {
            // 値設定/計算
            int P604buf = (int)((double.Parse(stoptimeTextBox) * 1000) * 1000) +DirectionIndex * 10;
            // Distance and speed are the text values multiplied by CommandUnitInv and then
            // truncated to int. The earlier P604buf puts the stop time times 1000000 above the
            // direction digit. For example, "0.5" with direction 1 gives 500000 + 10 = 500010.
            int P606buf = (int)(double.Parse(distanceTextBox) * CommandUnitInv);
            int P607buf = (int)(double.Parse(speedTextBox) * CommandUnitInv);

            // E19
            int P653buf= int.Parse(DeviationRangeTextBlock);
            // Like the values above, P653buf is parsed outside the try block, so a format error in
            // any of the text fields escapes this method rather than producing false.
            try
            {
                bool ReWrite = false;

                // This step compares against values read live from device RAM rather than cached
                // Read... fields. No cache is updated after the writes.
                int read604 = usb.ReadLongData(Usb.DeviceTypes.Device, P604Devicenum, Usb.AccessModeCheck.RAM);
                int read606 = usb.ReadLongData(Usb.DeviceTypes.Device, P606Devicenum, Usb.AccessModeCheck.RAM);
                int read607 = usb.ReadLongData(Usb.DeviceTypes.Device, P607Devicenum, Usb.AccessModeCheck.RAM);
                int read653 = usb.ReadLongData(Usb.DeviceTypes.Device, P653Devicenum, Usb.AccessModeCheck.RAM);

                // P210 and P211 are not taken from the UI. They are forced to the fixed values
                // 1000 and 10 whenever the device holds anything else.
                int read210 = usb.ReadLongData(Usb.DeviceTypes.Device, P210Devicenum, Usb.AccessModeCheck.RAM);
                int read211 = usb.ReadLongData(Usb.DeviceTypes.Device, P211Devicenum, Usb.AccessModeCheck.RAM);

                // P604(6208) Setting of Command Selection 
                if (read604 != P604buf)
                {
                    // The stop time and direction are written together as the single word built in
                    // P604buf.
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1208, P604buf);
                    NiEATlog = "WriteP604:" + P604buf.ToString();
                    ReWrite = true;
                }

                // P606(6212) ONEPTVLMX
                if (read606 != P606buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1212, P606buf);
                    NiEATlog = "WriteP606:" + P606buf.ToString();
                    ReWrite = true;
                }

                // P607(6214) ONEPTATMX
                if (read607 != P607buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1214, P607buf);
                    NiEATlog = "WriteP607:" + P607buf.ToString();
                    ReWrite = true;
                }

                // P653(6306) Positioning Range
                if (read653 != P653buf)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 1306, P653buf);
                    NiEATlog = "WriteP653:" + P653buf.ToString();
                    ReWrite = true;
                }

                // P210(5420) Command Smoothing Filter
                if (read210 != 1000)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 420, 1000);
                    NiEATlog = "WriteP210:" + 1000.ToString();
                    ReWrite = true;
                }

                // P211(5422) Command Smoothing Time Constant
                if (read211 != 10)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device, 422, 10);
                    NiEATlog = "WriteP211:" + 10.ToString();
                    ReWrite = true;
                }

                // The save is issued only if at least one of the six values was actually written
                // in this call.
                if(ReWrite)
                    SaveParameterNameToDevice();

                NiEATlog = "WriteTestDriveSetting Wrote";
                return true;
            }
            catch
            {
                // A read or write exception returns false. Any writes done before it stay on the
                // device without a save.
                NiEATlog = "WriteTestDriveSetting Write Fail";
                return false;
            }
        }

        // E11
        public ICommand ButtonStartCommand
        {
            // The command is created lazily on first access and cached in ButtonStartCommand_, so
            // every binding gets the same DelegateCommand instance, which calls Start when
            // executed.
            get
            {
                if (ButtonStartCommand_ == null)
                    ButtonStartCommand_ = new DelegateCommand(Start);
                return ButtonStartCommand_;
            }
        }
    }
}
