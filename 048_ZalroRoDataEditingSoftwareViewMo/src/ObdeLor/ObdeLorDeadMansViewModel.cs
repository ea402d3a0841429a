/*
 * Shows a start position taken from the shared ObdeLorData next to a current position read from
 * device parameter 40. The user can keep the start, replace it with the current position, or
 * cancel. The constructor reads a unit digit from parameter 0x03B2, looks up its precision text
 * and turns it into the integer scale CommandUnitInv. UpdateStatus_Datas divides raw position
 * counts by that scale for display. Start and Current both set checkcontinue in ObdeLorData before
 * closing.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using static ZalroRo.Application.Usb.Usb;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public class ObdeLorDeadMansViewModel : ViewModelBase
    {
        private Usb usb;
        private ObdeLorData nd;
        private const DeviceTypes DDevicetype = DeviceTypes.Parameter;
        private const int SettingUnitDevicenum = 0x03B2;
        /// <summary>
        /// Third decimal digit from the right of parameter 0x03B2. It stays 0 when the device is
        /// not open, and the precision is then looked up for unit 0.
        /// </summary>
        private int commandUnit;
        /// <summary>
        /// Integer scale from CalcDoubleDivide(1, precision) that raw position counts are divided
        /// by. With precision 0.01 it is 100, so a raw 12345 shows as 123.45.
        /// </summary>
        private double CommandUnitInv;

        #region Properties
        private string StartPosTextBlock_ = "---";
        public string StartPosTextBlock
        {
            get
            {
                return StartPosTextBlock_;
            }

            set
            {
                StartPosTextBlock_ = value;
                RaisePropertyChanged(() => StartPosTextBlock);
            }
        }

        private string CurrentPosTextBlock_ = "---";
        public string CurrentPosTextBlock
        {
            get
            {
                return CurrentPosTextBlock_;
            }

            set
            {
                CurrentPosTextBlock_ = value;
                RaisePropertyChanged(() => CurrentPosTextBlock);
            }
        }

        private string distanceUnitTextBlock_ = "";
        public string distanceUnitTextBlock
        {
            get
            {
                return distanceUnitTextBlock_;
            }

            set
            {
                distanceUnitTextBlock_ = value;
                RaisePropertyChanged(() => distanceUnitTextBlock);
            }
        }


        #endregion

        public ObdeLorDeadMansViewModel()
        {
            usb = Usb.GetUsbObjet();
            nd = ObdeLorData.Instance;

            if (usb.IsOpen)
            {
                int DUnit = usb.ReadLongData(DeviceTypes.Parameter, SettingUnitDevicenum, AccessModeCheck.Normal);
                // Keeps only digit 3 of the value, so 1234 gives 2.
                commandUnit = GetSpecifiedDigitValue(DUnit, 3, 3);
            }

            string CommonPrecision;
            GlobalVariableSet.Instance.GetCommonPrecision(commandUnit, out CommonPrecision);
            // A failed parse leaves CommandPrecision at 0, for which CalcDoubleDivide returns 1,
            // so positions are then shown unscaled.
            double.TryParse(CommonPrecision, out double CommandPrecision);
            CommandUnitInv = CalcDoubleDivide((double)1, CommandPrecision);
        }


        #region ButtonClick
        private DelegateCommand ButtonLeftClickStartCommand_;
        public ICommand ButtonLeftClickStartCommand
        {
            get
            {
                if (ButtonLeftClickStartCommand_ == null)
                {
                    ButtonLeftClickStartCommand_ = new DelegateCommand(Start);
                }
                return ButtonLeftClickStartCommand_;
            }
        }

        /// <summary>
        /// Keeps the start position already stored in ObdeLorData and only marks the move to go
        /// ahead.
        /// </summary>
        public void Start()
        {
            nd.checkcontinue = true;
            CloseView();
        }

        private DelegateCommand ButtonLeftClickCurrentCommand_;
        public ICommand ButtonLeftClickCurrentCommand
        {
            get
            {
                if (ButtonLeftClickCurrentCommand_ == null)
                {
                    ButtonLeftClickCurrentCommand_ = new DelegateCommand(Current);
                }
                return ButtonLeftClickCurrentCommand_;
            }
        }

        /// <summary>
        /// Makes the displayed current position the new start, both here and in the shared
        /// ObdeLorData. It also stores the accumulated encoder pulse count, read from parameter 46,
        /// for that start.
        /// </summary>
        public void Current()
        {
            nd.checkcontinue = true;
            StartPosTextBlock = CurrentPosTextBlock;
            nd.StartPosTextBlock = CurrentPosTextBlock;
            nd.AccumEncoderPulse = usb.ReadLongData(DeviceTypes.Parameter, 46, AccessModeCheck.Normal);
            CloseView();
        }

        private DelegateCommand NoCommand_;
        public ICommand ButtonLeftClickNoCommand
        {
            get
            {
                if (NoCommand_ == null)
                {
                    NoCommand_ = new DelegateCommand(No);
                }
                return NoCommand_;
            }
        }

        /// <summary>
        /// Closes without setting checkcontinue, so ObdeLorData keeps whatever value it already
        /// had.
        /// </summary>
        public void No()
        {
            CloseView();
        }
        #endregion

        /// <summary>
        /// Refreshes the three display strings. If anything in the block throws, such as a device
        /// read, it returns false instead of propagating, and the strings not yet reached keep
        /// their earlier values.
        /// </summary>
        public bool UpdateStatus_Datas()
        {
            try
            {
                StartPosTextBlock = nd.StartPosTextBlock;
                distanceUnitTextBlock = nd.distanceUnitTextBlock;
                // The int read is divided by a double, so the fraction is kept: raw 12345 with
                // scale 100 shows 123.45.
                CurrentPosTextBlock = (usb.ReadLongData(DeviceTypes.Parameter, 40, AccessModeCheck.Normal) / CommandUnitInv).ToString();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the decimal digits from startPos to endPos as a new number, counting from 1 at
        /// the rightmost digit. When both are 0 the value is returned unchanged. For example, 98765
        /// with (2,4) picks 6, 7 and 8 and returns 876.
        /// </summary>
        public int GetSpecifiedDigitValue(int orgValue, int startPos, int endPos)
        {
            int df = 0;
            if (startPos == 0 && endPos == 0)
            {
                df = orgValue;
                return df;
            }

            for (int pos = 1; pos <= endPos; pos++)
            {
                int curVal = orgValue % 10;
                orgValue = orgValue / 10;
                if ((startPos <= pos) && (pos <= endPos))
                {
                    df = df + curVal * (int)System.Math.Pow(10, (double)(pos - startPos));
                }
            }
            return df;
        }

        /// <summary>
        /// Multiplies tmpDoubleVal by 10 once for each step needed to bring unit from below 1 up to
        /// at least 1, then rounds half up to int. For (1, 0.01) there are two steps, giving 100
        /// and then 100.5, and it returns 100. For unit 0, negative, or 1 and above there is no
        /// step, and it returns the rounded tmpDoubleVal.
        /// </summary>
        private int CalcDoubleDivide(double tmpDoubleVal, double unit)
        {
            int roundupintx;
            int intprecision;
            double intprecisionBase = 0.1;
            double intprecisionVal = tmpDoubleVal;

            int multdata;
            if (unit < 1)
            {
                int tmpMultStoreData = 0;
                while (unit > 0 && unit < 1)
                {
                    unit = unit * 10;
                    tmpMultStoreData++;
                }
                multdata = tmpMultStoreData;
            }
            else
            {
                multdata = 0;
            }

            for (int loop = 0; loop < multdata; loop++)
            {
                intprecisionVal = intprecisionVal * 10;
                intprecisionBase = intprecisionBase * 0.1;
            }
            intprecision = (int)intprecisionVal;
            intprecisionVal = intprecisionVal + 0.500;
            roundupintx = (int)intprecisionVal;
            if (multdata == 0)
            {
                return roundupintx;
            }
            else
            {
                if (roundupintx - intprecision > 0)
                {
                    return roundupintx;
                }
                else
                {
                    // Reached only when the scaled value's fraction is below one half. It still
                    // rounds up when the value lies within intprecisionBase of one half: with two
                    // steps the base is 0.001, so a scaled 12.4995 becomes 13.
                    int apres = (int)(intprecisionVal - roundupintx + intprecisionBase);
                    if (apres > 0)
                    {
                        return roundupintx + 1;
                    }
                    else
                    {
                        return roundupintx;
                    }
                }
            }
        }

    }
}
