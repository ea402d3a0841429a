/*
 * Drives Excel through COM late binding. The constructor starts an Excel application object from
 * its ProgID, and the instance methods use dynamic dispatch on workbooks, sheets, ranges and cells
 * passed around as plain objects. A typical sequence is OpenFile, GetWorksheets, GetSheet,
 * GetRange, then reading or writing cells. ReleaseComObject releases intermediate objects, and
 * Quit at the end closes every workbook unsaved and releases the application.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Excel(COM, 遅延バインディング)の操作。ブック、シート、セルは object で受け渡す。
    /// </summary>
    public class ExcelUtility
    {
        private const string PROG_ID = "Excel.Application";

        private dynamic application;

        private readonly bool readWrite;

        /// <summary>Excelを起動する。readWrite が false ならブックを読み取り専用で開く。</summary>
        public ExcelUtility(bool readWrite)
        {
            this.readWrite = readWrite;
            // GetTypeFromProgID with throwOnError true throws when Excel is not registered;
            // IsInstalledExcel performs the same lookup without throwing.
            application = Activator.CreateInstance(Type.GetTypeFromProgID(PROG_ID, true));
        }

        /// <summary>Excelがインストールされているか</summary>
        public static bool IsInstalledExcel()
        {
            return Type.GetTypeFromProgID(PROG_ID, false) != null;
        }

        /// <summary>セル位置 "AB12" を列 "AB" と行 12 に分ける</summary>
        public static void SplitExcelPos(string cellPos, out string column, out int row)
        {
            Match match = Regex.Match(cellPos ?? string.Empty, "^([A-Za-z]*)([0-9]*)$");
            column = match.Groups[1].Value;
            // A string that does not match, such as "12AB", leaves both groups empty and gives
            // column "" and row 0. "AB12" gives "AB" and 12, and "AB" alone gives row 0.
            int.TryParse(match.Groups[2].Value, out row);
        }

        public bool XlsStartVisibility
        {
            set { application.Visible = value; }
        }

        public bool DisplayAlerts
        {
            set { application.DisplayAlerts = value; }
        }

        public object OpenFile(string filePath)
        {
            // The third argument is the ReadOnly flag of Workbooks.Open; Missing.Value leaves
            // UpdateLinks at its default.
            return application.Workbooks.Open(filePath, Missing.Value, !readWrite);
        }

        public object GetWorksheets(object workbook)
        {
            return ((dynamic)workbook).Worksheets;
        }

        public object GetSheet(object worksheets, string sheetName)
        {
            // The sheet is looked up by name, so an unknown sheet name makes the COM call fail.
            return ((dynamic)worksheets).Item[sheetName];
        }

        public object GetRange(object sheet, string address)
        {
            return ((dynamic)sheet).Range[address];
        }

        public void SetCellText(object cell, object value)
        {
            ((dynamic)cell).Value2 = value;
        }

        public object GetCellValue(object cell)
        {
            // Value2 is the raw cell value without currency or date conversion, while Text below
            // returns the formatted string as displayed.
            return ((dynamic)cell).Value2;
        }

        public object GetCellText(object cell)
        {
            return ((dynamic)cell).Text;
        }

        public object GetCellFormula(object cell)
        {
            return ((dynamic)cell).Formula;
        }

        public void Copy(object range)
        {
            ((dynamic)range).Copy();
        }

        public void Insert(object range, object shift)
        {
            ((dynamic)range).Insert(shift ?? Missing.Value);
        }

        /// <summary>COMオブジェクトを解放する(COMでない値、null は何もしない)</summary>
        public void ReleaseComObject(object comObject, bool final = false)
        {
            // Objects that are not COM wrappers, such as boxed cell values, are ignored.
            if (comObject == null || !Marshal.IsComObject(comObject))
            {
                return;
            }
            if (final)
            {
                Marshal.FinalReleaseComObject(comObject);
            }
            else
            {
                Marshal.ReleaseComObject(comObject);
            }
        }

        /// <summary>開いたブックを保存せずに閉じ、Excelを終了する</summary>
        public void Quit()
        {
            if (application == null)
            {
                return;
            }
            foreach (dynamic workbook in application.Workbooks)
            {
                workbook.Close(false);
            }
            application.Quit();
            // The final release drops all references held by this wrapper; the field is then
            // cleared, so a second Quit returns early.
            ReleaseComObject((object)application, true);
            application = null;
        }
    }
}
