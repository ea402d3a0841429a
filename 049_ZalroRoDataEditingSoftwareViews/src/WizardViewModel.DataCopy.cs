/*
 * Lets the user copy the column 0 values of the SEL and PLSNET data-copy tables into any of
 * columns 1 to 7, and undo each copy. It also commits pending gain copies after a successful
 * write. Each column has a toggle handler that copies or undoes depending on a per-column Copied
 * flag, and keeps a per-column Color flag in step with it. Shared copy and undo routines rebuild
 * the table's collection from the same row objects, set or clear the per-column ValueChange flags,
 * and switch the write button's enabled and highlighted state. Columns 1 to 3 use gain fields and
 * columns 4 to 7 use sel_ fields, each with a matching Readvalue field that an undo restores.
 * After a write succeeds, WriteGain makes the written gain values the new Readvalue baseline and
 * clears the copy state for gain columns 1 to 3.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph;
using ZalroRo.Application.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Common.Config;

namespace ZalroRo.DataEditingSoftware.Views
{
    public partial class WizardViewModel : ViewModelBase
    {
        #region datacopy用（データコピー）

            #region ゲイン
            #endregion

            #region SEL
        /// <summary>
        /// Toggles the column 0 to 7 copy for the SEL table. SEL0to7Copied decides the branch: the
        /// first call copies and highlights the column, the next call clears the highlight and
        /// undoes, and the calls keep alternating.
        /// </summary>
        private void SELDataCopy7()
        {
            if (SEL0to7Copied == false)
            {
                // The copy runs before the Color flag is set, so SELDataCopy always enables
                // writing regardless of which other columns are highlighted.
                SELDataCopy(7);

                SEL0to7Color = true;

            }
            else
            {
                // The Color flag is cleared before the undo runs because SELDataUndoCopy turns
                // writing off only when all seven SEL Color flags are already false. With these
                // two steps swapped, undoing the last pending copy would leave the write button
                // enabled.
                SEL0to7Color = false;

                SELDataUndoCopy(7);
            }

            // Flipped after either branch, so the flag always records the action just taken and
            // the next call takes the other branch.
            SEL0to7Copied = !SEL0to7Copied;
        }
        /// <summary>
        /// Copies each row's gain0value into the column chosen by select and marks that column's
        /// ValueChange flag only on rows whose value actually changed. Values 1 to 3 target
        /// gain1value to gain3value, and 4 to 7 target sel_4value to sel_7value.
        /// </summary>
        private void SELDataCopy(int select)
        {
            // Records the action name, for example "SELDataCopyTo7" when select is 7.
            NiEATlog = "SELDataCopyTo" + select.ToString();
            // The current collection is kept in a local so its rows can still be read after the
            // field is set to null on the next line.
            ObservableCollection<DataCopydataset> datacopysel = datacopySELList;
            datacopySELList = null;
            // The new collection is filled with the same row objects, so the assignments below
            // change those rows in place. If select is outside 1 to 7, no case runs and the table
            // ends up as an empty collection.
            datacopySELList_ = new ObservableCollection<DataCopydataset>();

            // The seven cases differ only in the target value field and the ValueChange flag they
            // touch.
            switch (select)
            {
                case 1:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        // For example, if gain0value is 12 and gain1value is 8, gain1value becomes
                        // 12 and ValueChange1 is set true. If both are already 12, nothing is
                        // assigned and ValueChange1 is set false.
                        if (datacopySELList_[i].gain1value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].gain1value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange1 = true;
                        }
                        else
                        {
                            // Equal rows are reset explicitly, so a flag left true by an earlier
                            // copy is cleared once the values match.
                            datacopySELList_[i].ValueChange1 = false;
                        }
                    }
                    break;

                case 2:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].gain2value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].gain2value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange2 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange2 = false;
                        }
                    }
                    break;

                case 3:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].gain3value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].gain3value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange3 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange3 = false;
                        }
                    }
                    break;

                case 4:
                    // From column 4 on, the target is the sel_ field rather than a gain field, but
                    // the source is still gain0value.
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].sel_4value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].sel_4value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange4 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange4 = false;
                        }
                    }
                    break;

                case 5:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].sel_5value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].sel_5value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange5 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange5 = false;
                        }
                    }
                    break;

                case 6:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].sel_6value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].sel_6value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange6 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange6 = false;
                        }
                    }
                    break;

                case 7:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        if (datacopySELList_[i].sel_7value != datacopysel[i].gain0value)
                        {
                            datacopySELList_[i].sel_7value = datacopysel[i].gain0value;
                            datacopySELList_[i].ValueChange7 = true;
                        }
                        else
                        {
                            datacopySELList_[i].ValueChange7 = false;
                        }
                    }
                    break;
            }
            // The rebuilt collection is assigned only after the loop, so the field stays null
            // while the rows are rebuilt.
            datacopySELList = datacopySELList_;

            // Any copy makes the write action available, even when no row changed value.
            WriteSELEnable = true;

            // The write button is highlighted only while the USB connection is open. When it is
            // closed, writing is still enabled but not highlighted.
            if (usb.IsOpen)
            {
                WriteSELCommandColor = true;
            }
        }
        /// <summary>
        /// Reverts the chosen column on every row to the value in its matching Readvalue field and
        /// clears that column's ValueChange flag. The same 1 to 3 gain and 4 to 7 sel_ split as the
        /// copy applies.
        /// </summary>
        private void SELDataUndoCopy(int select)
        {
            // Records the action name, for example "SELDataUndoCopyTo3" when select is 3.
            NiEATlog = "SELDataUndoCopyTo" + select.ToString();
            ObservableCollection<DataCopydataset> datacopysel = datacopySELList;
            datacopySELList = null;
            // Rebuilt from the same row objects as in the copy. A select outside 1 to 7 again
            // leaves the table as an empty collection.
            datacopySELList_ = new ObservableCollection<DataCopydataset>();

            switch (select)
            {
                case 1:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        // Every row is reset, not just the rows the copy changed, so the whole
                        // column returns to its Readvalue whatever it currently holds.
                        datacopySELList_[i].gain1value = datacopysel[i].gain1Readvalue;
                        datacopySELList_[i].ValueChange1 = false;
                    }
                    break;

                case 2:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].gain2value = datacopysel[i].gain2Readvalue;
                        datacopySELList_[i].ValueChange2 = false;
                    }
                    break;

                case 3:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].gain3value = datacopysel[i].gain3Readvalue;
                        datacopySELList_[i].ValueChange3 = false;
                    }
                    break;

                case 4:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].sel_4value = datacopysel[i].sel_4Readvalue;
                        datacopySELList_[i].ValueChange4 = false;
                    }
                    break;

                case 5:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].sel_5value = datacopysel[i].sel_5Readvalue;
                        datacopySELList_[i].ValueChange5 = false;
                    }
                    break;

                case 6:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].sel_6value = datacopysel[i].sel_6Readvalue;
                        datacopySELList_[i].ValueChange6 = false;
                    }
                    break;

                case 7:
                    for (int i = 0; i < datacopysel.Count(); i++)
                    {
                        datacopySELList_.Add(datacopysel[i]);
                        datacopySELList_[i].sel_7value = datacopysel[i].sel_7Readvalue;
                        datacopySELList_[i].ValueChange7 = false;
                    }
                    break;
            }
            // Reassigned only after all rows have been restored.
            datacopySELList = datacopySELList_;

            // Writing stays enabled while any other column still shows a copy. Writing and its
            // highlight are switched off only when all seven Color flags are false, which is why
            // each toggle handler clears its own flag before calling here.
            if (SEL0to1Color == false && SEL0to2Color == false &&SEL0to3Color == false && SEL0to4Color == false && SEL0to5Color == false && SEL0to6Color == false && SEL0to7Color == false)
            {
                WriteSELEnable = false;
                WriteSELCommandColor = false;
            }
        }
        #endregion

            #region PLSNET
        // データコピーPLSNET0→1～7
        public ICommand PLSNET0to1CopyCommand
        {
            get
            {
                // The command is created on first access and cached in PLSNETCopyCommand1_, so
                // every read of the property returns the same object bound to PLSNETDataCopy1.
                return this.PLSNETCopyCommand1_ ?? (this.PLSNETCopyCommand1_ = new DelegateCommand(PLSNETDataCopy1));
            }
        }

        /// <summary>
        /// Columns 2 to 7 follow the same lazy pattern, each with its own cache field and toggle
        /// handler.
        /// </summary>
        public ICommand PLSNET0to2CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand2_ ?? (this.PLSNETCopyCommand2_ = new DelegateCommand(PLSNETDataCopy2));
            }
        }

        public ICommand PLSNET0to3CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand3_ ?? (this.PLSNETCopyCommand3_ = new DelegateCommand(PLSNETDataCopy3));
            }
        }

        public ICommand PLSNET0to4CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand4_ ?? (this.PLSNETCopyCommand4_ = new DelegateCommand(PLSNETDataCopy4));
            }
        }

        public ICommand PLSNET0to5CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand5_ ?? (this.PLSNETCopyCommand5_ = new DelegateCommand(PLSNETDataCopy5));
            }
        }

        public ICommand PLSNET0to6CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand6_ ?? (this.PLSNETCopyCommand6_ = new DelegateCommand(PLSNETDataCopy6));
            }
        }

        public ICommand PLSNET0to7CopyCommand
        {
            get
            {
                return this.PLSNETCopyCommand7_ ?? (this.PLSNETCopyCommand7_ = new DelegateCommand(PLSNETDataCopy7));
            }
        }

        /// <summary>
        /// Toggles the column 0 to 1 copy for the PLSNET table, keyed on PLSNET0to1Copied. The
        /// handlers for columns 2 to 7 below repeat this for their own column flags.
        /// </summary>
        private void PLSNETDataCopy1()
        {
            if (PLSNET0to1Copied == false)
            {
                PLSNETDataCopy(1);

                PLSNET0to1Color = true;

            }
            else
            {
                // The Color flag is cleared before the undo so PLSNETDataUndoCopy can tell whether
                // any PLSNET column still shows a copy.
                PLSNET0to1Color = false;

                PLSNETDataUndoCopy(1);
            }

            // The flip follows both branches, so this flag and PLSNET0to1Color stay true together
            // after a copy and false together after an undo.
            PLSNET0to1Copied = !PLSNET0to1Copied;
        }

        private void PLSNETDataCopy2()
        {
            if (PLSNET0to2Copied == false)
            {
                PLSNETDataCopy(2);

                PLSNET0to2Color = true;

            }
            else
            {
                // As for column 1, the flag must be false before the undo checks all seven flags.
                PLSNET0to2Color = false;

                PLSNETDataUndoCopy(2);
            }

            PLSNET0to2Copied = !PLSNET0to2Copied;
        }

        private void PLSNETDataCopy3()
        {
            if (PLSNET0to3Copied == false)
            {
                PLSNETDataCopy(3);

                PLSNET0to3Color = true;

            }
            else
            {
                // Same order as the other columns: clear the highlight, then undo.
                PLSNET0to3Color = false;

                PLSNETDataUndoCopy(3);
            }

            PLSNET0to3Copied = !PLSNET0to3Copied;
        }

        private void PLSNETDataCopy4()
        {
            if (PLSNET0to4Copied == false)
            {
                PLSNETDataCopy(4);

                PLSNET0to4Color = true;

            }
            else
            {
                // Clearing first lets the undo turn writing off when this was the last pending
                // PLSNET copy.
                PLSNET0to4Color = false;

                PLSNETDataUndoCopy(4);
            }

            PLSNET0to4Copied = !PLSNET0to4Copied;
        }

        private void PLSNETDataCopy5()
        {
            if (PLSNET0to5Copied == false)
            {
                PLSNETDataCopy(5);

                PLSNET0to5Color = true;

            }
            else
            {
                // The highlight is cleared before the undo for the same seven-flag check.
                PLSNET0to5Color = false;

                PLSNETDataUndoCopy(5);
            }

            PLSNET0to5Copied = !PLSNET0to5Copied;
        }

        private void PLSNETDataCopy6()
        {
            if (PLSNET0to6Copied == false)
            {
                PLSNETDataCopy(6);

                PLSNET0to6Color = true;

            }
            else
            {
                // Same ordering requirement as the other PLSNET toggles.
                PLSNET0to6Color = false;

                PLSNETDataUndoCopy(6);
            }

            PLSNET0to6Copied = !PLSNET0to6Copied;
        }

        private void PLSNETDataCopy7()
        {
            if (PLSNET0to7Copied == false)
            {
                PLSNETDataCopy(7);

                PLSNET0to7Color = true;

            }
            else
            {
                // Cleared first so that undoing column 7 as the final copy also disables writing.
                PLSNET0to7Color = false;

                PLSNETDataUndoCopy(7);
            }

            PLSNET0to7Copied = !PLSNET0to7Copied;
        }

        /// <summary>
        /// Applies the SEL copy logic to the PLSNET table and its own write flags. For each row,
        /// gain0value goes into the column chosen by select, and that column's ValueChange flag is
        /// set only where the value differed.
        /// </summary>
        private void PLSNETDataCopy(int select)
        {
            // Records the action name, for example "PLSNETDataCopyTo4" when select is 4.
            NiEATlog = "PLSNETDataCopyTo" + select.ToString();
            ObservableCollection<DataCopydataset> datacopyPLSNET = datacopyPLSNETList;
            datacopyPLSNETList = null;
            // The same row objects go into the new collection. If select matches no case, the
            // PLSNET table ends up as an empty collection.
            datacopyPLSNETList_ = new ObservableCollection<DataCopydataset>();

            switch (select)
            {
                case 1:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        // For example, if gain0value is 5 and gain1value is 3, gain1value becomes
                        // 5 and ValueChange1 is set true. Equal values leave the field alone and
                        // set the flag false.
                        if (datacopyPLSNETList_[i].gain1value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].gain1value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange1 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange1 = false;
                        }
                    }
                    break;

                case 2:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        if (datacopyPLSNETList_[i].gain2value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].gain2value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange2 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange2 = false;
                        }
                    }
                    break;

                case 3:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        if (datacopyPLSNETList_[i].gain3value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].gain3value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange3 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange3 = false;
                        }
                    }
                    break;

                case 4:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        // Columns 4 to 7 write the sel_ fields, still taking gain0value as the
                        // source.
                        if (datacopyPLSNETList_[i].sel_4value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].sel_4value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange4 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange4 = false;
                        }
                    }
                    break;

                case 5:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        if (datacopyPLSNETList_[i].sel_5value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].sel_5value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange5 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange5 = false;
                        }
                    }
                    break;

                case 6:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        if (datacopyPLSNETList_[i].sel_6value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].sel_6value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange6 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange6 = false;
                        }
                    }
                    break;

                case 7:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        if (datacopyPLSNETList_[i].sel_7value != datacopyPLSNET[i].gain0value)
                        {
                            datacopyPLSNETList_[i].sel_7value = datacopyPLSNET[i].gain0value;
                            datacopyPLSNETList_[i].ValueChange7 = true;
                        }
                        else
                        {
                            datacopyPLSNETList_[i].ValueChange7 = false;
                        }
                    }
                    break;
            }
            // The field is null between the snapshot and this assignment.
            datacopyPLSNETList = datacopyPLSNETList_;

            // Enabled after any copy, even one that changed no row.
            WritePLSNETEnable = true;

            // The highlight depends on the USB connection being open at the time of the copy.
            if (usb.IsOpen)
            {
                WritePLSNETCommandColor = true;
            }

        }
        /// <summary>
        /// Restores the chosen PLSNET column on every row from its Readvalue field and clears its
        /// ValueChange flag. Writing is then turned off if no PLSNET column is still highlighted.
        /// </summary>
        private void PLSNETDataUndoCopy(int select)
        {
            // Records the action name, for example "PLSNETDataUndoCopyTo6" when select is 6.
            NiEATlog = "PLSNETDataUndoCopyTo" + select.ToString();
            ObservableCollection<DataCopydataset> datacopyPLSNET = datacopyPLSNETList;
            datacopyPLSNETList = null;
            datacopyPLSNETList_ = new ObservableCollection<DataCopydataset>();

            switch (select)
            {
                case 1:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        // The whole column goes back to its Readvalue, whether or not the copy
                        // changed a given row.
                        datacopyPLSNETList_[i].gain1value = datacopyPLSNET[i].gain1Readvalue;
                        datacopyPLSNETList_[i].ValueChange1 = false;
                    }
                    break;

                case 2:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].gain2value = datacopyPLSNET[i].gain2Readvalue;
                        datacopyPLSNETList_[i].ValueChange2 = false;
                    }
                    break;

                case 3:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].gain3value = datacopyPLSNET[i].gain3Readvalue;
                        datacopyPLSNETList_[i].ValueChange3 = false;
                    }
                    break;

                case 4:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].sel_4value = datacopyPLSNET[i].sel_4Readvalue;
                        datacopyPLSNETList_[i].ValueChange4 = false;
                    }
                    break;

                case 5:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].sel_5value = datacopyPLSNET[i].sel_5Readvalue;
                        datacopyPLSNETList_[i].ValueChange5 = false;
                    }
                    break;

                case 6:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].sel_6value = datacopyPLSNET[i].sel_6Readvalue;
                        datacopyPLSNETList_[i].ValueChange6 = false;
                    }
                    break;

                case 7:
                    for (int i = 0; i < datacopyPLSNET.Count(); i++)
                    {
                        datacopyPLSNETList_.Add(datacopyPLSNET[i]);
                        datacopyPLSNETList_[i].sel_7value = datacopyPLSNET[i].sel_7Readvalue;
                        datacopyPLSNETList_[i].ValueChange7 = false;
                    }
                    break;
            }
            datacopyPLSNETList = datacopyPLSNETList_;

            // Writing and its highlight stay on while any of the seven PLSNET Color flags is still
            // true.
            if (PLSNET0to1Color == false && PLSNET0to2Color == false && PLSNET0to3Color == false && PLSNET0to4Color == false && PLSNET0to5Color == false && PLSNET0to6Color == false && PLSNET0to7Color == false)
            {
                WritePLSNETEnable = false;
                WritePLSNETCommandColor = false;
            }
        }
        #endregion

        #region コマンド定義
        /// <summary>
        /// Created on first use and cached in WriteGainCommand_, following the same pattern as the
        /// copy commands.
        /// </summary>
        public ICommand WriteGainCommand
        {
            get
            {
                return this.WriteGainCommand_ ?? (this.WriteGainCommand_ = new DelegateCommand(WriteGain));
            }
        }
        /// <summary>
        /// Writes the gain table through WritedataCopy. Only if that succeeds does it make the
        /// written values the new undo baseline and clear the copy state for gain columns 1 to 3.
        /// </summary>
        private void WriteGain()
        {
            NiEATlog = "WriteGain";
            // Returns before any write when CheckSerialNum fails, leaving every value and flag
            // unchanged.
            if (!CheckSerialNum())
            {
                return;
            }
            // When WritedataCopy returns false, nothing below runs, so pending copies stay
            // highlighted and can still be undone against the old Readvalue.
            if (WritedataCopy(datacopyGainList, DatacopyReadGainDatas, false))
            {
                ObservableCollection<DataCopydataset> datacopyGain = datacopyGainList;
                datacopyGainList = null;
                // The rows are placed into a fresh collection of the same objects, so the
                // Readvalue updates below act on the rows themselves.
                datacopyGainList_ = new ObservableCollection<DataCopydataset>();
                for (int i = 0; i < datacopyGain.Count(); i++)
                {
                    datacopyGainList_.Add(datacopyGain[i]);
                }
                // Only columns still showing a copy are committed. For example, after copying 0 to
                // 2 alone, only Gain0to2Color is true, so only gain2Readvalue takes each row's
                // gain2value. A later undo of column 2 would then restore the written value rather
                // than the earlier read.
                if (Gain0to1Color)
                {
                    Gain0to1Color = !Gain0to1Color;
                    // Once its copy has been written, this column's copy button is disabled.
                    Gain0to1CopyEnable = false;
                    for (int i = 0; i < datacopyGain.Count(); i++)
                    {
                        // Storing the current value as Readvalue makes the written value the
                        // baseline for any later undo of this column.
                        datacopyGainList_[i].gain1Readvalue = datacopyGain[i].gain1value;
                        datacopyGainList_[i].ValueChange1 = false;
                    }
                }
                if (Gain0to2Color)
                {
                    Gain0to2Color = !Gain0to2Color;
                    Gain0to2CopyEnable = false;
                    for (int i = 0; i < datacopyGain.Count(); i++)
                    {
                        datacopyGainList_[i].gain2Readvalue = datacopyGain[i].gain2value;
                        datacopyGainList_[i].ValueChange2 = false;
                    }
                }
                if (Gain0to3Color)
                {
                    Gain0to3Color = !Gain0to3Color;
                    Gain0to3CopyEnable = false;
                    for (int i = 0; i < datacopyGain.Count(); i++)
                    {
                        datacopyGainList_[i].gain3Readvalue = datacopyGain[i].gain3value;
                        datacopyGainList_[i].ValueChange3 = false;
                    }
                }

                // With all highlighted columns committed, writing is switched off and
                // unhighlighted until the next copy.
                WriteGainEnable = false;
                WriteGainCommandColor = false;

                // The field is reassigned only after every committed column has been updated.
                datacopyGainList = datacopyGainList_;

            }
        }

        /// <summary>
        /// Created on first use and cached in WriteSELCommand_, bound to WriteSEL.
        /// </summary>
        public ICommand WriteSELCommand
        {
            get
            {
                return this.WriteSELCommand_ ?? (this.WriteSELCommand_ = new DelegateCommand(WriteSEL));
            }
        }

        /// <summary>
        /// Created on first use and cached in WritePLSNETCommand_, bound to WritePLSNET.
        /// </summary>
        public ICommand WritePLSNETCommand
        {
            get
            {
                return this.WritePLSNETCommand_ ?? (this.WritePLSNETCommand_ = new DelegateCommand(WritePLSNET));
            }
        }
        #endregion
        #endregion
    }
}
