/*
 * Writes CSV text to a file. WriteColumn adds one field to the open row and puts a comma before
 * every field except the row's first. WriteNewRow ends the row, and WriteRecord does both for a
 * whole row. The static helpers change values so Excel shows them as text before they are written.
 * Close or Dispose ends the file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// CSVファイル書き込み (UTF-8 BOM付き、CRLF区切り)
    /// </summary>
    public class CsvWriter : IDisposable
    {
        private StreamWriter writer_;
        /// <summary>
        /// True until a field is written in the current row. WriteColumn uses it to decide whether
        /// a leading comma is needed, and WriteNewRow sets it back to true.
        /// </summary>
        private bool isNewRow_ = true;

        public CsvWriter(string filePath)
        {
            // Overwrites any existing file. With Encoding.UTF8 the StreamWriter writes the UTF-8
            // BOM first.
            writer_ = new StreamWriter(filePath, false, Encoding.UTF8);
            writer_.NewLine = "\r\n";
        }

        /// <summary>拡張子がcsvか(大文字小文字区別なし)</summary>
        public static bool IsCsvFile(string filePath)
        {
            return string.Equals(Path.GetExtension(filePath), ".csv", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Excelで数値・日付・数式に変換されないよう先頭にタブを付ける</summary>
        public static string ConvertCsvToExcelFormat(string value)
        {
            return string.IsNullOrEmpty(value) ? value : "\t" + value;
        }

        /// <summary>10進数として読める値はそのまま、それ以外(16進等)は文字列として出力する</summary>
        public static string ConvertCsvToExcelFormatForNumber(string value)
        {
            double number;
            // Parses with the invariant culture and NumberStyles.Float, so "1.5e3" stays as it is.
            // "0x1F" and "1,000" (thousands separators are not allowed) get the tab prefix.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? value : ConvertCsvToExcelFormat(value);
        }

        /// <summary>"first:second" の組を文字列として出力する</summary>
        public static string ConvertToCsvPairFormat(string first, string second)
        {
            return ConvertCsvToExcelFormat(first + ":" + second);
        }

        /// <summary>1レコード(1行)書き込み</summary>
        public void WriteRecord(params object[] values)
        {
            foreach (object value in values)
            {
                WriteColumn(value);
            }
            WriteNewRow();
        }

        public void WriteRecords(object[] values)
        {
            WriteRecord(values);
        }

        /// <summary>現在の行に1項目追加</summary>
        public void WriteColumn(object value)
        {
            if (!isNewRow_)
            {
                writer_.Write(',');
            }
            // A null value becomes an empty field, because Convert.ToString returns an empty
            // string for null.
            writer_.Write(Escape(Convert.ToString(value, CultureInfo.InvariantCulture)));
            isNewRow_ = false;
        }

        /// <summary>行を終える</summary>
        public void WriteNewRow()
        {
            writer_.WriteLine();
            isNewRow_ = true;
        }

        public void Close()
        {
            writer_.Close();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>カンマ・引用符・改行を含む項目は引用符で囲み、引用符は二重にする</summary>
        private static string Escape(string field)
        {
            if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return field;
            }
            // Example: a"b becomes "a""b" and 1,2 becomes "1,2". Fields without these characters,
            // including tab-prefixed ones, pass through unchanged.
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
