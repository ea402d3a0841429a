/*
 * Pairs one configured gain's number and translated caption with its own notch filter view item.
 * Initialize fills all three from the gain configuration and init info, and Reflect refreshes only
 * the filter's display.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    public class GainViewItem : NotificationBase
    {
        private NotchFilterViewItem notchFilter_ = new NotchFilterViewItem();

        public int No { get; private set; }
        public string Caption { get; private set; }

        public NotchFilterViewItem NotchFilter
        {
            get { return notchFilter_; }
        }

        public GainViewItem()
        {
        }

        public void Initialize(Gain gain, NotchFilterViewItemInitInfo initInfo)
        {
            Caption = LanguageXmlSettings.getTranslatedValue(gain.Caption);
            No = gain.No;
            notchFilter_.Initialize(initInfo);

            // Only Caption raises a change notification; No is set without one.
            RaisePropertyChanged(() => Caption);
        }

        public void Reflect()
        {
            notchFilter_.Reflect();
        }
    }
}
