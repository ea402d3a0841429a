/*
 * Classifies a compensation data file path by its extension into an AbsPosCompensationDataFileType
 * and returns None when no branch matches. IsCsvFile is a shortcut over the same classification.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalroRo.Application.Data.Files
{
    public enum AbsPosCompensationDataFileType
    {
        None = -1,
        AbsPosCompensationDataFile = 0,
        CsvFile,
        RenishawFile,
        TauDiscFile,
    }

    public class ABSPosCompensationDataFile : FileBase
    {
        public ABSPosCompensationDataFile() { }

        public static AbsPosCompensationDataFileType GetFileType(string filePath)
        {
            AbsPosCompensationDataFileType fileType = AbsPosCompensationDataFileType.None;

            // Lower-casing makes every check case-insensitive, so "DATA.CSV" gives CsvFile. A path
            // with no extension yields an empty string and falls through to None.
            string extension = System.IO.Path.GetExtension(filePath).ToLower();

            // The pattern is an unanchored regex: any character, then "c", one digit and "adt", so
            // ".c3adt" matches. The branches are tried in order and the first hit wins.
            if(Regex.IsMatch(extension, ".c\\dadt"))
            {
                fileType = AbsPosCompensationDataFileType.AbsPosCompensationDataFile;
            }
            else if(extension == ".csv")
            {
                fileType = AbsPosCompensationDataFileType.CsvFile;
            }
            else if(extension == ".rtl")
            {
                fileType = AbsPosCompensationDataFileType.RenishawFile;
            }
            else if(extension == ".xls" || extension == ".xlsx")
            {
                fileType = AbsPosCompensationDataFileType.TauDiscFile;
            }

            return fileType;
        }

        public static Boolean IsCsvFile(string filePath)
        {
            return AbsPosCompensationDataFileType.CsvFile == GetFileType(filePath);
        }
    }
}
