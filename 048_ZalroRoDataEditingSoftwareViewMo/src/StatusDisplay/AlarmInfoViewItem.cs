/*
 * A view item for one alarm entry. It adds an alarm number, held both as text and as an integer,
 * to the base status item. It re-announces the text form each time the base reflects new
 * communication values.
 */
using System.Linq.Expressions;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class AlarmInfoViewItem : StatusInfoViewItem
    {
        private string alarmNo_ = string.Empty;

        public string AlarmNo
        {
            get
            {
                return alarmNo_;
            }
            set
            {
                alarmNo_ = value;
            }
        }

        public int AlarmNoValue { get; set; }

        public AlarmInfoViewItem(Item setting) :
            base(setting)
        {
        }

        /// <summary>
        /// 通信値を表示に反映する
        /// </summary>
        public override void Reflect()
        {
            base.Reflect();

            // Only AlarmNo is re-announced here; this class raises no change notice for
            // AlarmNoValue.
            RaisePropertyChanged(() => AlarmNo);
        }
    }
}
