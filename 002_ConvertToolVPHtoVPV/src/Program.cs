/*
 * Starts the Windows Forms application with visual styles and TextRenderer-based text by default,
 * running a FunctionCall form as the main window.
 */
using System;
using System.Windows.Forms;

namespace ConvertTool_VPHtoVPV
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FunctionCall());
        }
    }
}
