/*
 * Opens a localized compiled help file at a keyword. ShowHelp maps the language number to a
 * culture folder under Resources\CommonData beside the executable and to the expected file name.
 * It then scans that folder for an exact name match and opens the first hit through the keyword
 * index. When no file matches, or the folder cannot be read, it shows an error dialog with texts
 * from FunctionCall.GetLanguage instead.
 */
using System.Windows.Forms;

namespace ConvertTool_VPHtoVPV
{
    class HelpControl
    {
        public static void ShowHelp(int Language,string KeyWord)
        {
            string helpFilePath = "";
            string strExePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string checkString = "Lannoza ConvertTool_VPHtoVPV ";
            string directoryPath = System.IO.Path.Combine(strExePath, "Resources", "CommonData");
            // Only 0 to 4 are mapped. Any other number leaves the path at CommonData itself and
            // adds no language word, so the search there looks for a name with two spaces before
            // Help.chm.
            switch (Language)
            {
                case 0: // Japanese
                    checkString += "Japanese";
                    directoryPath = System.IO.Path.Combine(directoryPath, "ja-JP");
                    break;
                case 1: // English
                    checkString += "English";
                    directoryPath = System.IO.Path.Combine(directoryPath, "en-US");
                    break;
                case 2: // Chinese(Simplified)
                    checkString += "Chinese(simplified)";
                    directoryPath = System.IO.Path.Combine(directoryPath, "zh-CN");
                    break;
                case 3: // Chinese(Traditional)
                    checkString += "Chinese(traditional)";
                    directoryPath = System.IO.Path.Combine(directoryPath, "zh-TW");
                    break;
                case 4: // Korean
                    checkString += "Korean";
                    directoryPath = System.IO.Path.Combine(directoryPath, "ko-KR");
                    break;
            }
            // The file name must match exactly, case included, for example "Lannoza
            // ConvertTool_VPHtoVPV English Help.chm" under en-US.
            checkString += " Help.chm";
            // Directory.GetFiles throws when the folder does not exist, and the catch turns that
            // into the same missing-file message as an unmatched search.
            try
            {
                foreach (string Path in System.IO.Directory.GetFiles(directoryPath))
                {
                    if (checkString == System.IO.Path.GetFileName(Path))
                    {
                        helpFilePath = Path;
                        // A new, unattached Control serves as the parent, and
                        // HelpNavigator.KeywordIndex opens the index at KeyWord.
                        System.Windows.Forms.Help.ShowHelp(new Control(), helpFilePath, HelpNavigator.KeywordIndex, KeyWord);
                        return;
                    }
                }
                MessageBox.Show(FunctionCall.GetLanguage("commonDialogNotExistsHelpFileMessage"), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch
            {
                MessageBox.Show(FunctionCall.GetLanguage("commonDialogNotExistsHelpFileMessage"), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
    }
}
