/*
 * One monitor row that edits a device address and a value through text boxes, a base combo box and
 * spin buttons, and reports user edits to the host through events. The value is kept as an integer
 * in orgDeviceData and the address in dataAddress. The text boxes only show these in the chosen
 * base, and typing parses back into those fields. Code-driven updates set the updating flag so the
 * selection and text handlers ignore them, while user edits end in RaiseChanged. The R and W
 * buttons only raise events, and ReflectToDeviceData puts a read value back into the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// デバイスモニタの１行分（デバイス種別・アドレス・データ・R/Wボタン・結果）のユーザーコントロール
    /// </summary>
    public partial class DeviceInformationUserControl : UserControl
    {
        // 入力状態
        public enum Status
        {
            /// <summary>
            /// Returned by DataStatus. format_error means a bad or out-of-range address,
            /// not_numeric means unparsable data, and out_of_value means data outside MinDeviceData
            /// to MaxDeviceData.
            /// </summary>
            correct,
            format_error,
            not_numeric,
            out_of_value,
        }

        // アドレスの増減幅（single:1, Double:2）
        public enum Steps
        {
            single,
            Double,
        }

        // 進数（cardinalComboBoxの並びと同じ）
        public enum CardinalNumbers
        {
            /// <summary>
            /// Order matters. cardinalComboBox.SelectedIndex is cast to and from this enum, and the
            /// device type handler parses these names case-insensitively from
            /// SelectableCardinalNumbers.
            /// </summary>
            binaryDigit,
            decimalDigit,
            hexadecimal,
        }

        /// <summary>
        /// DeviceInformationChanged and ClearIoResult fire together from RaiseChanged after user
        /// edits. ButtonDowned fires before RButtonClicked or WButtonClicked.
        /// MakeIncreaseComboBoxException fires when IncreaseCandidate and IncreaseGain cannot be
        /// paired.
        /// </summary>
        public event EventHandler DeviceInformationChanged;
        public event EventHandler RButtonClicked;
        public event EventHandler WButtonClicked;
        public event EventHandler ButtonDowned;
        public event EventHandler ClearIoResult;
        public event EventHandler MakeIncreaseComboBoxException;

        /// <summary>
        /// Set around code-driven changes to the combo boxes and text boxes, so their change
        /// handlers return early instead of parsing again and raising events.
        /// </summary>
        private bool updating;
        private string deviceType = "";
        private string deviceTypeCandidate = "";
        private bool isEnableDeviceType;
        private int dataAddress;
        private int orgDeviceData;
        private string increaseGain = "1";
        /// <summary>
        /// Step values for the data spin buttons, indexed like the increaseComboBox items. It
        /// starts as a single step of 1 and is replaced only when IncreaseGain parses completely.
        /// </summary>
        private int[] gains = new int[] { 1 };

        public DeviceInformationUserControl()
        {
            InitializeComponent();
            // Makes cardinalComboBox_SelectionChanged skip redrawing and events for this initial
            // selection.
            updating = true;
            cardinalComboBox.SelectedIndex = (int)CardinalNumbers.decimalDigit;
            updating = false;
        }

        public string DeviceNameText
        {
            get { return deviceNameTextBlock.Text; }
            set { deviceNameTextBlock.Text = value; }
        }

        public string DataTypeText
        {
            get { return dataTypeTextBlock.Text; }
            set { dataTypeTextBlock.Text = value; }
        }

        public string DeviceType
        {
            get { return deviceType; }
            set
            {
                // Null becomes empty. The combo box is rebuilt so the value can be selected even
                // when it is not among the candidates.
                deviceType = value ?? "";
                RefreshDeviceTypeItems();
            }
        }

        public string InitDeviceType { get; set; }

        public string DeviceTypeCandidate
        {
            get { return deviceTypeCandidate; }
            set
            {
                deviceTypeCandidate = value ?? "";
                RefreshDeviceTypeItems();
            }
        }

        public bool IsEnableDeviceType
        {
            get { return isEnableDeviceType; }
            set
            {
                isEnableDeviceType = value;
                RefreshDeviceTypeItems();
            }
        }

        // 選択可能なデバイス種別と、それぞれに対応するデータ種別・進数・最大アドレス（'|'区切り）
        public string SelectableDeviceTypes { get; set; }
        public string SelectableDataTypes { get; set; }
        public string SelectableCardinalNumbers { get; set; }
        public string MaxDeviceAddressCandidate { get; set; }

        public bool RealTimeUpdateCheck
        {
            get { return realTimeUpdateCheckBox.IsChecked == true; }
            set { realTimeUpdateCheckBox.IsChecked = value; }
        }

        public bool IsRefresh
        {
            get { return RealTimeUpdateCheck; }
        }

        public bool CardinalComboEnable
        {
            get { return cardinalComboBox.IsEnabled; }
            set { cardinalComboBox.IsEnabled = value; }
        }

        /// <summary>
        /// Double makes the address spin buttons move by 2; single moves by 1.
        /// </summary>
        public Steps StepsNumber { get; set; }

        // アドレス入力欄の進数
        public CardinalNumbers SpinCardinalNumber { get; set; }

        // データ入力欄の進数
        public CardinalNumbers CardinalNumber
        {
            // The combo index is cast directly, so items must stay in enum order. With no
            // selection the cast gives -1, which ToText and TryParse treat as decimal.
            get { return (CardinalNumbers)cardinalComboBox.SelectedIndex; }
            set
            {
                updating = true;
                // Changing the selection would trigger cardinalComboBox_SelectionChanged. updating
                // stops it, so no change is reported, and the value is redrawn in the new base
                // explicitly.
                cardinalComboBox.SelectedIndex = (int)value;
                ShowDeviceData();
                updating = false;
            }
        }

        public int CardinalNumberIndex
        {
            get { return cardinalComboBox.SelectedIndex; }
        }

        public int DataAddress
        {
            get { return dataAddress; }
            set
            {
                dataAddress = value;
                updating = true;
                // The text is drawn in SpinCardinalNumber as it is at the time of the call, so set
                // SpinCardinalNumber first. The value is stored without clamping.
                addressTextBox.Text = ToText(value, SpinCardinalNumber);
                updating = false;
            }
        }

        public int MaxDeviceAddress { get; set; }

        public int OrgDeviceData
        {
            get { return orgDeviceData; }
        }

        /// <summary>
        /// 10進の文字列で与えられたデータを、現在の進数で表示する
        /// </summary>
        public string DeviceData
        {
            get { return dataTextBox.Text; }
            set
            {
                // Expects a decimal string. If it does not parse, TryParse sets orgDeviceData to
                // 0, so the row shows 0.
                int.TryParse(value, out orgDeviceData);
                updating = true;
                ShowDeviceData();
                updating = false;
            }
        }

        public int MinDeviceData { get; set; }
        public int MaxDeviceData { get; set; }

        public string IncreaseCandidate { get; set; }

        /// <summary>
        /// 増分候補（IncreaseCandidate）と同数の整数を'|'区切りで持つ。設定時に増分コンボボックスを作り直す。
        /// </summary>
        public string IncreaseGain
        {
            get { return increaseGain; }
            set
            {
                increaseGain = value;
                MakeIncreaseComboBox();
            }
        }

        public int DeviceAddressLength
        {
            get { return addressTextBox.MaxLength; }
            set { addressTextBox.MaxLength = value; }
        }

        public int DeviceDataLength
        {
            get { return dataTextBox.MaxLength; }
            set { dataTextBox.MaxLength = value; }
        }

        public Visibility DoubleValueTextBoxVisivility
        {
            get { return doubleValueTextBox.Visibility; }
            set { doubleValueTextBox.Visibility = value; }
        }

        public string DeviceDataDouble
        {
            get { return doubleValueTextBox.Text; }
            set { doubleValueTextBox.Text = value; }
        }

        public string IoResult
        {
            get { return ioResultTextBlock.Text; }
            set { ioResultTextBlock.Text = value; }
        }

        /// <summary>
        /// アドレス欄とデータ欄の入力状態
        /// </summary>
        public Status DataStatus
        {
            get
            {
                long address;
                // The address must parse in SpinCardinalNumber and lie in 0 to MaxDeviceAddress.
                // With MaxDeviceAddress at 0, only address 0 passes.
                if (!TryParse(addressTextBox.Text, SpinCardinalNumber, out address) || address < 0 || address > MaxDeviceAddress)
                {
                    return Status.format_error;
                }
                long data;
                if (!TryParse(dataTextBox.Text, CardinalNumber, out data))
                {
                    return Status.not_numeric;
                }
                // Both bounds are inclusive. For example, with 0 to 255 in hexadecimal, FF is
                // correct and 100 (256) is out_of_value.
                if (data < MinDeviceData || data > MaxDeviceData)
                {
                    return Status.out_of_value;
                }
                return Status.correct;
            }
        }

        /// <summary>
        /// デバイスから読み込んだ値をデータ欄に反映する
        /// </summary>
        public void ReflectToDeviceData(int deviceValue)
        {
            orgDeviceData = deviceValue;
            updating = true;
            ShowDeviceData();
            updating = false;
        }

        private void ShowDeviceData()
        {
            dataTextBox.Text = ToText(orgDeviceData, CardinalNumber);
        }

        private static string ToText(int value, CardinalNumbers cardinal)
        {
            switch (cardinal)
            {
                case CardinalNumbers.binaryDigit:
                    // Negative values print as 32-bit two's complement: -1 becomes 32 ones in
                    // binary and FFFFFFFF in hexadecimal.
                    return Convert.ToString(value, 2);
                case CardinalNumbers.hexadecimal:
                    return value.ToString("X");
                default:
                    return value.ToString();
            }
        }

        private static bool TryParse(string text, CardinalNumbers cardinal, out long value)
        {
            value = 0;
            try
            {
                switch (cardinal)
                {
                    case CardinalNumbers.binaryDigit:
                        // Binary and hexadecimal go through Convert.ToInt32. They accept at most
                        // 32 bits and read the top bit as the sign, so FFFFFFFF gives -1, which
                        // matches ToText. Too many digits or a bad digit throws, and the catch
                        // returns false.
                        value = Convert.ToInt32(text, 2);
                        return true;
                    case CardinalNumbers.hexadecimal:
                        value = Convert.ToInt32(text, 16);
                        return true;
                    default:
                        // Decimal parses as long, so values beyond int range succeed here and are
                        // left to the callers' range checks.
                        return long.TryParse(text, out value);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void RefreshDeviceTypeItems()
        {
            updating = true;
            // Rebuilt from scratch. Candidates are added only while the type may be changed, so a
            // disabled box holds just the current type.
            deviceTypeComboBox.Items.Clear();
            if (isEnableDeviceType)
            {
                foreach (string item in deviceTypeCandidate.Split('|'))
                {
                    deviceTypeComboBox.Items.Add(item);
                }
            }
            // Makes sure SelectedItem can be set to deviceType. An empty deviceType adds an empty
            // item.
            if (!deviceTypeComboBox.Items.Contains(deviceType))
            {
                deviceTypeComboBox.Items.Add(deviceType);
            }
            deviceTypeComboBox.SelectedItem = deviceType;
            deviceTypeComboBox.IsEnabled = isEnableDeviceType;
            updating = false;
        }

        private void MakeIncreaseComboBox()
        {
            // Split on '|'. A null IncreaseCandidate gives one empty label, so only a single gain
            // such as "5" pairs with it, shown as 5.
            string[] labels = (IncreaseCandidate ?? "").Split('|');
            string[] values = (increaseGain ?? "").Split('|');
            int[] newGains = new int[values.Length];
            bool isValid = labels.Length == values.Length;
            for (int i = 0; isValid && i < values.Length; i++)
            {
                isValid = int.TryParse(values[i], out newGains[i]);
            }
            // A count mismatch or any unparsable gain leaves gains and the combo box unchanged and
            // only raises MakeIncreaseComboBoxException.
            if (!isValid)
            {
                if (MakeIncreaseComboBoxException != null)
                {
                    MakeIncreaseComboBoxException(this, EventArgs.Empty);
                }
                return;
            }
            gains = newGains;
            increaseComboBox.Items.Clear();
            for (int i = 0; i < labels.Length; i++)
            {
                // An empty label falls back to the gain text. For example, labels "|x10" with
                // gains "1|10" show 1 and x10.
                increaseComboBox.Items.Add(string.IsNullOrEmpty(labels[i]) ? values[i] : labels[i]);
            }
            // After every rebuild the first gain becomes the active step.
            increaseComboBox.SelectedIndex = 0;
        }

        private void RaiseChanged()
        {
            // 行の設定を先に記憶させる（結果のクリアで記憶済みのデバイス種別が本コントロールに書き戻されるため）
            if (DeviceInformationChanged != null)
            {
                DeviceInformationChanged(this, EventArgs.Empty);
            }
            if (ClearIoResult != null)
            {
                ClearIoResult(this, EventArgs.Empty);
            }
        }

        private void deviceTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips code-driven rebuilds and empty selections.
            if (updating || deviceTypeComboBox.SelectedItem == null)
            {
                return;
            }
            deviceType = deviceTypeComboBox.SelectedItem.ToString();
            // 選択可能リストにあるデバイス種別なら、対応するデータ種別・進数・最大アドレスに切り替える
            int index = Array.IndexOf((SelectableDeviceTypes ?? "").Split('|'), deviceType);
            if (index >= 0)
            {
                string[] dataTypes = (SelectableDataTypes ?? "").Split('|');
                string[] cardinals = (SelectableCardinalNumbers ?? "").Split('|');
                string[] maxAddresses = (MaxDeviceAddressCandidate ?? "").Split('|');
                // Each list is indexed by the device type's position. A shorter list leaves that
                // setting as it is.
                if (index < dataTypes.Length)
                {
                    DataTypeText = dataTypes[index];
                }
                CardinalNumbers cardinal;
                // Setting CardinalNumber redraws the data in the new base without raising events.
                // RaiseChanged below reports the whole change once.
                if (index < cardinals.Length && Enum.TryParse(cardinals[index], true, out cardinal))
                {
                    CardinalNumber = cardinal;
                }
                int maxAddress;
                // Needs at least two entries, so a single maximum address never replaces
                // MaxDeviceAddress.
                if (maxAddresses.Length > 1 && index < maxAddresses.Length && int.TryParse(maxAddresses[index], out maxAddress))
                {
                    MaxDeviceAddress = maxAddress;
                }
            }
            RaiseChanged();
        }

        private void cardinalComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (updating)
            {
                return;
            }
            // Redraws the stored integer, not the typed text, in the newly chosen base. For
            // example, 255 becomes FF in hexadecimal.
            updating = true;
            ShowDeviceData();
            updating = false;
            RaiseChanged();
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (updating)
            {
                return;
            }
            long value;
            // Only valid input updates the stored values. Invalid text stays in the box while the
            // last good address or data is kept, and DataStatus reports the problem.
            if (TryParse(addressTextBox.Text, SpinCardinalNumber, out value) && value >= 0 && value <= MaxDeviceAddress)
            {
                dataAddress = (int)value;
            }
            // Decimal input can exceed int, so this range check keeps the cast from wrapping.
            if (TryParse(dataTextBox.Text, CardinalNumber, out value) && value >= int.MinValue && value <= int.MaxValue)
            {
                orgDeviceData = (int)value;
            }
            RaiseChanged();
        }

        private void addressSpinButton_Click(object sender, RoutedEventArgs e)
        {
            int step = (StepsNumber == Steps.Double) ? 2 : 1;
            // Computed as long so stepping near the int limits cannot overflow, then clamped. For
            // example, at address 0 with Double, down gives -2, which is clamped to 0.
            long address = (long)dataAddress + (sender == addressUpButton ? step : -step);
            // Goes through the DataAddress setter, which redraws the text with updating set, so
            // InputTextBox_TextChanged stays quiet.
            DataAddress = (int)Math.Max(0, Math.Min(MaxDeviceAddress, address));
            RaiseChanged();
        }

        private void dataSpinButton_Click(object sender, RoutedEventArgs e)
        {
            // With no selected gain, the step is 1.
            int gain = (increaseComboBox.SelectedIndex >= 0) ? gains[increaseComboBox.SelectedIndex] : 1;
            long data = (long)orgDeviceData + (sender == dataUpButton ? gain : -gain);
            // Clamped to MinDeviceData to MaxDeviceData. For example, 250 plus a gain of 10 with a
            // maximum of 255 gives 255.
            ReflectToDeviceData((int)Math.Max(MinDeviceData, Math.Min(MaxDeviceData, data)));
            RaiseChanged();
        }

        private void readWriteButton_Click(object sender, RoutedEventArgs e)
        {
            // Fires before the read or write event for either button.
            if (ButtonDowned != null)
            {
                ButtonDowned(this, EventArgs.Empty);
            }
            // Any sender other than readButton is treated as the write button.
            EventHandler handler = (sender == readButton) ? RButtonClicked : WButtonClicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
