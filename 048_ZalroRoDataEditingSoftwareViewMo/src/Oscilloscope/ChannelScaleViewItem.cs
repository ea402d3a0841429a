/*
 * Builds the list of scale entries for one channel from either a Scales or an Offsets setting. The
 * entry whose No equals the setting's InitNo becomes the selected Scale. ScaleIndex recomputes the
 * selection's position on each read. UpdateFromInputData selects the entry whose value matches an
 * incoming number exactly.
 */
#region Using

using System.Collections.Generic;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class ChannelScaleViewItem
    {
        public string Caption { get; set; }

        public ScaleViewItem Scale { get; set; }

        public List<ScaleViewItem> ScaleList
        {
            get
            {
                return this.scaleList_;
            }
            set
            {
                this.scaleList_ = value;
            }
        }

        public int ScaleIndex
        {
            get
            {
                // Returns -1 when Scale is null or not in the list, for example when no entry
                // matched InitNo.
                return this.ScaleList.FindIndex(s=>s == Scale);
            }
        }

        #region Private

        private List<ScaleViewItem> scaleList_ = new List<ScaleViewItem>();

        #endregion

        public ChannelScaleViewItem(string caption, Scales scales)
        {
            Caption = caption;
            CreateScaleList(scales);
        }

        public ChannelScaleViewItem(string caption, Offsets offsets)
        {
            Caption = caption;
            CreateScaleList(offsets);
        }

        public void UpdateFromInputData(double scale)
        {
            // Uses exact double equality; without a match the current selection is left unchanged.
            var newScale = ScaleList.Find(s => s.Value == scale);
            if (newScale != null)
            {
                Scale = newScale;
            }
        }

        private void CreateScaleList(Scales scales)
        {
            foreach (var scale in scales.ValueList)
            {
                var scaleItem = new ScaleViewItem(scale.Caption, scale.Value);
                ScaleList.Add(scaleItem);
                // If several entries share InitNo the last one wins; if none does, Scale stays
                // null.
                if (scale.No == scales.InitNo)
                {
                    Scale = scaleItem;
                }
            }
        }

        private void CreateScaleList(Offsets offsets)
        {
            foreach (var offset in offsets.ValueList)
            {
                var scaleItem = new ScaleViewItem(offset.Caption, offset.Value);
                ScaleList.Add(scaleItem);
                if (offset.No == offsets.InitNo)
                {
                    Scale = scaleItem;
                }
            }
        }
    }
}
