/*
 * Moves real-time adjustment values and notch filter settings between the view and the connected
 * drive over USB. Rows in RTD_List are read from their RAM addresses, optionally cut to a range of
 * decimal digits, scaled by Decimal and formatted with Digit. Edits go back through WriteValue,
 * which checks Max_value, Min_value and Read_only before writing. ROM/RAM sync compares each row's
 * two addresses, builds a (DevNo, Value) list, writes it and rereads RAM. Notch edits pack
 * frequency, width ratio and depth into one long for one of the Notchfilters slots, then
 * NotchReception rereads every slot and refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    /// <summary>
    /// SMTViewModel：リアルタイム調整値のRAM/ROM読み書き、ノッチフィルタ、画面状態の列挙
    /// </summary>
    public partial class SMTViewModel : ViewModelBase
    {
        #region 列挙
        /// <summary>オシロ機能ボタンの状態（buttonselect）</summary>
        private enum Select
        {
            Stop = 0,
            Start = 1,
        }

        /// <summary>起動点（StartPosIndex）</summary>
        private enum StartPos
        {
            FB = 2,
        }

        /// <summary>自己診断モード切替（D900）の値</summary>
        private enum ModeChange
        {
            ListMode = 1,
        }

        /// <summary>タブの番号（TabIndex）</summary>
        private enum TestrunOScFFTTabIndex
        {
            NormalTabIndex = 0,
            ChannelTabIndex = 1,
            TestrunTabIndex = 2,
        }

        /// <summary>チャンネル</summary>
        private static class Channel
        {
            /// <summary>ChannelList の番号</summary>
            public enum Name
            {
                Channel3 = 2,
                Channel4 = 3,
            }

            /// <summary>CH3の計測対象の番号（指令値、回転位置）</summary>
            public enum MeasuringTargetIndex
            {
                PN1 = 0,
                PNR1 = 1,
            }
        }
        #endregion

        #region リアルタイム調整値
        /// <summary>
        /// RAM番号を持つ調整値をデバイスから読み、表示値を更新する
        /// </summary>
        private void ReadRAMdata()
        {
            foreach (RealTimeData item in RTD_List)
            {
                // Rows with a RAM_no of zero or below have no device address, so their Value and
                // Text are left as they were.
                if (item.RAM_no <= 0)
                {
                    continue;
                }
                int val = usb.ReadLongData(Usb.DeviceTypes.Driver, item.RAM_no);
                // Start_posが0でなければ桁の一部（End_pos桁目からStart_pos桁目まで）
                if (item.Start_pos != 0)
                {
                    // Digit positions count from the ones place starting at 1, e.g. val 123456
                    // with End_pos 4 and Start_pos 2 gives 123456 % 10000 = 3456, then 3456 / 10 =
                    // 345.
                    val = (int)(val % (long)Math.Pow(10, item.End_pos) / (long)Math.Pow(10, item.Start_pos - 1));
                }
                item.Value = val;
                // Pretext keeps the text last shown or written, so LostFocus can tell whether the
                // user changed the entry.
                item.Text = (item.Value * item.Decimal).ToString(item.Digit);
                item.Pretext = item.Text;
            }
        }

        /// <summary>
        /// Same two-step refresh as the notch view: the real-time adjustment rows reload their entry
        /// when their Id changes.
        /// </summary>
        private void UpdateRTD_ListView()
        {
            // Every Id is first set to -1 and announced, then restored and announced again, so
            // bound rows see a real change and reload even though the final values equal the old
            // ones.
            for (int i = 0; i < Para_ID.Length; i++)
            {
                Para_ID[i] = -1;
            }
            RaisePropertyChanged(() => Para_ID);
            for (int i = 0; i < Para_ID.Length; i++)
            {
                Para_ID[i] = i;
            }
            RaisePropertyChanged(() => Para_ID);
        }

        /// <summary>
        /// 同期パラメータをデバイスから読み直す。失敗したらfalse
        /// </summary>
        private bool UpdateSynchropara()
        {
            // Any exception from reading or refreshing is swallowed here and reported only as
            // false, with no message box.
            try
            {
                ReadRAMdata();
                UpdateRTD_ListView();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// ROMとRAMで値が異なる調整値を返す（キー：RTD_Listの番号、値：RAMの値）。差が無ければnull
        /// </summary>
        private Dictionary<int, int> CheckROMRAMdiff()
        {
            Dictionary<int, int> diff = new Dictionary<int, int>();
            for (int i = 0; i < RTD_List.Count; i++)
            {
                // Only rows with a ROM address are compared; keys are RTD_List indices so
                // GetWriteList can find the row again.
                if (RTD_List[i].ROM_no <= 0)
                {
                    continue;
                }
                // The RAM value is what the dictionary stores, so a later write to ROM needs no
                // second read.
                int ram = usb.ReadLongData(Usb.DeviceTypes.Driver, RTD_List[i].RAM_no);
                if (ram != usb.ReadLongData(Usb.DeviceTypes.Driver, RTD_List[i].ROM_no))
                {
                    diff[i] = ram;
                }
            }
            // Callers test for null, not for an empty dictionary.
            return (diff.Count == 0) ? null : diff;
        }

        /// <summary>
        /// 書込みリストを作る。toRomならRAMの値をROMへ、そうでなければROMの値をRAMへ
        /// </summary>
        private List<(int DevNo, int Value)> GetWriteList(Dictionary<int, int> diff, bool toRom, bool withFBfilter)
        {
            List<(int DevNo, int Value)> list = new List<(int DevNo, int Value)>();
            foreach (KeyValuePair<int, int> pair in diff)
            {
                RealTimeData item = RTD_List[pair.Key];
                // Rows flagged Updates_fb_filter are dropped only when withFBfilter is false;
                // WriteRAMorROM passes true, so there every differing row is written.
                if (!withFBfilter && item.Updates_fb_filter)
                {
                    continue;
                }
                // For ROM the RAM value from diff is reused; for RAM the ROM address is read again
                // now, so the list holds values from the moment it is built.
                list.Add(toRom ? (item.ROM_no, pair.Value) : (item.RAM_no, usb.ReadLongData(Usb.DeviceTypes.Driver, item.ROM_no)));
            }
            return list;
        }

        /// <summary>
        /// Entries are written in list order; an exception stops at the failing entry, and earlier
        /// entries stay written.
        /// </summary>
        private void WriteLongDatas(List<(int DevNo, int Value)> list)
        {
            foreach ((int DevNo, int Value) data in list)
            {
                usb.WriteLongData(Usb.DeviceTypes.Driver, data.DevNo, data.Value);
            }
        }

        /// <summary>
        /// toRomならRAMの調整値をROMへ登録、そうでなければROMの値でRAMを戻す
        /// </summary>
        private void WriteRAMorROM(bool toRom)
        {
            try
            {
                // When nothing differs, no write is made but RAM is still reread.
                Dictionary<int, int> diff = CheckROMRAMdiff();
                if (diff != null)
                {
                    WriteLongDatas(GetWriteList(diff, toRom, true));
                }
                ReadRAMdata();
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Outside the try so the list refreshes even after a device failure.
            UpdateRTD_ListView();
        }

        /// <summary>
        /// 同時設定：選択中のS字フィルタ枠へS字時間を書く（valueが負ならS字時間1の入力値）
        /// </summary>
        private void WriteSimultaneousSet(int value)
        {
            try
            {
                // A negative value means use the S-curve time 1 input with its decimal point
                // removed, e.g. "1.25" becomes 125.
                if (value < 0)
                {
                    value = int.Parse(StimeOne.Replace(".", ""));
                }
                // The address steps by DefFilterWidth per selected S-curve index, e.g. index 2
                // writes at 1646 + 2 * DefFilterWidth.
                usb.WriteLongData(Usb.DeviceTypes.ram, 1646 + (NetSelScurveIndex * DefFilterWidth), value);
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 入力した値をRAMへ書き、表示文字列を返す。isUpならtrueで1段上げ、falseで1段下げ
        /// </summary>
        public string WriteData(string text, int id, bool isUp, ref bool check)
        {
            RealTimeData item = RTD_List[id];
            // Combo rows take the parsed text as the device value; other rows ignore the text and
            // step the current Value by one.
            int value = item.Combo ? int.Parse(text) : item.Value + (isUp ? 1 : -1);
            return WriteValue(item, value, ref check);
        }

        /// <summary>
        /// 入力途中の値を確認する。範囲外ならcheckをtrueにする
        /// </summary>
        public string LostFocus(string text, int id, ref bool check)
        {
            RealTimeData item = RTD_List[id];
            double input;
            // Input is scaled to device units before the range test, e.g. with Decimal 0.1 and
            // Max_value 500, "50.1" becomes 501 and check turns true.
            check = !double.TryParse(text, out input) || ToDeviceValue(item, input) > item.Max_value || ToDeviceValue(item, input) < item.Min_value;
            // Fix is true only for a valid entry that still matches the last shown text.
            item.Fix = !check && text == item.Pretext;
            return text;
        }

        /// <summary>
        /// Enterで入力値をRAMへ書く。書けたらcheckをtrueにする
        /// </summary>
        public string EnterKeydown(string text, int id, ref bool check)
        {
            RealTimeData item = RTD_List[id];
            double input;
            if (!double.TryParse(text, out input))
            {
                // Non-numeric text writes nothing and leaves check false.
                check = false;
                return text;
            }
            return WriteValue(item, ToDeviceValue(item, input), ref check);
        }

        private static int ToDeviceValue(RealTimeData item, double input)
        {
            // Math.Round rounds exact midpoints to the even neighbour, so a quotient of 2.5
            // becomes 2.
            return (int)Math.Round(input / item.Decimal);
        }

        private string WriteValue(RealTimeData item, int value, ref bool check)
        {
            check = false;
            // Rejected values are not written; check stays false and the current display is
            // returned.
            if (value > item.Max_value || value < item.Min_value || item.Read_only)
            {
                return item.Combo ? item.Value.ToString() : item.Text;
            }
            try
            {
                int data = value;
                if (item.Start_pos != 0)
                {
                    // 桁の一部なら他の桁は残して書く
                    long low = (long)Math.Pow(10, item.Start_pos - 1);
                    long high = (long)Math.Pow(10, item.End_pos);
                    int current = usb.ReadLongData(Usb.DeviceTypes.Driver, item.RAM_no);
                    // Digits outside Start_pos..End_pos are kept, e.g. current 123456, Start_pos
                    // 2, End_pos 4, value 789: 120000 + 6 + 7890 = 127896.
                    data = (int)(current - current % high + current % low + value * low);
                }
                usb.WriteLongData(Usb.DeviceTypes.Driver, item.RAM_no, data);
                item.Value = value;
                item.Text = (item.Value * item.Decimal).ToString(item.Digit);
                item.Pretext = item.Text;
                // Fix and check become true only after a successful write; on an exception the row
                // keeps its old value and check stays false.
                item.Fix = true;
                check = true;
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Combo rows return the raw device value, others the scaled, formatted text.
            return item.Combo ? item.Value.ToString() : item.Text;
        }
        #endregion

        #region ノッチフィルタ
        /// <summary>共通ノッチフィルタ1のRAMアドレス（P331、以降2ずつ）</summary>
        private const int NotchFilterTopNum = 5662;

        /// <summary>
        /// 4つの共通ノッチフィルタのデバイスを設定する
        /// </summary>
        private void SetNotchFilters()
        {
            for (int i = 0; i < Notchfilters.Length; i++)
            {
                // Slots lie two addresses apart, so slot 0 is at NotchFilterTopNum and slot 3 at
                // NotchFilterTopNum + 6.
                Notchfilters[i] = new NotchFilters() { Num = i, DeviceTypes = Usb.DeviceTypes.RAM, DeviceAddress = NotchFilterTopNum + i * 2 };
            }
        }

        /// <summary>
        /// ノッチフィルタの設定値をデバイスから受信する
        /// </summary>
        private void NotchReception()
        {
            try
            {
                foreach (NotchFilters filter in Notchfilters)
                {
                    // A failing read ends the loop, leaving later filters with their previous
                    // values; the notifications below still run.
                    filter.SetParameter = usb.ReadLongData(filter.DeviceTypes, filter.DeviceAddress);
                }
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            RaisePropertyChanged(() => Notchfilters);
            UpdateNotchView();
        }

        /// <summary>
        /// 共振候補を候補欄へ写す（幅・深さは既定値）
        /// </summary>
        private void ResonanceCopyWork(int index)
        {
            // A NO_DATA candidate leaves the row untouched.
            if (ResonanceCandidate[index] == NO_DATA)
            {
                return;
            }
            Notch_List[index].Freq = ResonanceCandidate[index];
            Notch_List[index].Width = DefFilterWidth.ToString();
            Notch_List[index].Depth = DefFilterDepth.ToString();
            UpdateNotchView();
        }

        /// <summary>
        /// 共振候補を写してノッチフィルタへ設定する
        /// </summary>
        private void ResonanceSetWork(int index)
        {
            ResonanceCopyWork(index);
            // The test is repeated because ResonanceCopyWork returns silently; without it the
            // row's existing values would be written.
            if (ResonanceCandidate[index] != NO_DATA)
            {
                SetNotchFilter(index);
            }
        }

        /// <summary>
        /// 候補欄の値を空いているノッチフィルタ（設定済みなら同じフィルタ）に書く
        /// </summary>
        public void SetNotchFilter(int id)
        {
            Notchdata notch = Notch_List[id];
            int no = notch.NotchNo;
            // A negative NotchNo means the row holds no slot yet, so the first slot whose
            // CentralFrequency is 0 is taken; with no such slot nothing is written.
            if (no < 0)
            {
                no = Array.FindIndex(Notchfilters, f => f.CentralFrequency == 0);
                if (no < 0)
                {
                    return;
                }
            }
            try
            {
                // 周波数は1～4桁目、帯域幅比は5～7桁目、深さは8～9桁目
                int value = int.Parse(notch.Freq) + int.Parse(notch.Width) * 10000 + int.Parse(notch.Depth) * 10000000;
                usb.WriteLongData(Notchfilters[no].DeviceTypes, Notchfilters[no].DeviceAddress, value);
                // The row claims the slot only after the write succeeds.
                notch.NotchNo = no;
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Every slot is reread even after a failure, so the view reflects what the device
            // holds.
            NotchReception();
        }

        /// <summary>
        /// 候補欄をノッチフィルタに設定中の値へ戻す
        /// </summary>
        public void ResetNotchFilter(int id)
        {
            Notchdata notch = Notch_List[id];
            if (notch.NotchNo < 0)
            {
                return;
            }
            NotchFilters filter = Notchfilters[notch.NotchNo];
            // Values come from the last NotchReception, not from a fresh device read.
            notch.Freq = filter.CentralFrequency.ToString();
            notch.Width = filter.BandwidthRatio.ToString();
            notch.Depth = filter.Depth.ToString();
            UpdateNotchView();
        }

        /// <summary>
        /// 候補欄に設定したノッチフィルタを0にして外す
        /// </summary>
        public void ClearNotchFilter(int id)
        {
            Notchdata notch = Notch_List[id];
            if (notch.NotchNo < 0)
            {
                return;
            }
            try
            {
                // Writing 0 clears all three packed fields at once; the row forgets its slot only
                // if the write succeeds.
                usb.WriteLongData(Notchfilters[notch.NotchNo].DeviceTypes, Notchfilters[notch.NotchNo].DeviceAddress, 0);
                notch.NotchNo = -1;
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            NotchReception();
        }
        #endregion
    }
}
