#region "説明"
// 共通処理（単独で使用可）
#endregion

#region "Imports"
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.WindowsAPICodePack.Dialogs;
using ICSharpCode.SharpZipLib.Zip;
using System.Net;
using System.Management;
#endregion

namespace CommonUpdateTool.Utility
{
	/// <summary>
	/// Provides static helpers for the update tool: JSON conversion of string dictionaries, a reply
	/// dictionary that is filled during a run and written to an anonymous pipe, splitting of
	/// delimiter-separated strings, OS and file information queries, DataGridView setup, ZIP and
	/// XML loading, and file, folder and process operations. The one piece of shared state is
	/// CmdReply. SetReplyData fills it, and OutputReplyData serializes it through
	/// GetJsonStringfromDictionary and sends it, so replies must be set before output is called.
	/// Every ZIP entry path in DecompressZipToFile goes through GetEntryPathInDirectory, and
	/// LoadXmlDocument tries DecompressZipToXml before a plain XML load. Most methods catch
	/// exceptions, usually log them through SaveLog.AddLogInfo, and return a fallback such as "",
	/// false or an empty object instead of throwing.
	/// </summary>
	public static class UtilityGeneral
	{
		//応答データ Dictionary<key, value>
		public static Dictionary<string, string> CmdReply = new Dictionary<string, string>();

		//-----------------------------------------------------------
		//定数
		//-----------------------------------------------------------
		private const string InfoUnknown = "Unknown";

		//Zipパスワード
		public const string ZIP_PASSWORD = "ZIP_PASSWORD_PLACEHOLDER";

		//列幅の最大値
		private const int MaxColumnSize = 140;

		//送信・読込バッファサイズ
		private const int MaxResBufferSize = 2048;

		//Split情報
		public static StringSplitOptions spOption = StringSplitOptions.None;
		//カンマ区切り
		public static char[] spliterCommma = new char[] { ',' };
		//[CR+LF(改行)]区切り
		public static char[] spliterLine = new char[] { '\r', '\n' };
		//セミコロン区切り
		public static char[] spliterSemicolon = new char[] { ';' };
		//ドット区切り
		public static char[] spliterDot = new char[] { '.' };
		//パイプ区切り
		public static char[] spliterPipe = new char[] { '|' };

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// Jsonデータを文字列に変換
		/// </summary>
		/// <param name="dicData">対象Dictionary</param>
		/// <returns>変換結果</returns>
		public static string GetJsonStringfromDictionary(Dictionary<string, string> dicData)
		{
			// Stays "" when serialization throws, so callers receive an empty string rather than
			// an exception.
			var result = "";
			try
			{
				var options = new JsonSerializerOptions
				{
					Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
					WriteIndented = false,
				};
				// Every double quote is then backslash-escaped, so {"k":"v"} comes back as
				// {\"k\":\"v\"}. OutputReplyData undoes exactly this step before sending.
				result = JsonSerializer.Serialize(dicData, options).Replace("\"", "\\\"");
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetJsonStringfromDictionary", "Exception", "", e.Message);
			}
			return result;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// JsonストリングからDictionaryを取得
		/// </summary>
		/// <param name="jsonData">対象Json文字列</param>
		/// <returns>変換結果</returns>
		public static Dictionary<string, string> GetDictionaryfromJsonString(string jsonData)
		{
			// Null or empty input returns this empty dictionary. A parse failure returns it too,
			// because the assignment below never completes.
			var result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(jsonData))
			{
				return result;
			}

			try
			{
				// Every value must be a JSON string; a number or nested object as a value makes
				// this throw, and the empty dictionary is returned after logging. The JSON literal
				// null deserializes to null, which is returned as is.
				result = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonData);
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetDictionaryfromJsonString", "Exception", jsonData, e.Message);
			}
			return result;
		}

		// <summary>
		/// Unicodeエスケープシーケンスを日本語表記に変換
		/// </summary>
		/// <param name="input">対象Json文字列</param>
		/// <returns>変換結果</returns>
		public static string DecodeUnicodeEscapes(string input)
		{
			return Regex.Replace(input, @"\\u([0-9A-Fa-f]{4})", match =>
			{
				int codePoint = int.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
				// Four hex digits never exceed 0xFFFF, but a value in the surrogate range D800 to
				// DFFF makes ConvertFromUtf32 throw, and that exception leaves this method.
				return char.ConvertFromUtf32(codePoint);
			});
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// key=valueフォーマット 戻り値を保存
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="value">設定する値</param>
		public static void SetReplyData(string key, string value)
		{
			// Only this key accumulates values; every other key is simply overwritten by the last
			// call.
			const string KEY_RESPONSE_CODE = "response_code";
			try
			{
				//まだ[Response_Code]が未設定、かつ、比較対象[Response_Code]が上書きしようとしているもの
				if (KEY_RESPONSE_CODE == key)
				{
					// The first response_code is stored as given. A later one is appended with a
					// pipe only when it is not already an element, so "200", "404", "200" gives
					// "200|404".
					if (!CmdReply.ContainsKey(key))
					{
						//新規セット
						CmdReply[key] = value;
					}
					else if (IsContainsString(CmdReply[key], value, '|') == false)
					{
						//追記セット
						CmdReply[key] = CmdReply[key] + "|" + value;
					}
					// Returning here keeps response_code away from the plain overwrite below.
					return;
				}

				//初期セット以外（すでに[Response_Code]が入っているデータで途中で戻り値を上書きしない）
				CmdReply[key] = value;
			}
			catch (Exception ex)
			{
				// A failure leaves CmdReply as it was before this call.
				SaveLog.AddLogInfo("SetReplyData", "Exception", "", ex.Message);
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// key=value戻り値フォーマットをJsonに戻し出力
		/// </summary>
		public async static Task OutputReplyData()
		{
			try
			{
				// Serializes the shared CmdReply; if serialization fails the result is "" and only
				// the end marker is sent.
				string strReply = GetJsonStringfromDictionary(CmdReply);
				// Reverses the quote escaping added by GetJsonStringfromDictionary so the pipe
				// receives plain JSON.
				strReply = strReply.Replace("\\\"", "\"");
				// The pipe handle string comes from MainForm.ArgData under "pipe_handle". If it is
				// missing or empty, nothing is sent and the event is only logged.
				if (!MainForm.ArgData.TryGetValue("pipe_handle", out string pipeHandle) || string.IsNullOrEmpty(pipeHandle))
				{
					SaveLog.AddLogInfo("OutputReplyData", "", "", "pipeHandle_Null");
					return;
				}

				// Opens the write side of an anonymous pipe from the handle string of a pipe
				// created by another process. Both pipe and writer are disposed when the block
				// ends.
				using (var pipeClient = new AnonymousPipeClientStream(PipeDirection.Out, pipeHandle))
				using (var writer = new StreamWriter(pipeClient))
				{
					// AutoFlush pushes every write through at once. The explicit flushes below
					// repeat this after each chunk.
					writer.AutoFlush = true;
					int length = strReply.Length;
					// Splits the reply into pieces of at most MaxResBufferSize characters; a
					// 5000-character reply goes out as 2048, 2048 and 904. WriteLineAsync adds a
					// line terminator after each piece, so the JSON reaches the reader spread over
					// several lines.
					for (int i = 0; i < length; i += MaxResBufferSize)
					{
						var chunk = strReply.Substring(i, Math.Min(MaxResBufferSize, length - i));
						await writer.WriteLineAsync(chunk);
						await writer.FlushAsync();
						// Pauses 10 ms between pieces, so a long reply takes at least 10 ms per
						// chunk to send.
						await Task.Delay(10); // 10ms待機（任意）
					}

					// 終端として "<END>" を送る
					await writer.WriteLineAsync("<END>");
					// The "<END>" line tells the reading side that the reply is complete; it is
					// sent even when the reply is empty.
					await writer.FlushAsync();
				}
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("OutputReplyData", "Exception", "", ex.Message);
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// Hashで取得した情報をパイプ区切り現オブジェクトで取得する
		/// </summary>
		/// <param name="orgData">対象データ</param>
		/// <param name="splitData">区切り文字</param>
		/// <param name="index">インデックス番号</param>
		/// <returns>取得したデータ</returns>
		public static string GetSplitString(string orgData, char[] splitData, int index)
		{
			// Returned unchanged when the input is null or empty, the index is out of range, or
			// splitting throws.
			var resultStr = "";
			string[] splitStr = null;
			try
			{
				//分割したデータを取得
				if (!string.IsNullOrEmpty(orgData))
				{
					// Split with a char array breaks on any one of the characters. With
					// spliterLine, "a\r\nb" gives ["a", "", "b"], so index 1 is "" and "b" is at
					// index 2.
					splitStr = orgData.Split(splitData);
				}

				//指定した[Index番号]の文字列を取得
				if (splitStr != null && index >= 0 && index < splitStr.Length)
				{
					// Negative and too-large indexes are rejected above, so this never throws for
					// a bad index.
					resultStr = splitStr[index];
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("GetSplitString", "Exception", "", e.Message);
			}
			return resultStr;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 対象キーに検索文字が含まれるか調べる(Hashで取得した情報をパイプ区切り現オブジェクトで取得して調べる)
		/// </summary>
		/// <param name="orgData">対象データ</param>
		/// <param name="searchData">検索文字列</param>
		/// <param name="splitData">区切り文字</param>
		/// <returns>取得したデータ</returns>
		public static bool IsContainsString(string orgData, string searchData, char splitData)
		{
			// False for null or empty data, as well as when no element matches.
			bool resultFlg = false;
			try
			{
				if (!string.IsNullOrEmpty(orgData))
				{
					string[] splitStr = orgData.Split(splitData);
					// This is an exact element match, not a substring search: "200|404" contains
					// "404" but not "40".
					resultFlg = splitStr.Contains(searchData);
				}
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("IsContainsString", "Exception", "", e.Message);
				resultFlg = false;
			}
			return resultFlg;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// パスを結合して返す
		/// </summary>
		/// <param name="settingValue">iniで取得した値(JSON_PATH)</param>
		public static string GetSplitPath(string settingValue)
		{
			string resultData = "";
			// Joins the pipe-separated segments one by one with Path.Combine, so
			// "data|json|a.json" becomes data\json\a.json on Windows. A rooted segment discards
			// everything before it. A null setting throws here and is not caught.
			foreach (var path in settingValue.Split(spliterPipe))
			{
				resultData = Path.Combine(resultData, path);
			}
			return resultData;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DB[yyyy/MM/dd HH:mm:ss]の文字列から、OS表記の日付を生成する
		/// </summary>
		/// <param name="strDateTime">日付文字列[yyyy/MM/dd HH:mm:ss]</param>
		public static string GetCultureDate(string strDateTime)
		{
			var convertDate = "";
			try
			{
				// SelectedLanguage must be a culture name known to .NET. Otherwise this throws and
				// the method returns "" after logging.
				var osInfo = CultureInfo.GetCultureInfo(UtilityResources.SelectedLanguage);
				// Needs the exact pattern "yyyy/MM/dd HH:mm:ss" with zero-padded fields and a
				// 24-hour clock; a value missing the seconds or the padding fails the parse.
				if (DateTime.TryParseExact(strDateTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
				{
					// The "d" format gives the culture's short date pattern, so the time part is
					// dropped.
					convertDate = dt.ToString("d", osInfo);
				}
				else
				{
					// Text that does not parse is shown as it came in rather than blanked.
					convertDate = strDateTime;
				}
				return convertDate;
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetCultureDate", "Exception", "", e.Message);
			}
			return convertDate;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 端末名を取得
		/// </summary>
		public static string GetPCDeviceName()
		{
			// There is no catch here, so a failure from Dns.GetHostName reaches the caller.
			return Dns.GetHostName();
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// OS情報を取得
		/// </summary>
		public static string GetOSEditionName()
		{
			try
			{
				// Queries WMI and uses only the first Win32_OperatingSystem instance returned.
				using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
				{
					var os = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
					if (os != null)
					{
						// The bitness comes from the running environment, not from WMI, and is
						// appended after the Caption.
						string osArch = Environment.Is64BitOperatingSystem ? "64bit" : "32bit";
						return os["Caption"].ToString() + " " + osArch;
					}
					else
					{
						return InfoUnknown;
					}
				}
			}
			catch (Exception ex)
			{
				// This failure goes to the console, not to SaveLog, and the caller sees "Unknown".
				Console.WriteLine(ex.Message);
				return InfoUnknown;
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// OS BuildNumberを取得
		/// </summary>
		public static string GetOSBuildNumber()
		{
			// "Unknown" is returned when WMI yields no instance or throws.
			string osBuildNumber = InfoUnknown;
			try
			{
				using (var managementClass = new ManagementClass("Win32_OperatingSystem"))
				{
					using (var instances = managementClass.GetInstances())
					{
						foreach (ManagementBaseObject instance in instances)
						{
							// With several instances, the last one's BuildNumber wins.
							osBuildNumber = instance["BuildNumber"].ToString();
						}
					}
				}
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetOSBuildNumber", "Exception", "", e.Message);
			}
			return osBuildNumber;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// OS localeを取得
		/// </summary>
		public static string GetOSLocaleInfo()
		{
			string osLocaleName = InfoUnknown;
			try
			{
				// Reports the current thread's culture name, which is not necessarily
				// UtilityResources.SelectedLanguage.
				osLocaleName = CultureInfo.CurrentCulture.Name;
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetOSLocaleInfo", "Exception", "", e.Message);
			}
			return osLocaleName;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// ファイルバージョンを取得
		/// </summary>
		/// <param name="filePath">ファイルのフルパス</param>
		public static string GetFileVersion(string filePath)
		{
			string version = "";
			// A missing file gives "" without logging.
			if (!File.Exists(filePath))
			{
				return version;
			}

			try
			{
				// A file without a version resource has a null FileVersion. The Split below then
				// throws, and the null is what gets returned after logging.
				version = FileVersionInfo.GetVersionInfo(filePath).FileVersion;
				string[] versions = version.Split(spliterDot);
				if (versions.Length >= 3)
				{
					version = string.Join(".", versions, 0, 3);
				}
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetFileVersion", "Exception", "", e.Message);
			}
			return version;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DataGridViewの共通設定を行う
		/// </summary>
		/// <param name="dataGridView">DataGridView</param>
		public static void CommonDataGridSetting(DataGridView dataGridView)
		{
			//DataGridViewの行の追加・削除・サイズ変更を不可にする
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.AllowUserToResizeRows = false;

			//ヘッダのビジュアルスタイルを使用しない
			dataGridView.EnableHeadersVisualStyles = false;

			//DataGridViewの背景色をグレーにする
			dataGridView.BackgroundColor = SystemColors.ControlLight;

			//DataGridViewのヘッダーを中央寄せにする
			dataGridView.ColumnHeadersDefaultCellStyle.SelectionBackColor
				= dataGridView.ColumnHeadersDefaultCellStyle.BackColor;
			// Only columns that already exist are changed, so call this after the columns are
			// added. Setting SelectionBackColor to BackColor above keeps a header from showing a
			// highlight colour.
			foreach (DataGridViewColumn column in dataGridView.Columns)
			{
				column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
			}

			//DataGridViewの枠線を表示する
			dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.Single;

			//DataGridViewの選択は行単位で行う
			dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// Row headers are hidden and column headers shown, so the grid starts at the first
			// data column.
			dataGridView.RowHeadersVisible = false;
			dataGridView.ColumnHeadersVisible = true;

			//DataGridViewの折り返しは行わない
			dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			// Clearing CurrentCell removes the initial selection highlight; with MultiSelect off,
			// at most one row can be selected later.
			dataGridView.CurrentCell = null;      // 現在のセルなし
			dataGridView.MultiSelect = false;     // 複数選択不可
			dataGridView.TabStop = false;         // Tabキーでフォーカス不可
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DataGridViewの項目幅を内容に応じて設定する
		/// </summary>
		/// <param name="dataGridView">データグリッドビュー</param>
		public static void SetDataGridViewSize(DataGridView dataGridView)
		{
			int columnSize = 0;
			// Each titled column is sized in three steps: AllCells measures the content, the
			// measured width plus 10 is kept, and the column is switched to None with a fixed
			// width.
			for (int i = 0; i < dataGridView.Columns.Count; i++)
			{
				// Columns with empty header text keep their current width and sizing mode.
				if (string.IsNullOrEmpty(dataGridView.Columns[i].HeaderText))
				{
					continue;
				}

				//該当項目が最大となる数値に変更
				dataGridView.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

				//予備の幅を加算
				columnSize = dataGridView.Columns[i].Width + 10;

				//固定値で設定
				dataGridView.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

				//最大幅の場合は指定した文字数で固定
				if (columnSize > MaxColumnSize)
				{
					// The width is capped at MaxColumnSize: content measured at 95 becomes 105,
					// while 180 becomes 190 and is cut to 140.
					columnSize = MaxColumnSize;
				}
				// Setting the width only after AutoSizeMode is None keeps it from being
				// recalculated later.
				dataGridView.Columns[i].Width = columnSize;
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DataGridViewにテキストのみ表示する
		/// </summary>
		/// <param name="dataGridView">データグリッドビュー</param>
		public static void SetDataGridViewTextOnly(DataGridView dataGridView, string showText)
		{
			//DataGridViewの設定
			dataGridView.BackgroundColor = SystemColors.Control;
			// Turns the grid into a plain message area: no borders, no headers and the normal
			// control background.
			dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			dataGridView.ColumnHeadersVisible = false;
			dataGridView.RowHeadersVisible = false;
			// DataSource is cleared first, because Rows.Clear is not allowed while the grid is
			// data-bound.
			dataGridView.DataSource = null;  // データソースをクリア
			dataGridView.Rows.Clear();       // 行をクリア
			dataGridView.Columns.Clear();    // 列をクリア

			//新しいDataGridViewTextBoxColumnを作成して追加
			var newColumn = new DataGridViewTextBoxColumn();
			// Columns were just cleared, so this single text column is the only one and has index
			// 0.
			dataGridView.Columns.Add(newColumn);

			//空白行を追加し設定
			if (dataGridView.Rows.Count <= 0)
			{
				// After the clears the row count is zero, so one empty row is added to hold the
				// text.
				dataGridView.Rows.Add();
			}
			dataGridView.Rows[0].Cells[0].Value = showText;
			// Fill stretches the single column across the whole grid width.
			dataGridView.Columns[dataGridView.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			//DataGridViewの制御を変更
			dataGridView.CurrentCell = null;  // 現在のセルなし
			dataGridView.ReadOnly = true;     // 変更不可
			// A disabled grid takes no clicks or focus, so the message cannot be selected. Enabled
			// and ReadOnly stay changed for any later use of the same grid.
			dataGridView.Enabled = false;     // クリック等不可
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DataGridViewのチェックボックスがチェックされているか判定する
		/// </summary>
		/// <param name="dataGridView">データグリッドビュー</param>
		/// <param name="columnName">列００列目に設定したチェックボックスの列名</param>
		public static bool IsCheckBoxCheckedDataGridView(DataGridView dataGridView, string columnName)
		{
			try
			{
				// Returns true at the first checked cell. Rows whose cell in that column is not a
				// checkbox are skipped.
				foreach (DataGridViewRow row in dataGridView.Rows)
				{
					//対象列名が作成されているか
					if (dataGridView.Columns.Contains(columnName))
					{
						//対象列名のチェックボックスがチェックされているか
						if (row.Cells[columnName] is DataGridViewCheckBoxCell checkBoxCell)
						{
							//対象列名のチェックがあるものが１つでもあれば終了
							if (Convert.ToBoolean(checkBoxCell.Value))
							{
								// A null cell value converts to false, so a box that was never set
								// counts as unchecked.
								return true;
							}
						}
					}
				}
				// False both when no box is checked and when the named column does not exist.
				return false;
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("IsCheckBoxCheckedDataGridView", "Exception", "", e.Message);
				return false;
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// DataGridViewのチェックボックスがチェックされているか判定し、指定列名の値を取得する
		/// </summary>
		/// <param name="dataGridView">データグリッドビュー</param>
		/// <param name="columnName_CheckBox">検索対象とする列名</param>
		/// <param name="columnName_GetData">取得対象とする列名</param>
		public static List<string> GetCheckBoxCheckedDataGridView(DataGridView dataGridView, string columnName_CheckBox, string columnName_GetData)
		{
			// Collects values in row order. A failure midway returns the values gathered up to
			// that row.
			List<string> retData = new List<string>();
			try
			{
				foreach (DataGridViewRow row in dataGridView.Rows)
				{
					//対象列名が作成されているか
					if (dataGridView.Columns.Contains(columnName_CheckBox))
					{
						//対象列名のチェックボックスがチェックされているか
						if (row.Cells[columnName_CheckBox] is DataGridViewCheckBoxCell checkBoxCell)
						{
							//対象列名のチェックがあるなら、対象列名のデータを保持
							if (Convert.ToBoolean(checkBoxCell.Value))
							{
								// A null value in the data column throws here. The catch then
								// returns the list built so far.
								retData.Add(row.Cells[columnName_GetData].Value.ToString());
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				SaveLog.AddLogInfo("GetCheckBoxCheckedDataGridView", "Exception", "", e.Message);
			}
			return retData;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// XMLファイルからXMLドキュメント取得
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		public static XmlDocument LoadXmlDocument(string filePath, string zipPassword)
		{
			// A missing file returns this empty document with nothing logged.
			var xmlDoc = new XmlDocument();
			try
			{
				// Checks for the file first, so a missing path never reaches the fallback XML
				// load.
				if (!File.Exists(filePath))
				{
					return xmlDoc;
				}

				//XML読み取り（Zip伸長）
				xmlDoc = DecompressZipToXml(filePath, zipPassword);
				// Tries the file as a password-protected ZIP first. Any exception, such as the
				// file not being a ZIP, leads to the plain XML load below.
				return xmlDoc;
			}
			catch
			{
				//Zip伸長でエラーの場合はＸＭＬとして読み取り（Zipじゃなかった場合はこっちを使用）
				try
				{
					// A plain XML file is loaded directly. If this also fails, the empty document
					// is returned after logging.
					xmlDoc.Load(filePath);
				}
				catch (Exception e)
				{
					SaveLog.AddLogInfo("LoadXmlDocument", "Exception", "", e.Message);
				}
			}
			return xmlDoc;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// Zipファイル解凍
		/// </summary>
		/// <param name="zipPath">Zipファイル</param>
		/// <param name="zipPassword">Zipパスワード</param>
		public static bool DecompressZipToFile(string zipPath, string unpackDir, string zipPassword)
		{
			//対象ファイルがない場合は何もしない
			if (!File.Exists(zipPath))
			{
				// Returns false for a missing archive without logging.
				return false;
			}

			// Any folder under unpackDir named after the archive, without its extension, is
			// deleted first, so files from an earlier extraction there do not remain.
			try
			{
				//デフォルトルートに"zipPath"フォルダがあれば削除を行う
				DeleteDirectory(Path.Combine(unpackDir, Path.GetFileNameWithoutExtension(zipPath)));

				using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
				using (var zis = new ZipInputStream(fs))
				{
					//パスワードが設定されている場合は設定
					if (!string.IsNullOrEmpty(zipPassword))
					{
						// The password is set only when one is given, so unencrypted archives open
						// with an empty argument.
						zis.Password = zipPassword;
					}

					ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
					// Entries are read in archive order. Each file entry is fully copied before
					// the next one is requested.
					while ((entry = zis.GetNextEntry()) != null)
					{
						if (!entry.IsDirectory)
						{
							// Resolves the entry path under unpackDir. An entry resolving outside
							// it throws, which stops the whole extraction and returns false, and
							// files already written stay in place.
							string extractPath = GetEntryPathInDirectory(unpackDir, entry.Name);
							string extractDir = Path.GetDirectoryName(extractPath);
							// Parent folders are created first, because ZIP archives do not always
							// list folder entries before their files.
							Directory.CreateDirectory(extractDir);
							using (var extractStream = new FileStream(extractPath, FileMode.Create, FileAccess.Write))
							{
								byte[] buffer = new byte[MaxResBufferSize];
								int len;
								// Copies in blocks of MaxResBufferSize bytes, the same constant
								// that sets the pipe chunk size in characters.
								while ((len = zis.Read(buffer, 0, buffer.Length)) > 0)
								{
									extractStream.Write(buffer, 0, len);
								}
							}
						}
						else
						{
							//空ディレクトリは作成
							Directory.CreateDirectory(GetEntryPathInDirectory(unpackDir, entry.Name));
						}
					}
				}
				// True only when every entry was written without an exception.
				return true;
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DecompressZipToFile", "Exception", "", e.Message);
				return false;
			}
		}

		// <summary>
		/// Zipエントリ名から展開先フォルダ内のフルパスを取得
		/// </summary>
		/// <param name="baseDir">展開先フォルダ</param>
		/// <param name="entryName">エントリ名</param>
		private static string GetEntryPathInDirectory(string baseDir, string entryName)
		{
			// An empty base directory resolves to the current working directory.
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			// The trailing separator makes the prefix test below exact, so a base of C:\out does
			// not accept C:\outside\x.
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			// GetFullPath collapses ".." segments, so an entry named "../x.txt" resolves to the
			// parent of the base.
			string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
			// The comparison ignores case, matching the case-insensitive paths of Windows.
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				// Throws rather than returning, so callers cannot write any entry that resolves
				// outside the base directory.
				throw new IOException("Entry is outside the target directory: " + entryName);
			}
			return fullPath;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// ZipファイルからXML取得
		/// </summary>
		/// <param name="zipPath">Zipファイル</param>
		/// <param name="zipPassword">Zipパスワード</param>
		public static XmlDocument DecompressZipToXml(string zipPath, string zipPassword)
		{
			// Unlike LoadXmlDocument, this method has no catch. A missing file, a wrong password
			// or bad XML throws to the caller.
			using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
			using (var zis = new ZipInputStream(fs))
			{
				// パスワードを設定
				zis.Password = zipPassword;

				using (var resultStream = new MemoryStream())
				{
					var xmlDoc = new XmlDocument();
					ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
					// Only the first entry is read. An archive without entries gives an empty
					// XmlDocument.
					if ((entry = zis.GetNextEntry()) != null) // 最初のファイルのみ
					{
						// ストリームコピー
						ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zis, resultStream, new byte[1024 * 1000]);

						// 結果ストリームの位置調整
						if (resultStream.Position > 0)
						{
							// The copy leaves the stream at its end, so the position is reset
							// before XmlDocument reads it.
							resultStream.Position = 0;
						}

						// XML読み込み
						xmlDoc.Load(resultStream);
					}
					// The returned document holds no reference to the streams, so disposing them
					// here is fine.
					return xmlDoc;
				}
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定ファイルを指定パスにコピーする
		/// </summary>
		/// <param name="sourceFolderPath">コピー元のフォルダのフルパス</param>
		/// <param name="sourceFileName">フォルダ内のコピー対象のファイル</param>
		/// <param name="copyFolderPath">コピー先のフォルダのフルパス</param>
		public static bool CopySpecifiedFile(string sourceFolderPath, string sourceFileName, string copyFolderPath)
		{
			//対象がない場合は何もしない
			if (string.IsNullOrEmpty(sourceFolderPath) || string.IsNullOrEmpty(sourceFileName) || string.IsNullOrEmpty(copyFolderPath))
			{
				// Returns false when any argument is null or empty.
				return false;
			}

			try
			{
				//対象対象ファイル（パイプ区切りの複数ファイルに対し実施）
				var sourceFilesName = sourceFileName.Split(spliterPipe);
				// Each pipe-separated name is copied from the source folder into the target folder
				// under the same name.
				foreach (var name in sourceFilesName)
				{
					//フルパスを作成
					string sourceFilePath = Path.Combine(sourceFolderPath, name);
					// The destination folder is not created here, so it must already exist.
					string destinationFilePath = Path.Combine(copyFolderPath, name);

					//指定したフォルダにコピー
					File.Copy(sourceFilePath, destinationFilePath, true);
				}
				// True only if every file copied. The first failure stops the loop, and copies
				// already made are kept.
				return true;
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("CopySpecifiedFile", "Exception", "", e.Message);
				return false;
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定フォルダ内のファイルを指定パスにコピーする
		/// </summary>
		/// <param name="sourceFolderPath">コピー元のフォルダのフルパス</param>
		/// <param name="copyFolderPath">コピー先のフォルダのフルパス</param>
		public static bool CopyAllFileInDirectory(string sourceFolderPath, string copyFolderPath)
		{
			//対象がない場合は何もしない
			if (string.IsNullOrEmpty(sourceFolderPath) || string.IsNullOrEmpty(copyFolderPath))
			{
				// Returns false when either path is null or empty.
				return false;
			}

			try
			{
				//もしコピー先フォルダが存在しない場合は作成
				if (!Directory.Exists(copyFolderPath))
				{
					// Creates the destination folder for this level, including folders that are
					// empty in the source.
					Directory.CreateDirectory(copyFolderPath);
				}

				//ファイル（ファイル数分実施）
				foreach (string file in Directory.EnumerateFiles(sourceFolderPath, "*", SearchOption.TopDirectoryOnly))
				{
					string fileName = Path.GetFileName(file);
					string destinationPath = Path.Combine(copyFolderPath, fileName);
					// Existing files in the destination are overwritten.
					File.Copy(file, destinationPath, true);
				}

				//再帰処理（フォルダ数分再帰処理を実施）
				foreach (string subDir in Directory.EnumerateDirectories(sourceFolderPath, "*", SearchOption.TopDirectoryOnly))
				{
					string dirName = Path.GetFileName(subDir);
					string destinationSubDir = Path.Combine(copyFolderPath, dirName);
					// Recurses one level at a time. The nested call's result is not checked, so an
					// error inside a subfolder is logged there while this level still returns
					// true.
					CopyAllFileInDirectory(subDir, destinationSubDir);
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("CopyAllFileInDirectory", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定フォルダに対象ファイルがあるか、ファイルサイズが一致しているか調べる
		/// </summary>
		/// <param name="folderPath">チェック対象のフォルダ（フルパス）</param>
		/// <param name="fileName">ファイル名（パイプ区切りで複数不可）</param>
		/// <param name="fileSize">ファイルサイズ（パイプ区切りで複数不可）</param>
		public static bool CheckFileSizeInDirectory(string folderPath, string fileName, string fileSize)
		{
			//対象がない場合は何もしない
			if (string.IsNullOrEmpty(folderPath) || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(fileSize))
			{
				// Returns false when any argument is null or empty.
				return false;
			}

			try
			{
				// Starts as true and becomes false on any mismatch, so every file is still checked
				// and logged.
				bool result = true;
				var fileNames = fileName.Split(spliterPipe);
				var fileSizes = fileSize.Split(spliterPipe);

				//ファイル名の配列を走査し、index対象の情報を取得
				foreach (var (value, index) in fileNames.Select((value, index) => (value, index)))
				{
					//ローカルフォルダファイルのフルパスを設定
					string filePath = Path.Combine(folderPath, value);
					// Names and sizes are matched by position. A name with no size, or an empty
					// size, is not checked: "a.dll|b.dll" with "100|" checks only a.dll.
					if (0 <= index && fileSizes.Length > index && !string.IsNullOrEmpty(fileSizes[index]))
					{
						//ローカルフォルダファイルのフルパスからファイルサイズを取得
						string localSize = GetFileSize(filePath).ToString();

						//ファイルサイズが一致しているか
						if (fileSizes[index] != localSize)
						{
							//ログを残す
							SaveLog.AddLogInfo(filePath, "CloudSize:" + fileSizes[index], "ActualSize:" + localSize, "InvalidSize");
							// A missing local file measures 0, so it fails unless the expected
							// size is "0".
							result = false;
						}
					}
				}

				// Reports true also when no name had a size to compare.
				return result;
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("CheckFileSizeInDirectory", "Exception", "", e.Message);
				return false;
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 対象ファイルのファイルサイズを取得する
		/// </summary>
		/// <param name="filePath">対象ファイル</param>
		public static long GetFileSize(string filePath)
		{
			// A missing file reports 0 rather than throwing.
			long fileSize = 0;
			if (File.Exists(filePath))
			{
				FileInfo fileInfo = new FileInfo(filePath);
				fileSize = fileInfo.Length;
			}
			return fileSize;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定したファイルを削除する
		/// </summary>
		/// <param name="filePath">対象ファイル</param>
		public static bool DeleteFile(string filePath)
		{
			//対象ファイルがない場合は何もしない
			if (!File.Exists(filePath))
			{
				// Returns false for a missing file, as it does for a failed delete.
				return false;
			}

			// Attributes are reset first because File.Delete refuses read-only files.
			try
			{
				//ファイル属性を解除
				File.SetAttributes(filePath, FileAttributes.Normal);
				//ファイル削除
				File.Delete(filePath);
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DeleteFile", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// フォルダ削除(フォルダ内すべて削除)
		/// </summary>
		/// <param name="folderPath">削除対象のフォルダ</param>
		public static bool DeleteDirectory(string folderPath)
		{
			//対象フォルダがない場合は何もしない
			if (!Directory.Exists(folderPath))
			{
				return false;
			}

			try
			{
				// Every file in the whole tree is set to Normal first, because a recursive
				// Directory.Delete fails on read-only files.
				foreach (string file in Directory.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories))
				{
					// ファイルの属性を変更
					File.SetAttributes(file, FileAttributes.Normal);
				}
				// Deletes the folder itself along with its contents. Use DeleteFilesAndDirectory
				// to keep the folder.
				Directory.Delete(folderPath, true);
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DeleteDirectory", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 該当フォルダ以下のファイルとディレクトリをすべて全てを削除（該当ディレクトリは削除しない）
		/// </summary>
		/// <param name="folderPath">フォルダパス</param>
		public static bool DeleteFilesAndDirectory(string folderPath)
		{
			//存在しない場合は終了
			if (!Directory.Exists(folderPath))
			{
				return false;
			}

			try
			{
				// Lists files and folders at every depth. Once a subfolder is deleted with all its
				// contents, later entries from inside it are neither files nor folders any more
				// and are skipped.
				var entries = Directory.EnumerateFileSystemEntries(folderPath, "*", SearchOption.AllDirectories);
				foreach (string entry in entries)
				{
					// Only files get their attributes reset. Read-only files inside a subfolder
					// that is deleted recursively can make that delete fail, and false is
					// returned.
					if (File.Exists(entry))
					{
						// 属性を変更してから削除
						File.SetAttributes(entry, FileAttributes.Normal);
						File.Delete(entry);
					}
					else if (Directory.Exists(entry))
					{
						// サブフォルダも削除
						Directory.Delete(entry, recursive: true);
					}
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DeleteFilesAndDirectory", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 該当フォルダ以下のファイルのみ削除（フォルダは削除しない）
		/// </summary>
		/// <param name="folderPath">フォルダパス</param>
		public static bool DeleteFilesInDirectory(string folderPath)
		{
			//存在しない場合は終了
			if (!Directory.Exists(folderPath))
			{
				return false;
			}

			try
			{
				// Only the top level is scanned. Subfolders and their files are left alone.
				var entries = Directory.EnumerateFileSystemEntries(folderPath, "*", SearchOption.TopDirectoryOnly);
				foreach (string entry in entries)
				{
					if (File.Exists(entry))
					{
						// 属性を変更してから削除
						File.SetAttributes(entry, FileAttributes.Normal);
						File.Delete(entry);
					}
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DeleteFilesInDirectory", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定ファイルを削除する
		/// </summary>
		/// <param name="folderPath">フォルダパス</param>
		/// <param name="fileName">ファイル名</param>
		public static bool DeleteSpecifiedFiles(string folderPath, string fileName)
		{
			//存在しない場合は終了
			if (!Directory.Exists(folderPath))
			{
				return false;
			}

			try
			{
				// Deletes top-level files whose names begin with the given text, compared with the
				// current culture: "log" matches log.txt, log_old.txt and logger.dll.
				var entries = Directory.EnumerateFileSystemEntries(folderPath, "*", SearchOption.TopDirectoryOnly)
				.Where(file => Path.GetFileName(file).StartsWith(fileName));
				foreach (string entry in entries)
				{
					if (File.Exists(entry))
					{
						// 属性を変更してから削除
						File.SetAttributes(entry, FileAttributes.Normal);
						File.Delete(entry);
					}
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("DeleteSpecifiedFiles", "Exception", "", e.Message);
				return false;
			}
			return true;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 指定フォルダ内のファイルと重複しない名前にする
		/// </summary>
		/// <param name="originalPath">元データのフルパス</param>
		/// <param name="suffix">インクリメントで重複回避するサフィックス</param>
		public static string GetUniqueFilePath(string originalPath, string suffix)
		{
			// A root path or a bare file name gives a null or empty folder here, and Path.Combine
			// below then builds a path relative to the current directory.
			string dir = Path.GetDirectoryName(originalPath);
			string baseName = Path.GetFileNameWithoutExtension(originalPath);
			string ext = Path.GetExtension(originalPath);

			string newName = baseName + suffix + ext;
			string newPath = Path.Combine(dir, newName);
			// Numbering starts at 2: for report.pdf with suffix "_bak" the candidates are
			// report_bak.pdf, then report_bak_2.pdf, report_bak_3.pdf and so on.
			int count = 2;

			// Only existing files are checked, not folders, and the name is not reserved, so a
			// file created later with that name is not noticed.
			while (File.Exists(newPath))
			{
				newName = $"{baseName}{suffix}_{count}{ext}";
				newPath = Path.Combine(dir, newName);
				count++;
			}
			return newPath;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// フォルダダイアログ経由でフォルダを選択する
		/// </summary>
		public static string SelectFolderProc()
		{
			string folderPath = "";
			try
			{
				using (var dialog = new CommonOpenFileDialog()
				{
					IsFolderPicker = true, // フォルダ選択モード
					Title = "フォルダを選択してください" // ダイアログのタイトル
				})
				{
					// フォルダが選択された場合
					if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
					{
						// Stays "" when the dialog is cancelled or fails to open.
						folderPath = dialog.FileName; // 選択されたフォルダのパスを取得
					}
				}
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("SelectFolderProc", "Exception", "", e.Message);
			}
			return folderPath;
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// フォーム同士を中心基準で表示する
		/// </summary>
		/// <param name="parent">中心とする親フォーム</param>
		/// <param name="child">子フォーム</param>
		public static void CenterForm(Form parent, Form child)
		{
			//親フォームの中央に子フォームを配置
			int x = parent.Left + (parent.Width - child.Width) / 2;
			// Integer division centres the child on the parent: a parent at Left 100 and width 800
			// with a 400-wide child gives x = 100 + 200 = 300. The result is not clamped to the
			// screen.
			int y = parent.Top + (parent.Height - child.Height) / 2;
			// Manual is needed, or the form's own start position would replace this Location when
			// the form is shown.
			child.StartPosition = FormStartPosition.Manual;
			child.Location = new Point(x, y);
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// プロセス名を指定してプロセスを強制終了する
		/// </summary>
		/// <param name="processName">プロセス名</param>
		public static bool KillProcessByProcessName(string processName)
		{
			try
			{
				// The name is given without ".exe". No match counts as success and returns true.
				var processes = Process.GetProcessesByName(processName);
				if (processes.Length > 0)
				{
					foreach (var proc in processes)
					{
						//終了指示後、指定プロセスが終了していないなら失敗
						proc.Kill();
						// WaitForExit has no timeout, so this blocks until each process has
						// actually ended.
						proc.WaitForExit();
						if (!proc.HasExited)
						{
							return false;
						}
					}
				}
				// True when every matching process was killed. The first failure returns false,
				// and processes killed before it stay ended.
				return true;
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("KillProcessByProcessName", "Exception", "", e.Message);
				return false;//エラーの場合はProcKill失敗とする
			}
		}

		//===========================================================
		//LogInfo・Param情報あり
		//===========================================================
		// <summary>
		/// 実行ファイルパスを指定してプロセスを強制終了する
		/// </summary>
		/// <param name="filePath">実行ファイルパス</param>
		public static bool KillProcessByFilePath(string filePath)
		{
			try
			{
				// Only the first process whose executable path matches is killed, compared
				// ignoring case.
				var process = Process.GetProcesses().FirstOrDefault(proc =>
				{
					try
					{
						// Reading MainModule throws for processes that cannot be inspected, such
						// as some system processes or ones of a different bitness.
						return proc.MainModule.FileName.Equals(filePath, StringComparison.InvariantCultureIgnoreCase);
					}
					catch
					{
						// Those processes are treated as not matching rather than ending the
						// search.
						return false;
					}
				});
				if (process != null)
				{
					//終了指示後、実行中プロセスが無ければOK
					process.Kill();
					// Waits without a timeout until the process has exited. No matching process
					// counts as success.
					process.WaitForExit();
					if (!process.HasExited)
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception e)
			{
				//ログ保存
				SaveLog.AddLogInfo("KillProcessByFilePath", "Exception", "", e.Message);
				return false;
			}
		}

	}
}
