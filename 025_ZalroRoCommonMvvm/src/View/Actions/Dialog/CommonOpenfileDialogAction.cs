/*
 * Shows a folder picker or a file picker and returns the chosen path, or an empty string on cancel
 * or any exception. Both methods open in the directory stored under the "currentdirectory" setting
 * and write the new location back to it after a successful choice, so either dialog reopens where
 * the last one left off.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using System;
using System.IO;

namespace ZalroRo.Common.Mvvm.View.Actions.Dialog
{
    /// <summary>
    /// 共通の呼出しコード
    /// </summary>
    public static class CommonOpenFileDialogAction
    {
        /// <summary>
        /// フォルダ選択処理
        /// </summary>
        public static string SelectFolderProc()
        {
            string result = "";

            try
            {
                using (var dialog = new CommonOpenFileDialog())
                {
                    //初期化ディクトリを設定
                    var initialDir = Settings.GetValue("currentdirectory").ToString();
                    // Example: a stored path to a folder that no longer exists fails this check,
                    // so the dialog opens in the user's Personal folder instead.
                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    dialog.InitialDirectory = initialDir;

                    //ディクトリ選択型
                    dialog.IsFolderPicker = true;

                    //タイトル
                    dialog.Title = LanguageXmlSettings.getTranslatedValue("_@_cloudSelectFolderDialog");
                    //OKボタンが押された場合
                    if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        // For a folder picker FileName is the chosen folder itself, so it is
                        // stored unchanged as the next starting directory.
                        result = dialog.FileName;

                        //カレントディレクトリを更新
                        Settings.SetValue("currentdirectory", result, true);
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                // A failure while reading the setting or showing the dialog yields the empty
                // string, the same as a cancel.
                return result;
            }
        }

        /// <summary>
        /// ファイル選択処理
        /// </summary>
        public static string SelectFileProc()
        {
            string result = "";

            try
            {
                //OpenFileDialogクラスのインスタンスを作成
                using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
                {
                    //初期化ディクトリを設定
                    var initialDir = Settings.GetValue("currentdirectory").ToString();
                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    ofd.InitialDirectory = initialDir;

                    // The filter string comes from the language settings, so the offered file
                    // types follow the loaded language file.
                    ofd.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPV_DISC_LINEAR");
                    ofd.RestoreDirectory = true;

                    //ダイアログを表示する
                    if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        //OKボタンがクリックされたとき、選択されたファイル名を取得する
                        result = ofd.FileName;

                        //カレントディレクトリを更新
                        var curDir = Path.GetDirectoryName(result);
                        // Only the file's directory is stored, e.g. choosing C:\data\a.txt saves
                        // C:\data, whereas the folder picker saves the choice itself.
                        Settings.SetValue("currentdirectory", curDir, true);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only written to the console, and the caller still gets the empty
                // string.
                Console.WriteLine(e.Message);
            }

            return result;
        }
    }
}
