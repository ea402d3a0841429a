/*
 * A "?" button that starts the hh process with the current language's help file path on each
 * click. IsRunningHelp and Unload find processes by that name, so they also see viewer windows
 * that this button did not start.
 */
using System.Diagnostics;
using System.Windows.Controls;
using ZalroRo.Resource.Language;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ヘルプボタン(表示言語のヘルプファイルを開く)
    /// </summary>
    public class HelpControl : Button
    {
        /// <summary>
        /// ヘルプビューアのプロセス名
        /// </summary>
        private const string HELP_PROCESS_NAME = "hh";

        public HelpControl()
        {
            Content = "?";
        }

        /// <summary>
        /// ヘルプファイルが開いているか
        /// </summary>
        public static bool IsRunningHelp()
        {
            return Process.GetProcessesByName(HELP_PROCESS_NAME).Length > 0;
        }

        /// <summary>
        /// 開いているヘルプファイルを閉じる
        /// </summary>
        public void Unload()
        {
            foreach (Process process in Process.GetProcessesByName(HELP_PROCESS_NAME))
            {
                // CloseMainWindow only asks each window to close and does not wait for the process
                // to exit.
                process.CloseMainWindow();
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The path is wrapped in quotes so a path with spaces stays one argument. Each click
            // starts another process.
            Process.Start(HELP_PROCESS_NAME + ".exe", "\"" + LanguageResource.Instance.CurrentLanguage.HelpFilePath + "\"");
        }
    }
}
