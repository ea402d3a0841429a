/*
 * Groups the readings of one cursor: a time reading plus one CursorViewItem per channel and per IO
 * channel. OnInitialize builds these from ChannelList and IOChannelList, so both lists and
 * InvalidDisplayValue must be set first. IsValid then pushes the cursor's validity into every
 * reading. Update refreshes channel precisions, and UpdateCursor takes the visibility and time
 * from a CursorInfo.
 */
#region Using

using System.Collections.Generic;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Service.IOData.Oscilloscope;
#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class CursorViewItemList : ViewModelBase
    {
        public int Id { get; set; }
        
        public bool IsValid
        {
            get
            {
                return this.isValid_;
            }
            set
            {
                this.isValid_ = value;
                RaisePropertyChanged(() => IsValid);

                // Needs OnInitialize to have run, since Time is null until then.
                Time.IsValid = IsValid;
                foreach (var ch in ChannelValueList)
                {
                    ch.IsValid = IsValid;
                }
                foreach (var ch in ioChannelValueList)
                {
                    ch.IsValid = IsValid;
                }                
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected_;
            }
            set
            {
                this.isSelected_ = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public string Caption {get;set;}

        public List<CursorViewItem> ChannelValueList
        {
            get
            {
                return this.channelValueList_;
            }
            set
            {
                this.channelValueList_ = value;
            }
        }

        public List<CursorViewItem> ioChannelValueList
        {
            get
            {
                return this.iochannelValueList_;
            }
            set
            {
                this.iochannelValueList_ = value;
            }
        }

        public CursorViewItem Time { get; set; }

        public List<ChannelSettingViewModel> ChannelList {get;set;}

        public List<ChannelSettingViewModel> IOChannelList { get; set; }

        public string InvalidDisplayValue { get; set; }

        public int Index { get; set; }

        #region Private

        private bool isValid_;

        private bool isSelected_;

        private List<CursorViewItem> channelValueList_ = new List<CursorViewItem>();

        private List<CursorViewItem> iochannelValueList_ = new List<CursorViewItem>();

        #endregion

        public CursorViewItemList()
        {
        }

        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);

            CreateChannelValueList(ChannelList);
            CreateIOChannelValueList(IOChannelList);

            Time = new CursorViewItem();
            // Time readings use a fixed precision of 0.0001 instead of a unit's precision.
            Time.Precision = 0.0001;
            Time.InvalidDisplayValue = InvalidDisplayValue;
        }

        public void Update(List<ChannelSettingViewModel> channelList)
        {
            // Entries are paired by index, so channelList must keep the order used at
            // initialization and be no longer than ChannelValueList.
            for (int i = 0; i < channelList.Count; i++)
            {
                ChannelValueList[i].Precision = channelList[i].ActualMeasuringTarget.Unit.Precision;
            }
        }

        public void UpdateCursor(CursorInfo cursorInfo)
        {
            // Only the time reading changes here; the channel readings keep their values.
            Time.IsValid = cursorInfo.visible;
            Time.Value = cursorInfo.time;
        }

        private void CreateChannelValueList(List<ChannelSettingViewModel> channelList)
        {
            // The list is cleared first, so running initialization again rebuilds it rather than
            // appending.
            ChannelValueList.Clear();
            foreach (var ch in channelList)
            {
                var cursor = new CursorViewItem();
                // Precision is copied once from the channel's current unit; Update refreshes it
                // later.
                cursor.Precision = ch.ActualMeasuringTarget.Unit.Precision;
                cursor.InvalidDisplayValue = InvalidDisplayValue;
                ChannelValueList.Add(cursor);
            }
        }

        /// <summary>
        /// io
        /// </summary>
        private void CreateIOChannelValueList(List<ChannelSettingViewModel> channelList)
        {
            ioChannelValueList.Clear();
            foreach (var ch in channelList)
            {
                var cursor = new CursorViewItem();
                // IO readings get no precision, so theirs stays at the default 0.
                cursor.InvalidDisplayValue = InvalidDisplayValue;
                ioChannelValueList.Add(cursor);
            }
        }
    }
}
