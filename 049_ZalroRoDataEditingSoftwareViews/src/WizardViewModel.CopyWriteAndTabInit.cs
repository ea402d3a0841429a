/*
 * Holds private helpers of the equipment constant wizard that write data-copy grids to the device
 * over USB and prepare state when a wizard page is selected. WriteSEL and WritePLSNET check the
 * serial number and send their grid through WritedataCopy. After a successful write they rebuild
 * the bound collection, copy the written values into the read columns of each highlighted column,
 * and turn off the write controls. WritedataCopy turns the grid rows into a flat integer list and
 * writes only the entries that differ from the matching entry of the read list, comparing by
 * position. The init methods reset flags or read parameters over USB and derive display text from
 * them. Most of them return false on a USB exception so the caller can stop.
 */
using ZalroRo.Application.Usb;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.WindowSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// The view model class of the equipment constant optimization wizard.
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        #region Private Method

        /// <summary>
        /// Write SEL data copy value
        /// </summary>
        private void WriteSEL()
        {
            // Records the step name in NiEATlog first, so it is already set if the serial check or
            // the write returns early.
            NiEATlog = "WriteSEL";

            // check serial number
            if (!CheckSerialNum())
            {
                return;
            }

            // selflag keeps its default of true, so all seven columns are encoded. If this fails,
            // WritedataCopy has already shown its own dialog, and returning here leaves the grid,
            // the colors and the enable flags as they were.
            if (!WritedataCopy(datacopySELList, DatacopyReadSELDatas))
            {
                return;
            }

            // tmplist keeps the current collection while a new collection is filled with the same
            // row objects. Writes made later through datacopySELList_[i] therefore also show
            // through tmplist[i], which the loops below read.
            var tmplist = datacopySELList;

            this.datacopySELList_ = null;

            this.datacopySELList_ = new ObservableCollection<DataCopydataset>();

            // Counted once and reused by every loop below; with zero rows all loops are skipped
            // and only the flags change.
            var lisCoount = tmplist.Count();

            for (int i = 0; i < lisCoount; i++)
            {
                this.datacopySELList_.Add(tmplist[i]);
            }

            // Each SEL0toNColor flag marks column N as edited. Because the flag is true here,
            // negating it clears it, and the copy button is disabled. The written value then
            // becomes the read value and the change marker is cleared, so the grid shows no
            // difference. Columns 1 to 3 use the gain fields and columns 4 to 7 use the sel
            // fields.
            if (this.SEL0to1Color)
            {
                this.SEL0to1Color = !this.SEL0to1Color;

                this.SEL0to1CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].gain1Readvalue = tmplist[i].gain1value;
                    this.datacopySELList_[i].ValueChange1 = false;
                }
            }

            if (this.SEL0to2Color)
            {
                this.SEL0to2Color = !this.SEL0to2Color;

                this.SEL0to2CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].gain2Readvalue = tmplist[i].gain2value;
                    this.datacopySELList_[i].ValueChange2 = false;
                }
            }

            if (this.SEL0to3Color)
            {
                this.SEL0to3Color = !this.SEL0to3Color;

                this.SEL0to3CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].gain3Readvalue = tmplist[i].gain3value;
                    this.datacopySELList_[i].ValueChange3 = false;
                }
            }

            if (this.SEL0to4Color)
            {
                this.SEL0to4Color = !this.SEL0to4Color;

                this.SEL0to4CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].sel_4Readvalue = tmplist[i].sel_4value;
                    this.datacopySELList_[i].ValueChange4 = false;
                }
            }

            if (this.SEL0to5Color)
            {
                this.SEL0to5Color = !this.SEL0to5Color;

                this.SEL0to5CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].sel_5Readvalue = tmplist[i].sel_5value;
                    this.datacopySELList_[i].ValueChange5 = false;
                }
            }

            if (this.SEL0to6Color)
            {
                this.SEL0to6Color = !this.SEL0to6Color;

                this.SEL0to6CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].sel_6Readvalue = tmplist[i].sel_6value;
                    this.datacopySELList_[i].ValueChange6 = false;
                }
            }

            if (this.SEL0to7Color)
            {
                this.SEL0to7Color = !this.SEL0to7Color;

                this.SEL0to7CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopySELList_[i].sel_7Readvalue = tmplist[i].sel_7value;
                    this.datacopySELList_[i].ValueChange7 = false;
                }
            }

            // With every written column now matching its read value, the write command stays
            // disabled and uncolored until a new edit enables it.
            this.WriteSELEnable = false;
            this.WriteSELCommandColor = false;

            // Swaps the rebuilt collection in as the list the view works with.
            datacopySELList = datacopySELList_;
        }

        /// <summary>
        /// Write PLSNET data copy value
        /// </summary>
        private void WritePLSNET()
        {
            // Same sequence as WriteSEL, applied to the PLSNET grid, its read list and its own set
            // of color and enable flags.
            NiEATlog = "WritePLSNET";

            // check serial number
            if (!CheckSerialNum())
            {
                return;
            }

            // selflag is again left at true, so the PLSNET rows are encoded with all seven
            // columns, just like SEL.
            if (!WritedataCopy(datacopyPLSNETList, DatacopyReadPLSNETDatas))
            {
                return;
            }

            // Rebuilds the collection from the same row objects, so the column loops below can
            // read tmplist[i] and write datacopyPLSNETList_[i] on a shared row.
            var tmplist = datacopyPLSNETList;

            this.datacopyPLSNETList_ = null;

            this.datacopyPLSNETList_ = new ObservableCollection<DataCopydataset>();

            var lisCoount = tmplist.Count();

            for (int i = 0; i < lisCoount; i++)
            {
                this.datacopyPLSNETList_.Add(tmplist[i]);
            }

            // For each highlighted column, the flag is cleared, copy is disabled and the read
            // value is set to the value just written, columns 4 to 7 using the sel fields.
            if (this.PLSNET0to1Color)
            {
                this.PLSNET0to1Color = !this.PLSNET0to1Color;

                this.PLSNET0to1CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].gain1Readvalue = tmplist[i].gain1value;
                    this.datacopyPLSNETList_[i].ValueChange1 = false;
                }
            }

            if (this.PLSNET0to2Color)
            {
                this.PLSNET0to2Color = !this.PLSNET0to2Color;

                this.PLSNET0to2CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].gain2Readvalue = tmplist[i].gain2value;
                    this.datacopyPLSNETList_[i].ValueChange2 = false;
                }
            }

            if (this.PLSNET0to3Color)
            {
                this.PLSNET0to3Color = !this.PLSNET0to3Color;

                this.PLSNET0to3CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].gain3Readvalue = tmplist[i].gain3value;
                    this.datacopyPLSNETList_[i].ValueChange3 = false;
                }
            }

            if (this.PLSNET0to4Color)
            {
                this.PLSNET0to4Color = !this.PLSNET0to4Color;

                this.PLSNET0to4CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].sel_4Readvalue = tmplist[i].sel_4value;
                    this.datacopyPLSNETList_[i].ValueChange4 = false;
                }
            }

            if (this.PLSNET0to5Color)
            {
                this.PLSNET0to5Color = !this.PLSNET0to5Color;

                this.PLSNET0to5CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].sel_5Readvalue = tmplist[i].sel_5value;
                    this.datacopyPLSNETList_[i].ValueChange5 = false;
                }
            }

            if (this.PLSNET0to6Color)
            {
                this.PLSNET0to6Color = !this.PLSNET0to6Color;

                this.PLSNET0to6CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].sel_6Readvalue = tmplist[i].sel_6value;
                    this.datacopyPLSNETList_[i].ValueChange6 = false;
                }
            }

            if (this.PLSNET0to7Color)
            {
                this.PLSNET0to7Color = !this.PLSNET0to7Color;

                this.PLSNET0to7CopyEnable = false;

                for (int i = 0; i < lisCoount; i++)
                {
                    this.datacopyPLSNETList_[i].sel_7Readvalue = tmplist[i].sel_7value;
                    this.datacopyPLSNETList_[i].ValueChange7 = false;
                }
            }

            // Disables the PLSNET write command only after a successful write; the early returns
            // above leave it enabled.
            this.WritePLSNETEnable = false;
            this.WritePLSNETCommandColor = false;

            // Publishes the rebuilt PLSNET collection.
            datacopyPLSNETList = datacopyPLSNETList_;
        }

        /// <summary>
        /// Write to USB in data copy
        /// </summary>
        /// <param name="tmpl">List data</param>
        /// <param name="ReadList">Value read from USB</param>
        /// <param name="selflag">SEL flag</param>
        /// <returns>true usb write success, false usb write failure</returns>
        private bool WritedataCopy(ObservableCollection<DataCopydataset> tmpl, List<int[]> ReadList, bool selflag = true)
        {
            // Receives one integer per column per device entry, in grid order. The USB loop pairs
            // it by index with ReadList, so ReadList must list the same entries in the same order.
            List<int> _writelist = new List<int>();

            // The index is advanced inside the body because a packed device can use several rows
            // in one pass.
            for (int i = 0; i < tmpl.Count;)
            {
                // bit count not specified
                if (tmpl[i].start_pos == null)
                {
                    // selection item not selected
                    if (tmpl[i].candidate == null)
                    {
                        // A row without start_pos gives one value per column. Its text is parsed
                        // as an integer after removing every '.', so "12.5" is written as 125.
                        _writelist.Add(int.Parse(tmpl[i].gain1value.Replace(".", "")));
                        _writelist.Add(int.Parse(tmpl[i].gain2value.Replace(".", "")));
                        _writelist.Add(int.Parse(tmpl[i].gain3value.Replace(".", "")));

                        // With selflag false only the three gain columns are emitted per row,
                        // which changes how many entries line up against ReadList.
                        if (selflag)
                        {
                            _writelist.Add(int.Parse(tmpl[i].sel_4value.Replace(".", "")));
                            _writelist.Add(int.Parse(tmpl[i].sel_5value.Replace(".", "")));
                            _writelist.Add(int.Parse(tmpl[i].sel_6value.Replace(".", "")));
                            _writelist.Add(int.Parse(tmpl[i].sel_7value.Replace(".", "")));
                        }
                    }
                    else
                    {
                        // With a candidate list the value written is the position of the cell text
                        // in the '|' separated list. For example, candidate "A|B|C" with cell "B"
                        // gives 1, and text not in the list gives -1.
                        _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain1value));
                        _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain2value));
                        _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain3value));

                        if (selflag)
                        {
                            _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_4value));
                            _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_5value));
                            _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_6value));
                            _writelist.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_7value));
                        }
                    }

                    // A plain row uses exactly one list entry per column, so it moves to the next
                    // row at once.
                    i++;
                    continue;
                }

                // initialization
                int v1 = 0, v2 = 0, v3 = 0, v4 = 0, v5 = 0, v6 = 0, v7 = 0;

                // Consecutive rows with start_pos that share a device_no are summed into one value
                // per column; the loop stops when the device number changes or the rows run out.
                while (true)
                {
                    // Weights the row by the decimal digit position in start_pos, for example "1"
                    // gives 1 and "3" gives 100. Rows of one device at positions 1 and 2 with
                    // values "2" and "3" sum to 2 + 30 = 32. Parse errors here happen outside the
                    // try below and pass to the caller.
                    int posscale = (int)Math.Pow(10, int.Parse(tmpl[i].start_pos) - 1);

                    // candidate not specified
                    if (tmpl[i].candidate == null)
                    {
                        v1 += int.Parse(tmpl[i].gain1value.Replace(".", "")) * posscale;
                        v2 += int.Parse(tmpl[i].gain2value.Replace(".", "")) * posscale;
                        v3 += int.Parse(tmpl[i].gain3value.Replace(".", "")) * posscale;

                        if (selflag)
                        {
                            v4 += int.Parse(tmpl[i].sel_4value.Replace(".", "")) * posscale;
                            v5 += int.Parse(tmpl[i].sel_5value.Replace(".", "")) * posscale;
                            v6 += int.Parse(tmpl[i].sel_6value.Replace(".", "")) * posscale;
                            v7 += int.Parse(tmpl[i].sel_7value.Replace(".", "")) * posscale;
                        }
                    }
                    else
                    {
                        v1 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain1value) * posscale;
                        v2 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain2value) * posscale;
                        v3 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gain3value) * posscale;

                        if (selflag)
                        {
                            v4 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_4value) * posscale;
                            v5 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_5value) * posscale;
                            v6 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_6value) * posscale;
                            v7 += Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].sel_7value) * posscale;
                        }
                    }

                    // The device number is taken before the index moves, so it can be compared
                    // with the next row.
                    string devicetmep = tmpl[i].device_no;
                    // Moving to the next row happens here. If that row has the same device_no, the
                    // loop adds it to the same sums, so that row must also have a start_pos.
                    if (++i != tmpl.Count)
                    {
                        // A different device number closes the current group: its sums are emitted
                        // and the outer loop starts fresh at the row i now points to.
                        if (devicetmep != tmpl[i].device_no)
                        {
                            _writelist.Add(v1);
                            _writelist.Add(v2);
                            _writelist.Add(v3);

                            if (selflag)
                            {
                                _writelist.Add(v4);
                                _writelist.Add(v5);
                                _writelist.Add(v6);
                                _writelist.Add(v7);
                            }
                            break;
                        }
                    }
                    else
                    {
                        // The last row also closes its group, otherwise the final packed device
                        // would never be written.
                        _writelist.Add(v1);
                        _writelist.Add(v2);
                        _writelist.Add(v3);

                        if (selflag)
                        {
                            _writelist.Add(v4);
                            _writelist.Add(v5);
                            _writelist.Add(v6);
                            _writelist.Add(v7);
                        }

                        break;
                    }
                }
            }

            // write usb
            try
            {
                // Writes only values that differ from the first element of the matching read
                // entry, passing that entry's second element as the target. A ReadList shorter
                // than _writelist throws here and ends up in the catch below.
                for (int i = 0; i < _writelist.Count; i++)
                {
                    if (ReadList[i][0] != _writelist[i])
                    {
                        usb.WriteLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, ReadList[i][1], _writelist[i]);
                    }
                }
            }
            catch
            {
                // Any exception ends the loop and is reported as a USB open error. Entries written
                // before the failing one are not rolled back.
                NiEATlog = "WritedataCopy USBError";
                this.ShowTaskModalMessage(this.USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Overwrites the log entry only when the write loop completed.
            NiEATlog = "WritedataCopy";
            return true;
        }

        /// <summary>
        /// Initialize main flags
        /// </summary>
        private void MainSelectInit()
        {
            // Returns the wizard to its opening state: start is enabled, the adjustment, data-copy
            // and parameter-difference views are hidden, and every yes/no radio pair is cleared.
            this.StartbuttonEnable = true;
            this.WroteParameters = false;
            this.AdjustGraphVisibility = false;
            this.DataCopyVisibility = false;
            this.ParadiffVisibility = false;
            SpecialParaYes = false;
            SpecialParaNo = false;
            PulseInputYes = false;
            PulseInputNo = false;
            PulseOutputYes = false;
            PulseOutputNo = false;
            
            // Resets the read and update markers and the wrote markers, so the next page starts as
            // if nothing had been read or written yet.
            firstread = true;
            startupdateflag = false;
            graphupdateflag = false;
            StartUpdateColor = false;
            GraphUpdateColor = false;
            SpecialParaWrote = false;
            WroteParameterName = false;

            // Gain
            this.WriteGainEnable = false;
            // All three write commands start disabled and uncolored until an edit on their page
            // turns them on again.
            this.WriteGainCommandColor = false;

            // SEL
            this.WriteSELEnable = false;
            this.WriteSELCommandColor = false;

            // PLSNET
            this.WritePLSNETEnable = false;
            this.WritePLSNETCommandColor = false;
        }

        /// <summary>
        /// Network change initialization
        /// </summary>
        private void NetworkchangeInit()
        {
            // Clears the completion flag and the sequence text shown for the network change step.
            this.Netwokchangedone = false;
            this.NetChangeseqText = "";
        }

        /// <summary>
        /// Initialize variables each time the item is selected
        /// </summary>
        /// <returns>true is success, false is failure</returns>
        private bool SpecialParameterInit()
        {
            // Progress is reset before the reads, so it is already zero even when the USB read
            // fails.
            SpecialProgress = 0;
            try
            {
                // P164 is read from the SYSTEM device type, while L001 and L002 are read from
                // USER.
                ReadP164 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P164Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadL001 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.USER, L001Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadL002 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.USER, L002Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
            }
            catch
            { 
                // Unlike WritedataCopy, no dialog is shown here; the caller only gets false and
                // the log entry.
                NiEATlog = "SpecialParameterInit USBError";
                return false;
            }

            // Next stays disabled until one of the yes/no options is chosen; if one is already
            // set, the button is left as it is.
            if (!SpecialParaYes && !SpecialParaNo)
            {
                this.NextbuttonEnable = false;
            }

            return true;
        }

        /// <summary>
        /// Initialization of variables each time an item of equipment constant selection is selected
        /// </summary>
        /// <returns>true is success, false is failure</returns>
        private bool UnitSettingInit()
        {
            // read setting value from USB
            try
            {
                // All six parameters are read inside one try, so a failure on any read returns
                // false before any display value is derived.
                ReadP161 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P161Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP162 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P162Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP163 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P163Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP164 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P164Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP165 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P165Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP166 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P166Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);

                // A stored numerator or denominator of 0 is shown as 1 in the text boxes.
                if (ReadP162 == 0)
                {
                    ReadP162 = 1;
                }
                if (ReadP163 == 0)
                {
                    ReadP163 = 1;
                }
                this.numeratorTextBox = ReadP162.ToString();
                this.denominatorTextBox = ReadP163.ToString();                
            }
            catch
            {
                NiEATlog = "UnitSettingInit USBError";
                return false;
            }

            // The value that GetSpecifiedDigitValue returns for position 1 of P161 picks the motor
            // direction: 0 sets CCW and anything else sets CW. Only the chosen flag is set; the
            // other is not cleared here.
            if (GetSpecifiedDigitValue(ReadP161, 1, 1) == 0)
            {
                UnitMotorCCWYes = true;
            }
            else
            {
                UnitMotorCWYes = true;
            }

            // Determine unit selection radio button
            this.UnitMoveUnitIndex = (Settingselectnum)GetSpecifiedDigitValue(ReadP161, 2, 2);

            // The decimal count from position 3 of P161 sets the scale. For example, 2 gives
            // potint_pul 100 and CommandUnit 0.01.
            int decimal_point_num = (int)GetSpecifiedDigitValue(ReadP161, 3, 3);
            this.UnitDecimalpointIndex = (Settingdecimalnum)decimal_point_num;
            int potint_pul = (int)Math.Pow(10, decimal_point_num);
            this.CommandUnit = 1 / (double)potint_pul;

            // SET VALUE DISPLAY
            var tmpstring = "f" + Math.Abs(Math.Log10(this.CommandUnit));
            this.machinemoveTextBox = ((double)ReadP164 / potint_pul).ToString(tmpstring);
            this.positionrangeTextBox = ((double)ReadP165 / potint_pul).ToString(tmpstring);
            this.positionrangeswitchTextBox = ((double)ReadP166 / potint_pul).ToString(tmpstring);

            // DETAIL/SIMPLE
            try
            {
                // P003 decides the layout: 1 selects the detailed view and any other value selects
                // the simple view. A failure here also returns false, after the text boxes were
                // already filled.
                var dataspec = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P003Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                if (dataspec == 1)
                {
                    this.UnitSelectdetail = true;
                }
                else
                {
                    this.UnitSelectSimple = true;
                }
            }
            catch
            {
                NiEATlog = "UnitSettingInit USBError";
                return false;
            }
            // Only a DISC motor in simple mode with move unit two checks indexing. It is enabled
            // when P165 equals 360 scaled by the decimal count, for example 3600 with one decimal.
            if (MotorType == "DISC")
            {
                if (UnitSelectSimple == true && UnitMoveUnitIndex == Settingselectnum.two)
                {
                    int pol60 = 360 * potint_pul;
                    if (ReadP165 == pol60)
                    {
                        this.UnitINDXEnableYes = true;
                    }
                    else
                    {
                        this.UnitINDXEnableYes = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// HB/HD/HEInitialization of variables for each item of equipment constant selection
        /// </summary>
        /// <returns>true is success, false is failure</returns>
        private bool UnitSettingHB_HD_HEInit()
        {
            // Stays empty if SwitchType matches none of the cases, so the explanation text is then
            // formatted with an empty name.
            var unitnetwork = "";

            // read value from USB
            try
            {
                ReadP060 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P060Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP061 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P061Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP161 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P161Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
                ReadP164 = this.usb.ReadLongData(Application.Usb.Usb.DeviceTypes.SYSTEM, P164Devicenum, Application.Usb.Usb.AccessModeCheck.NORMAL);
            }
            catch
            {
                NiEATlog = "UnitSettingHB_HD_HEInit USBError";
                return false;
            }

            // The switch type picks the localized network name and which row is shown at height
            // 45. HB shows the HB row, while HD and HE both show the HD/HE row. Any other type
            // shows an error dialog but the method still continues.
            switch (SwitchType)
            {
                case "HB":
                    unitnetwork = LanguageXmlSettings.getValue("settings.xxmci_function_HB");
                    NetworkHBHeight = 45;
                    NetworkHDHEHeight = 0;
                    break;
                case "HD":
                    unitnetwork = LanguageXmlSettings.getValue("settings.xxmci_function_HD");
                    NetworkHBHeight = 0;
                    NetworkHDHEHeight = 45;
                    break;
                case "HE":
                    unitnetwork = LanguageXmlSettings.getValue("settings.xxmci_function_HE");
                    NetworkHBHeight = 0;
                    NetworkHDHEHeight = 45;
                    break;
                default:
                    this.ShowTaskModalMessage("Unexpected Error", VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;
            }

            if (GetSpecifiedDigitValue(ReadP161, 1, 1) == 0)
            {
                UnitMotorCCWYes = true;
            }
            else
            {
                UnitMotorCWYes = true;
            }

            // SET MESSAGE
            this.UnitAboutNetworkTextbox = string.Format(WIZARD_EXPLAIN_NETWORK, unitnetwork);

            // Only these P060 values show the absolute encoder option. Any other value hides it
            // and also collapses the HD/HE row, overriding the height the switch just set.
            if (ReadP060 == 10 || ReadP060 == 13 || ReadP060 == 18 || ReadP060 == 16)
            {
                this.UnitABSEncoderVisible = true;
            }
            else
            {
                UnitABSEncoderVisible = false;
                NetworkHDHEHeight = 0;
            }

            this.UnitSettingEncoderTextbox = string.Format(WIZARD_CURRENTPULSE, ReadP061);

            // WASET PULSE
            int temppulse = 2;
            int potintpul = 0;
            // Finds the smallest power of two that is at least P061, starting at 2. For example,
            // 1000 gives 1024 after 9 doublings, and a P061 of 2 or less keeps 2.
            while (true)
            {
                if (temppulse >= ReadP061)
                {
                    break;
                }
                temppulse = temppulse * 2;
                potintpul++;
            }

            // HB keeps the stored P164. A value of 0 or 4194304 is shown as the real pulse 4194304
            // on white, while any other value is shown as machine movement on orange.
            if (SwitchType == "HB")
            {
                // PULSE WRITE
                UnitWriteP164 = ReadP164;

                if (ReadP164 == 0 || ReadP164 == 4194304)
                {
                    this.UnitMachineMoveTextbox = string.Format(WIZARD_REALPULSE, 4194304);
                    this.UnitMachineMoveColor = new SolidColorBrush(Colors.White);
                }
                else
                {
                    this.UnitMachineMoveTextbox = string.Format(WIZARD_MACHINE_MOVE, ReadP164);
                    this.UnitMachineMoveColor = new SolidColorBrush(Colors.Orange);
                }
            }
            else
            {
                // Other switch types propose the rounded-up power of two from the loop above as
                // the P164 value to write.
                this.UnitWriteP164 = temppulse;
                this.UnitMachineMoveTextbox = string.Format(WIZARD_REALPULSE, UnitWriteP164);
            }

            return true;
        }

        #endregion
    }
}
