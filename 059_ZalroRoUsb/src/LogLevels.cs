namespace ZalroRo.Usb
{
	/// <summary>
	/// デバッグログの出力レベル設定値
	/// </summary>
	public enum LogLevels
	{
		/// <summary>
		/// クリティカル [Critical]
		/// </summary>
		Critical = 0,

		/// <summary>
		/// エラー [Error]
		/// </summary>
		Error = 1,

		/// <summary>
		/// 警告 [Warning]
		/// </summary>
		Warning = 2,

		/// <summary>
		/// インフォメーション [Information]
		/// </summary>
		Information = 3,

		/// <summary>
		/// すべて [All]
		/// </summary>
		All=99
	}
}
