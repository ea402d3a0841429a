// Stands in for the ExcelDataReader.DataSet 3.6.0 package (not served here): the AsDataSet()
// extension that ConvertTool_VPHtoVPV (002) calls, with the package's default configuration:
// one DataTable per sheet named after the sheet, columns "Column0", "Column1", ..., no header
// row, empty cells as DBNull, empty rows kept only when a non-empty row follows them.
using System;
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self)
        {
            var result = new DataSet();
            do
            {
                var table = new DataTable(self.Name);
                for (int i = 0; i < self.FieldCount; i++)
                {
                    table.Columns.Add("Column" + i, typeof(object));
                }
                int emptyRows = 0;
                while (self.Read())
                {
                    var values = new object[self.FieldCount];
                    bool empty = true;
                    for (int i = 0; i < self.FieldCount; i++)
                    {
                        values[i] = self.GetValue(i) ?? DBNull.Value;
                        empty &= values[i] == DBNull.Value;
                    }
                    if (empty)
                    {
                        emptyRows++;
                        continue;
                    }
                    for (; emptyRows > 0; emptyRows--)
                    {
                        table.Rows.Add(table.NewRow());
                    }
                    table.Rows.Add(values);
                }
                result.Tables.Add(table);
            } while (self.NextResult());
            result.AcceptChanges();
            return result;
        }
    }
}
