/*
 * Lets the user pick the display language. On initialization it lists each language whose words
 * file exists and loads as XML, marking the current language as selected. Choosing a language
 * updates the selection and the CurrentCulture setting in memory. The setting is written to
 * storage only on uninitialization, and only when saving is allowed, a language is selected and
 * the setting name exists.
 */
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Resource.Language;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Xml;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.SwitchLanguage
{
    public class SwitchLanguageViewModel : ViewModelBase
    {
        /// <summary>
        /// The event id used when logging a words file that fails to load.
        /// </summary>
        private const int LOG_EVENT_ID = 31164;

        /// <summary>
        /// 言語切り替えコマンド
        /// </summary>
        private DelegateCommand<DisplayLanguageViewItem> switchLanguageCommand_;

        private ObservableCollection<DisplayLanguageViewItem> languages_ =
            new ObservableCollection<DisplayLanguageViewItem>();

        /// <summary>
        /// 選択中の言語を取得する。
        /// </summary>
        public DisplayLanguageViewItem SelectedLanguage { get; private set; }

        /// <summary>
        /// 言語情報を取得する
        /// </summary>
        public ObservableCollection<DisplayLanguageViewItem> Languages
        {
            get
            {
                return languages_;
            }
        }

        /// <summary>
        /// ユーザ設定情報の保存を行うかを返す
        /// </summary>
        public bool CanSaveUserConfig { get; set; }

        /// <summary>
        /// 言語を切り替えるコマンド
        /// </summary>
        public ICommand SwitchLanguageCommand
        {
            get
            {
                if (switchLanguageCommand_ == null)
                {
                    // The command parameter is the clicked list item.
                    switchLanguageCommand_ = new DelegateCommand<DisplayLanguageViewItem>(SwitchLanguage);
                }
                return switchLanguageCommand_;
            }
        }

        public SwitchLanguageViewModel()
        {
            // Saving is on by default. A caller can turn it off to skip the Save on close,
            // although SwitchLanguage has already changed the in-memory value.
            CanSaveUserConfig = true;
        }

        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);
            LanguageResource resource = LanguageResource.Instance;
            foreach (Language language in resource.Languages)
            {
                string languagesPath = language.WordsFilePath;
                // Languages without a words file are left out of the list entirely.
                if (!File.Exists(languagesPath))
                {
                    continue;
                }

                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(languagesPath);
                }
                catch (Exception e)
                {
                    // Any load or parse failure is logged, and that language is left out of the
                    // list.
                    Logger.InformationException(LOG_EVENT_ID, e);
                    continue;

                }

                DisplayLanguageViewItem item = new DisplayLanguageViewItem(language);
                languages_.Add(item);
                // If the current language was left out, SelectedLanguage stays null and nothing is
                // saved on close.
                if (resource.CurrentLanguage == language)
                {
                    SelectedLanguage = item;
                }
            }
        }

        protected override void OnUninitialize(object parameter)
        {
            if (CanSaveUserConfig && SelectedLanguage != null)
            {
                // ユーザが選択した言語を記憶させるために設定を保存する
                if (Settings.ContainsName("CurrentCulture"))
                {
                    // The choice is stored by the language's resource name.
                    Settings.SetValue("CurrentCulture", SelectedLanguage.Model.ResourceName, false);
                    Settings.Save();
                }
            }

            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// Updates the selection and the setting in memory only. The value reaches storage when
        /// OnUninitialize calls Save.
        /// </summary>
        private void SwitchLanguage(DisplayLanguageViewItem language)
        {
            SelectedLanguage = language;

            if (Settings.ContainsName("CurrentCulture"))
            {
                Settings.SetValue("CurrentCulture", language.Model.ResourceName, false);
            }
        }
    }
}
