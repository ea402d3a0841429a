using System;
using System.Windows.Forms;

namespace CommonUpdateTool
{
	internal static class Program
	{
		/// <summary>
		/// 起動: 第1引数はJSON形式の指示 (例: {"api":"get_update_list","app_type":"DES",...})
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm(args));
		}
	}
}
