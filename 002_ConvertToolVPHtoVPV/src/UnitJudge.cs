/*
 * Checks whether the unit and decimal precision from the parameters match those read from a
 * program, turning the program's precision text into a count of decimal places. On a mismatch it
 * shows a localized error dialog and returns a code chosen by Method.
 */
using System.Windows.Forms;

namespace ConvertTool_VPHtoVPV
{
    class UnitJudge
    {
        public static int unitJudge(string Method, int ParaUnit, int ParaPrecision, string ProUnit, string ProPrecision)
        {
            // If the unit text does not parse, ReadUnit stays 0, so the first unit entry is shown
            // and compared.
            int.TryParse(ProUnit, out int ReadUnit);
            // Precision text not matched below keeps 999, which normally forces a mismatch at the
            // comparison and makes the display fall back to the raw text.
            int ReadPrecision = 999;
            // Maps a step size to its number of decimal places, for example "0.01" gives 2.
            switch (ProPrecision)
            {
                case "1":
                    ReadPrecision = 0;
                    break;
                case "0.1":
                    ReadPrecision = 1;
                    break;
                case "0.01":
                    ReadPrecision = 2;
                    break;
                case "0.001":
                    ReadPrecision = 3;
                    break;
                case "0.0001":
                    ReadPrecision = 4;
                    break;
                case "0.00001":
                    ReadPrecision = 5;
                    break;
                case "0.000001":
                    ReadPrecision = 6;
                    break;
                case "0.0000001":
                    ReadPrecision = 7;
                    break;
            }

            // Both lists are split on '|' and indexed by unit number and by decimal places.
            string[] strDispUnit = FunctionCall.GetLanguage("settings.common_unit_setting_units").Split('|');
            string[] strDispPrecision = FunctionCall.GetLanguage("parameter.A_DISC_candidate_P161.3").Split('|');


            // Both units and precisions are used as indexes into the localized lists. A program
            // precision outside its list is shown as its original text.
            string strUnit = strDispPrecision[ParaPrecision] + strDispUnit[ParaUnit];
            string strProgram = (ReadPrecision < strDispPrecision.Length ? strDispPrecision[ReadPrecision] : ProPrecision) + strDispUnit[ReadUnit];

            if (ParaUnit != ReadUnit || ParaPrecision != ReadPrecision)
            {
                string strMessage = FunctionCall.GetLanguage("Convert_UnitErrorMessage1") + "\r\n" +
                    FunctionCall.GetLanguage("commonParameter") + FunctionCall.GetLanguage("WizardUnitSetting") + "：" + strUnit + "\r\n" +
                    FunctionCall.GetLanguage("commonProgram") + FunctionCall.GetLanguage("WizardUnitSetting") + "：" + strProgram + "\r\n\r\n";
                // Only "para" (returns 1) and "pro" (returns 2) show the dialog; any other Method
                // returns 0 even on a mismatch.
                if (Method == "para")
                {
                    strMessage += FunctionCall.GetLanguage("Convert_UnitErrorMessage2");
                    MessageBox.Show(strMessage, FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 1;
                }
                else if (Method == "pro")
                {
                    strMessage += FunctionCall.GetLanguage("Convert_UnitErrorMessage3");
                    MessageBox.Show(strMessage, FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 2;
                }
            }

            // Zero means the settings matched or Method was not recognized.
            return 0;
        }
    }
}
