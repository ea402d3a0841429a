/*
 * Wraps a language resource entry for the language list; callers read the wrapped language through
 * Model.
 */
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Resource.Language;

namespace ZalroRo.DataEditingSoftware.ViewModels.SwitchLanguage
{
    public class DisplayLanguageViewItem : DynamicViewModel<Language>
    {
        public DisplayLanguageViewItem(Language language) :
            base(language)
        {
        }
    }
}
