using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Unicode;

namespace ZalroRo.Common.Command.Utility
{
    /// <summary>
    /// Common helpers for the command classes
    /// </summary>
    public static class UtilityGeneral
    {
        /// <summary>
        /// GetOSEditionName returns this when WMI gives no OS object or throws.
        /// </summary>
        private const string InfoUnknown = "Unknown";

        /// <summary>
        /// Dictionary to JSON; double quotes are escaped once more so the text can be wrapped in
        /// quotes as one command-line argument
        /// </summary>
        public static string GetJsonStringfromDictionary(Dictionary<string, string> dicData)
        {
            var result = "";
            try
            {
                var options = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
                    WriteIndented = false,
                };
                // Every quote is escaped, so {"a":"b"} becomes {\"a\":\"b\"}; a null dictionary
                // serializes to the text null.
                result = JsonSerializer.Serialize(dicData, options).Replace("\"", "\\\"");
            }
            catch (Exception e)
            {
                SaveLog.AddLogInfo("GetJsonStringfromDictionary", "Exception", "", e.Message);
            }
            return result;
        }

        /// <summary>
        /// JSON text to Dictionary; empty text gives an empty Dictionary
        /// </summary>
        public static Dictionary<string, string> GetDictionaryfromJsonString(string jsonData)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(jsonData))
            {
                return result;
            }

            try
            {
                // If the JSON is malformed or holds non-string values, this throws and the empty
                // dictionary from above is returned; the JSON text null makes Deserialize return
                // null.
                result = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonData);
            }
            catch (Exception e)
            {
                SaveLog.AddLogInfo("GetDictionaryfromJsonString", "Exception", jsonData, e.Message);
            }
            return result;
        }

        /// <summary>
        /// \uXXXX escapes back to characters
        /// </summary>
        public static string DecodeUnicodeEscapes(string input)
        {
            return Regex.Replace(input, @"\\u([0-9A-Fa-f]{4})", match =>
            {
                int codePoint = int.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
                return char.ConvertFromUtf32(codePoint);
            });
        }

        /// <summary>
        /// OS caption (WMI Win32_OperatingSystem) and bitness; "Unknown" when WMI gives none
        /// </summary>
        public static string GetOSEditionName()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    var os = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
                    if (os != null)
                    {
                        // Bitness is taken from the OS rather than from this process, so a 32-bit
                        // program on 64-bit Windows reports 64bit.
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
                // WMI failures go to the console rather than to SaveLog.
                Console.WriteLine(ex.Message);
                return InfoUnknown;
            }
        }

        /// <summary>
        /// Version of the running program as "major.minor.build"
        /// </summary>
        public static string GetSoftwareVersion()
        {
            Version ver = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            return string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
        }

        /// <summary>
        /// Returns true when compareVersion is newer than currentVersion. An empty compareVersion
        /// gives false, an empty currentVersion gives true, and a parse error is logged and gives
        /// false.
        /// </summary>
        public static bool IsNewerVersion(string currentVersion, string compareVersion)
        {
            try
            {
                if (String.IsNullOrEmpty(compareVersion))
                {
                    return false;
                }
                if (String.IsNullOrEmpty(currentVersion))
                {
                    return true;
                }

                // Each string is padded to the other's part count, because Version treats 1.2 as
                // older than 1.2.0; after padding, 1.2 against 1.2.0 compares 1.2.0 with 1.2.0 and
                // gives false.
                string newCurrentVersion = NormalizeVersion(currentVersion, compareVersion);
                string newCompareVersion = NormalizeVersion(compareVersion, currentVersion);

                Version current = new Version(newCurrentVersion);
                Version compare = new Version(newCompareVersion);

                return current < compare;
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("IsNewerVersion", "Exception", "", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Appends ".0" until the first string has as many dot-separated parts as the second, so
        /// ("2", "1.0.5") gives "2.0.0"; a string with at least as many parts is returned
        /// unchanged.
        /// </summary>
        private static string NormalizeVersion(string currentVersion, string compareVersion)
        {
            int partsCountCurrent = currentVersion.Split(new char[] { '.' }).Length;
            int partsCountCompare = compareVersion.Split(new char[] { '.' }).Length;

            if (partsCountCurrent < partsCountCompare)
            {
                int num = partsCountCompare - partsCountCurrent;
                for (int i = 0; i < num; i++)
                {
                    currentVersion += ".0";
                }
            }
            return currentVersion;
        }

        /// <summary>
        /// The smaller of two numbers given as text; a value that is no number is passed over
        /// </summary>
        public static string GetLowerNumber(string value1, string value2)
        {
            bool valid1 = int.TryParse(value1, out int number1);
            bool valid2 = int.TryParse(value2, out int number2);
            // value1 wins on a tie or when value2 is not an int: ("5", "abc") gives "5" and
            // ("abc", "x") gives "". The original text is returned, surrounding spaces included.
            if (valid1 && (!valid2 || number1 <= number2))
            {
                return value1;
            }
            return valid2 ? value2 : "";
        }
    }
}
