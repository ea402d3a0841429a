/*
 * Keeps switch-panel state: output-monitor labels, input buttons, and mode entries that each own a
 * button list, plus two string values whose setters raise change notifications. The getters look
 * up entries by control id and return a device value or signal state, returning false when nothing
 * matches. The setters write the value and call FireDataChangedEvent with the id so listeners can
 * refresh. OutPutMonitorDataList and InputDataList are null-checked, but ModeDataList is iterated
 * directly, so it must be assigned before any button or mode lookup.
 */
using ZalroRo.Common.Data;
using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// SwitchBoxDataSetCommon
    /// </summary>
    public class SwitchBoxDataSetCommon : DataSet
    {
        #region プロパティ

        /// <summary>
        /// 出力監視
        /// </summary>
        public List<AllocationLabelData> OutPutMonitorDataList { get; set; }

        /// <summary>
        /// 入出力
        /// </summary>
        public List<ButtonData> InputDataList { get; set; }

        /// <summary>
        /// モード
        /// </summary>
        public List<ModeData> ModeDataList { get; set; }


        /// <summary>
        /// SelNo
        /// </summary>
        public string SelNo
        {
            get { return selNo_; }
            set
            {
                // The event fires on every assignment, even when the value is unchanged, and uses
                // the property name as its key.
                this.selNo_ = value;
                this.FireDataChangedEvent("SelNo");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so readers get "" before the first
        /// assignment.
        /// </summary>
        private string selNo_ = "";

        /// <summary>
        /// CmdNo
        /// </summary>
        public string CmdNo
        {
            get { return cmdNo_; }
            set
            {
                this.cmdNo_ = value;
                this.FireDataChangedEvent("CmdNo");
            }
        }

        private string cmdNo_ = "";

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool GetLabelValue(string name)
        {
            var value = false;

            if (this.OutPutMonitorDataList != null)
            {
                foreach (var data in this.OutPutMonitorDataList)
                {
                    // There is no break, so if several labels share an id, the last match decides
                    // the result.
                    if (data.Ctrl_id == name)
                    {
                        value = data.DeviceValue;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool GetButtonValue(string name)
        {
            var value = false;

            if (this.InputDataList != null)
            {
                foreach (var data in this.InputDataList)
                {
                    if (data.Ctrl_id == name)
                    {
                        value = data.DeviceValue;
                        break;
                    }
                }
            }

            // Mode buttons are searched after the input list and overwrite its result. If "B1" is
            // false in InputDataList but true in a mode's button list, true is returned. The break
            // only leaves the inner button list, so a later mode can still override an earlier
            // one.
            foreach (var modeData in this.ModeDataList)
            {
                foreach (var data in modeData.Button_list)
                {
                    if (data.Ctrl_id == name)
                    {
                        value = data.DeviceValue;
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool GetModeSignalValue(string name)
        {
            var value = false;
            
            foreach (var modeData in this.ModeDataList)
            {
                // Without a break, the last mode whose id matches wins; if nothing matches, false
                // is returned.
                if (name == modeData.Ctl_id)
                {
                    value = modeData.IsSignalOn;
                }
            }
            
            return value;
        }

        /// <summary>
        /// 
        /// </summary>
        public ModeData GetModeData(string name)
        {
            ModeData modedata = null;
            foreach (var modeData in this.ModeDataList)
            {
                if (modeData.Ctl_id == name)
                {
                    // Returns the last matching mode, or null when none matches, so callers must
                    // check for null.
                    modedata = modeData;
                }
            }
            
            return modedata;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetLabelDeviceValue(string ctrl_id, bool value)
        {
            if (this.OutPutMonitorDataList != null)
            {
                foreach (var data in this.OutPutMonitorDataList)
                {
                    if (data.Ctrl_id == ctrl_id)
                    {
                        data.DeviceValue = value;

                        // Only the first matching label is updated and notified; the return stops
                        // the search there.
                        this.FireDataChangedEvent(ctrl_id);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetButtonDeviceValue(string ctrl_id, bool value)
        {

            if (this.InputDataList != null)
            {
                foreach (var data in this.InputDataList)
                {
                    if (data.Ctrl_id == ctrl_id)
                    {
                        data.DeviceValue = value;

                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }

            // Mode button lists are updated as well. An id present in both places is written more
            // than once and raises the change event once per match, at most once per mode.
            foreach (var modeData in this.ModeDataList)
            {
                foreach (var data in modeData.Button_list)
                {
                    if (data.Ctrl_id == ctrl_id)
                    {
                        data.DeviceValue = value;

                        this.FireDataChangedEvent(ctrl_id);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        /// <param name="viewPrecition"></param>
        public void SetValuesDeviceValue(string ctrl_id, double value, int viewPrecition)
        {
    
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetModeDeviceValue(ModeData data, string ctrl_id, bool value)
        {
            if (data != null)
            {
                // The given mode is changed only when its own id equals ctrl_id; otherwise the
                // call does nothing and fires no event.
                if(data.Ctl_id == ctrl_id)
                {
                    data.IsSignalOn = value;
                    this.FireDataChangedEvent(ctrl_id);
                }
            }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="datalist"></param>
        /// <param name="ctrl_id"></param>
        /// <param name="value"></param>
        public void SetButtonDeviceValue(List<ButtonData> datalist, string ctrl_id, bool value)
        {
            if (datalist != null)
            {
                // Works on a caller-supplied list instead of the stored ones and stops at the
                // first match. A null list or no match leaves everything unchanged.
                foreach (var data in datalist)
                {
                    if (data.Ctrl_id == ctrl_id)
                    {
                        data.DeviceValue = value;

                        this.FireDataChangedEvent(ctrl_id);
                        return;
                    }
                }
            }
        }
    }
}
