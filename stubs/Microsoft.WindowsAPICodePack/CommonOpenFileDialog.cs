// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell.dll, namespace
// Microsoft.WindowsAPICodePack.Dialogs), which NuGet does not serve here. Only the members the
// project calls: the open dialog as a folder picker or file picker, shown with the Windows Forms
// dialogs, returning the path chosen.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// The folder (folder picker) or file chosen
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? "" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileName = dialog.SelectedPath;
                }
            }
            else
            {
                using (var dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory ?? "" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileName = dialog.FileName;
                }
            }
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }
}
