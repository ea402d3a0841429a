/*
 * Backs the position windows: it shows a start position, the live current position read from the
 * USB device and a unit text, and its commands end the window through CloseView. The constructor
 * reads device number 946 once, takes its third digit as a precision index, and turns the matching
 * precision text into the integer divisor CommandUnitInv. The owning window's timer then calls
 * updateStatus_Datas repeatedly. Each call copies the start position and unit from the shared
 * ObdeLorData instance and divides the raw position by that divisor. Start and Current set
 * checkcontinue on the shared data before closing, while no only closes.
 */
using System;
using System.Linq.Expressions;
using ZalroRo.DataEditingSoftware.ViewModels;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Usb;
using System.Windows.Input;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Controls;

using ZalroRo.Application.Windows;
using ZalroRo.Application.Data;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// NiEATのViewModelクラス
    /// </summary>
    public class ObdeLorDeadMansViewModel : ViewModelBase
    {
        private const Usb.DeviceTypes DDevicetype = Usb.DeviceTypes.COMMON;
        private const Usb.DeviceTypes RDevicetype = Usb.DeviceTypes.DeviceR;
        private const int SettingUnitDevicenum = 946;   //共通パラメータの初期ドロップ値（Dev946）

        private Usb usb;

        /// <summary>
        /// Digit taken from device number 946 in the constructor; it stays 0 when the device is not
        /// open at construction.
        /// </summary>
        private int commandUnit;
        private double CommandUnit;
        /// <summary>
        /// Holds the integer result of CalcDoubleDivide(1.0, precision) as a double;
        /// updateStatus_Datas divides raw positions by it.
        /// </summary>
        private double CommandUnitInv;
        #region Property

        /// <summary>
        /// 始め位置を取得または設定します
        /// </summary>
        public string StartPosTextBlock
        {
            get { return StartPosTextBlock_; }
            set
            {
                StartPosTextBlock_ = value;
                RaisePropertyChanged(() => this.StartPosTextBlock);
            }
        }

        /// <summary>
        /// 現在位置を取得または設定します
        /// </summary>
        public string CurrentPosTextBlock
        {
            get { return CurrentPosTextBlock_; }
            set
            {
                CurrentPosTextBlock_ = value;
                RaisePropertyChanged(() => this.CurrentPosTextBlock);
            }
        }

        /// <summary>
        /// 単位（mm/度）を取得または設定します
        /// </summary>
        public string distanceUnitTextBlock
        {
            get { return distanceUnitTextBlock_; }
            set
            {
                distanceUnitTextBlock_ = value;
                RaisePropertyChanged(() => this.distanceUnitTextBlock);
            }
        }

        #endregion Property

        /// <summary>
        /// MESSAGE_WINDOW_CLOSE_ERROR
        /// </summary>
        private readonly string MESSAGE_WINDOW_CLOSE_ERROR = LanguageXmlSettings.getValue("ObdeLorDeadInterrupt");

        /// <summary>
        /// 始め位置を保存している変数
        /// </summary>
        private string StartPosTextBlock_ = "---";

        /// <summary>
        /// 現在位置を保存している変数
        /// </summary>
        private string CurrentPosTextBlock_ = "---";

        /// <summary>
        /// 単位（mm/度）を保存している変数
        /// </summary>
        private string distanceUnitTextBlock_ = "";

        /// <summary>
        /// グラフ起動ボタンが押された時実行されます
        /// </summary>
        public ICommand ButtonLeftClickStartCommand
        {
            get
            {
                if (ButtonLeftClickStartCommand_ == null)
                {
                    // Created on first read and reused afterwards, so bindings receive the same
                    // command object each time.
                    ButtonLeftClickStartCommand_ = new DelegateCommand(Start);
                }
                return this.ButtonLeftClickStartCommand_;
            }
        }

        /// <summary>
        /// グラフ起動ボタンが押された時実行されるメソッドです
        /// </summary>
        public void Start()
        {
            ObdeLorData data = ObdeLorData.Instance;
            if (data != null)
            {
                // checkcontinue is set only when the shared instance exists; the view is closed
                // either way.
                data.checkcontinue = true;
            }
            CloseView(false);
        }

        /// <summary>
        /// 現在位置がボタンが押された時実行されます
        /// </summary>
        public ICommand ButtonLeftClickCurrentCommand
        {
            get
            {
                if (ButtonLeftClickCurrentCommand_ == null)
                {
                    ButtonLeftClickCurrentCommand_ = new DelegateCommand(Current);
                }
                return this.ButtonLeftClickCurrentCommand_;
            }
        }

        private DelegateCommand ButtonLeftClickStartCommand_;

        private DelegateCommand ButtonLeftClickCurrentCommand_;

        /// <summary>
        /// 現在位置ボタン並びにウインドウのをクローズで実行されるメソッドです。
        /// </summary>
        public void Current()
        {
            ObdeLorData data = ObdeLorData.Instance;
            if (data != null)
            {
                data.checkcontinue = true;
                // The shown current position becomes the start position both here and on the
                // shared data. The next updateStatus_Datas call copies the start from ObdeLorData,
                // so it keeps showing this value.
                StartPosTextBlock = CurrentPosTextBlock;
                data.StartPosTextBlock = CurrentPosTextBlock;
                // Raw device number 46 is stored unscaled, without the CommandUnitInv division
                // applied to positions.
                data.AccumEncoderPulse = usb.ReadLongData(Usb.DeviceTypes.COMMON, 46, Usb.AccessModeCheck.ACCESS_ANY);
            }
            CloseView(false);
        }

        private DelegateCommand NoCommand_;

        /// <summary>
        /// *Close1ボタンが押された時実行されます ユーザーハンドラー
        /// </summary>
        public ICommand ButtonLeftClickNoCommand
        {
            get
            {
                if (NoCommand_ == null)
                {
                    NoCommand_ = new DelegateCommand(no);
                }
                return this.NoCommand_;
            }
        }

        /// <summary>
        /// ウインドウをクローズで実行されるメソッドです。
        /// </summary>
        public void no()
        {
            // Closes without touching ObdeLorData; the window's timer also calls this when the
            // device is closed or an update fails.
            CloseView(false);
        }

        /// <summary>
        /// データ更新
        /// </summary>
        /// <returns>true：成功、false：失敗</returns>
        public bool updateStatus_Datas()
        {
            // Any exception, including one from a null ObdeLorData instance or a failed device
            // read, becomes false. The polling window then stops its timer and closes.
            try
            {
                ObdeLorData data = ObdeLorData.Instance;
                StartPosTextBlock = data.StartPosTextBlock;
                distanceUnitTextBlock = data.distanceUnitTextBlock;

                // Raw device number 40 is divided by CommandUnitInv; with a divisor of 100, a raw
                // 12345 is shown as 123.45.
                CurrentPosTextBlock = (usb.ReadLongData(Usb.DeviceTypes.COMMON, 40, Usb.AccessModeCheck.ACCESS_ANY) / CommandUnitInv).ToString();

            }
            catch
            {
                return false;
            }

            return true;
        }

        public ObdeLorDeadMansViewModel()
        {
            usb = Usb.GetUsbObjet();
            if (usb.IsOpen)
            {
                int ivalue = usb.ReadLongData(Usb.DeviceTypes.COMMON, SettingUnitDevicenum, Usb.AccessModeCheck.ACCESS_ANY);
                // Takes digit 3, counted from the right; for a raw 4521 the loop yields 5.
                commandUnit = GetSpecifiedDigitValue(ivalue, 3, 3);
            }

            double doubletenVal = 0;
            string tmpStr = "";
            // commandUnit selects the precision text. If that text does not parse, TryParse leaves
            // 0.
            GlobalVariableSet.Instance.GetCommonPrecision(commandUnit, out tmpStr);
            Double.TryParse(tmpStr, out doubletenVal);
            this.CommandUnit = doubletenVal;
            // CalcDoubleDivide rounds the quotient to an integer; precision 0.01 gives 100 and
            // precision 1 gives 1.
            this.CommandUnitInv = CalcDoubleDivide(1.0, doubletenVal);
        }

        /// <summary>
        /// Returns the decimal digits from startPos to endPos, counted from 1 at the ones place, as
        /// an integer whose lowest digit is the one at startPos. Example: 4521 with 2 and 3 gives 2
        /// + 5×10 = 52. With both positions 0 the whole value is returned, because the loop does
        /// not run.
        /// </summary>
        public int GetSpecifiedDigitValue(int orgValue, int startPos, int endPos)
        {
            int specifiedValue = 0;
            int curValue = 0;

            if (startPos == 0 && endPos == 0)
            {
                specifiedValue = orgValue;
            }

            for (int i = 1; i <= endPos; i++)
            {
                curValue = orgValue % 10;
                orgValue = orgValue / 10;

                if ((startPos <= i) && (i <= endPos))
                {
                    specifiedValue += (int)(curValue * Math.Pow(10, (i - startPos)));
                }
            }

            return specifiedValue;
        }

        /// <summary>
        /// 指定した周波数の値を整数化する処理
        /// </summary>
        /// <param name="tmpDoubleVal">周波数値[Hz]</param>
        /// <param name="unit">一つ分の幅</param>
        /// <returns></returns>
        private int CalcDoubleDivide(double tmpDoubleVal, double unit)
        {
            int retRoundupVal = 0;		// 小数点第1位で四捨五入した値
            int retRounddownVal = 0;	// 指定桁で切り捨てた値
            double intVal = tmpDoubleVal;
            int unitDecPart = 0;
            double addVal = 0.1;

            // 1未満の時は、どこまで掛ければ1以上になるかのカウント数をセット
            if (unit < 1)
            {
                int i;
                // The loop ends when unit reaches 1.0 or more through repeated ×10. A unit of 0
                // or less is not scaled.
                for (i = 0; unit > 0 && unit < 1; i++)
                {
                    // Example: unit 0.01 becomes 0.1, then 1.0, so unitDecPart is 2.
                    unit *= 10.0;
                }

                unitDecPart = i;
            }
            else
            {
                unitDecPart = 0;
            }

            //　指定された単位の桁数分処理回数を変更
            for (int i = 0; i < unitDecPart; i++)
            {
                // Each counted place scales intVal by 10 and shrinks addVal to match; for 1.0 and
                // unit 0.01 this gives intVal 100 and addVal 0.001.
                intVal *= 10.0;
                addVal *= 0.1;
            }

            // 指定された桁数でカット。
            retRounddownVal = (int)intVal;

            // 桁数で四捨五入した値を作ります。
            intVal += 0.5;
            // retRounddownVal truncates the scaled value and retRoundupVal rounds it half up; for
            // 100 both are 100.
            retRoundupVal = (int)(intVal);


            // 桁数が整数の場合はそのままリターン
            if(unitDecPart==0)
            {
                return retRoundupVal;
            }

            // 小数点第一位で見たとき１判定
            int dcecheck;
            // A difference of 1 means the fraction was at least one half, so the rounded value is
            // kept.
            dcecheck = retRoundupVal - retRounddownVal;
            if (dcecheck > 0)
            {
                return retRoundupVal;
            }
            // 小数点第二位以降の様子を見て
            // 切り上げる
            dcecheck = (int)(intVal - retRoundupVal + addVal);
            // intVal minus retRoundupVal is the fraction plus 0.5, so a fraction short of one half
            // by less than addVal still rounds up. Example: scaled 100.4995 with addVal 0.001
            // gives (int)1.0005 = 1, so 101 is returned.
            if (dcecheck > 0)
            {
                return retRoundupVal + 1;
            }

            return retRoundupVal;
        }

    }
}
