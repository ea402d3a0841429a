/*
 * Checks the reader for motor selection CSV data, the reader for parameter spreadsheets, the
 * version resource read by reflection, and the extension check applied to saved data files. The
 * CSV and Excel tests write their input to temp files and read it back through the reader's ref
 * dictionary or lists. They then delete the file to get the missing-file result. The xlsx input is
 * built by hand as a minimal zip package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Data;

namespace ZalroRo.Tests.Common
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so these never overlap tests in
    /// that collection that change the working directory.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class DataReadTests
    {
        /// <summary>
        /// Sixteen line names, in the order the reader expects them.
        /// </summary>
        private static readonly string[] Names = { "Motor selection data", "s", "ttar", "t_1", "t_5", "t_s", "v0", "sr", "j_l", "jm", "drv_series", "drv_type", "mot_model", "mot_type", "enc_type", "enc_pulse" };

        [Fact]
        public void CsvReadsTheNamedLinesInOrder_AndReportsFormatAndMissingFile()
        {
            string path = Path.GetTempFileName();
            var lines = new List<string>();
            foreach (string name in Names)
            {
                // Each value is the name's length, so enc_pulse gives "9".
                lines.Add(name + "," + name.Length);
            }
            File.WriteAllLines(path, lines);
            var data = new Dictionary<string, string>();
            // 0 means every named line was read, and the dictionary then holds one entry per name.
            Assert.Equal(0, new csvDataRead().Opencsv(path, ref data));
            Assert.Equal(16, data.Count);
            Assert.Equal("9", data["enc_pulse"]);

            // Removing index 3 drops t_1 and breaks the expected sequence, which the reader
            // reports as 1.
            lines.RemoveAt(3);
            File.WriteAllLines(path, lines);
            data = new Dictionary<string, string>();
            Assert.Equal(1, new csvDataRead().Opencsv(path, ref data));

            File.Delete(path);
            // With the file gone the reader returns 2.
            Assert.Equal(2, new csvDataRead().Opencsv(path, ref data));
        }

        [Fact]
        public void ExcelReadsParameterNumberStartAndValue()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            // Row 1 puts the start in B1 as "3-12" and the value in D1. Row 2 has no start cell
            // and a "-" in D2, with the number in E2.
            WriteXlsx(path, "<row r=\"1\">" + Str("A1", "P1") + Str("B1", "3-12") + Str("C1", "name") + "<c r=\"D1\"><v>1.5</v></c></row>"
                + "<row r=\"2\">" + Str("A2", "P20") + Str("C2", "other") + Str("D2", "-") + "<c r=\"E2\"><v>7</v></c></row>");
            var numbers = new List<string>();
            var starts = new List<int>();
            var values = new List<double>();

            Assert.True(new ExcelDataRead().Openxlsx(path, ref numbers, ref starts, ref values));

            Assert.Equal(new[] { "P1", "P20" }, numbers);
            // The expected lists show three rules: the start is the part after the dash, a missing
            // start reads as 0, and a "-" value makes the reader take the next column.
            Assert.Equal(new[] { 12, 0 }, starts);
            Assert.Equal(new[] { 1.5, 7.0 }, values);
            File.Delete(path);
            Assert.False(new ExcelDataRead().Openxlsx(path, ref numbers, ref starts, ref values));
        }

        [Fact]
        public void VersionWindowReadsItsReleaseDate()
        {
            // 041 VersionInformationWindow and SplashWindow show Properties.Resources.ReleaseDate.
            Type resources = typeof(ResourceUtility).Assembly.GetType("ZalroRo.Application.Windows.Properties.Resources");
            // Resources is internal, so its static ReleaseDate property is fetched by reflection
            // with NonPublic binding.
            Assert.Equal("20220218", resources.GetProperty("ReleaseDate", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }

        [Fact]
        public void SavedDataFilesPassTheirWindowsCheckForTheDriverFunction()
        {
            ServiceFactory.ShippedApp.Run(SavedFilesPassTheCheck);
        }

        private static void SavedFilesPassTheCheck()
        {
            // The parameter, program and indirect windows and the tool bar's drop check a file with the
            // driver function (HA), under the extension the window saves it with.
            foreach (var type in new[] { ResourceUtility.FileType.DAT_Parameter, ResourceUtility.FileType.DAT_Program, ResourceUtility.FileType.DAT_IndirectData })
            {
                // The extension comes from GetExtension with the same model, function and file
                // type that the check receives, so any disagreement between the two methods fails
                // here.
                string ext = "." + ResourceUtility.GetExtension("VPH", "HA", type, ResourceUtility.MOTORCLS_ALL, "");
                // The reason text from the check is added to the failure message after the file
                // type.
                Assert.True(ResourceUtility.CheckExtension(ext, ResourceUtility.TYPE_DAT, "VPH", "HA", new List<ResourceUtility.FileType> { type }, out var reason), type + ": " + reason);
            }
        }

        private static string Str(string cell, string text)
        {
            // An inline-string cell carries its text inside the cell, so the package needs no
            // sharedStrings part.
            return "<c r=\"" + cell + "\" t=\"inlineStr\"><is><t>" + text + "</t></is></c>";
        }

        private static void WriteXlsx(string path, string rows)
        {
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // Five parts make a minimal workbook: the content types, the root relationship to the
            // workbook, the workbook with one sheet, its relationship to the sheet, and the sheet
            // holding the given rows.
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"S\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + rows + "</sheetData></worksheet>",
            };
            // Zip64 is off and each entry's size is set before its data, so the entries are
            // written with plain zip headers.
            using (var zip = new ZipOutputStream(File.Create(path)) { UseZip64 = UseZip64.Off })
            {
                foreach (var part in parts)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(part.Value);
                    zip.PutNextEntry(new ZipEntry(part.Key) { Size = bytes.Length });
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
