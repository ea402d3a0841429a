/*
 * Holds the switch box screen state: monitor labels, input buttons and modes that each own a
 * button list, plus selection and command numbers. Lookups match entries by control id and return
 * false or null when nothing matches. Setters store the new value and raise the inherited
 * data-changed event with the control id, or with "SelNo" and "CmdNo" for those two numbers.
 * Buttons can live both in InputDataList and inside a mode, so the button methods search both
 * places.
 */
using ZalroRo.Common.Data;
using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    public class SwitchBoxVPHDataSet : DataSet
    {
        /// <summary>
        /// Both start empty, so the getters return an empty string rather than null before any
        /// assignment.
        /// </summary>
        private string selNo_ = "";
        private string cmdNo_ = "";
        // モニター状態
        public List<AllocationLabelData> OutPutMonitorDataList { get; set; }
        // ボタン情報リスト
        public List<ButtonData> InputDataList { get; set; }
        // モード情報リスト
        public List<ModeData> ModeDataList { get; set; }

        public string SelNo
        {
            set
            {
                selNo_ = value;
                // Raised on every assignment, even when the value is unchanged.
                this.FireDataChangedEvent("SelNo");
            }
            get { return selNo_; }
        }
        public string CmdNo
        {
            set
            {
                cmdNo_ = value;
                this.FireDataChangedEvent("CmdNo");
            }
            get { return cmdNo_; }
        }

        // モニター状態を取得する
        public bool GetLabelValue(string name)
        {
            bool value = false;
            if (this.OutPutMonitorDataList != null)
            {
                // The list is declared with AllocationLabelData and read as LabelData. There is no
                // break, so if several labels share an id, the last one's value is returned.
                foreach (LabelData ls in this.OutPutMonitorDataList)
                {
                    if (ls.Ctrl_id == name)
                    {
                        value = ls.DeviceValue;
                    }
                }
            }
            return value;
        }

        // ボタンの取得
        public bool GetButtonValue(string name)
        {
            bool value = false;
            if (this.InputDataList != null)
            {
                foreach (ButtonData ls in this.InputDataList)
                {
                    if (ls.Ctrl_id == name)
                    {
                        value = ls.DeviceValue;
                        break;
                    }
                }
            }
            // ModeDataList is read without a null check, so it must be assigned before this call.
            // The break leaves only the inner loop, so a match in a mode overrides one in
            // InputDataList, and a later mode overrides an earlier one; a name in no list returns
            // false.
            foreach (ModeData ls in this.ModeDataList)
            {
                foreach (ButtonData bd in ls.Button_list)
                {
                    if (bd.Ctrl_id == name)
                    {
                        value = bd.DeviceValue;
                        break;
                    }
                }
            }
            return value;
        }
        public bool GetModeSignalValue(string name)
        {
            bool value = false;
            // The last mode whose id matches decides the result; ModeDataList must be assigned.
            foreach (ModeData ls in ModeDataList)
            {
                if (name == ls.Ctl_id)
                {
                    value = ls.IsSignalOn;
                }
            }
            return value;
        }

        /// <summary>
        /// モード情報項目を取得する
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ModeData GetModeData(string name)
        {
            // Returns null when no mode matches, and the last match when several do.
            ModeData md = null;
            foreach (ModeData ls in this.ModeDataList)
            {
                if (ls.Ctl_id == name)
                {
                    md = ls;
                }
            }
            return md;
        }

        /// <summary>
        /// モニター状態の値を設定する
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetLabelDeviceValue(string ctrl_id, bool value)
        {
            if (this.OutPutMonitorDataList != null)
            {
                foreach (LabelData bd in this.OutPutMonitorDataList)
                {
                    if (bd.Ctrl_id == ctrl_id)
                    {
                        bd.DeviceValue = value;
                        // Only the first matching label is updated and announced; an unknown id
                        // changes nothing and raises no event.
                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// ボタンの値を設定する
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetButtonDeviceValue(string ctrl_id, bool value)
        {
            if (this.InputDataList != null)
            {
                foreach (ButtonData bd in this.InputDataList)
                {
                    if (bd.Ctrl_id == ctrl_id)
                    {
                        bd.DeviceValue = value;
                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }
            // Matching continues across every mode after the input list, so one call can update
            // several buttons sharing the id and raise the event once for each of them.
            foreach (ModeData md in this.ModeDataList)
            {
                foreach (ButtonData bd in md.Button_list)
                {
                    if (bd.Ctrl_id == ctrl_id)
                    {
                        bd.DeviceValue = value;
                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }

        }

        public void SetValuesDeviceValue(string ctrl_id, double value, int viewPrecition)
        {
        }

        /// <summary>
        /// モード情報の値を設定する
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetModeDeviceValue(ModeData data, string ctrl_id, bool value)
        {
            if (data != null)
            {
                // Only the supplied mode is touched, and only when its id equals ctrl_id;
                // otherwise nothing is changed and no event fires.
                if (data.Ctl_id == ctrl_id)
                {
                    data.IsSignalOn = value;
                    this.FireDataChangedEvent(ctrl_id);
                }
            }
        }
        /// <summary>
        /// ボタンの値を設定する
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetButtonDeviceValue(List<ButtonData> datalist, string ctrl_id, bool value)
        {
            if (datalist != null)
            {
                // Searches only the list given by the caller and stops at its first match.
                foreach (ButtonData bd in datalist)
                {
                    if (bd.Ctrl_id == ctrl_id)
                    {
                        bd.DeviceValue = value;
                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }
        }
    }
}
