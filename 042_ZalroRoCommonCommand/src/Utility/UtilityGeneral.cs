using System;
using System.Collections.Generic;
using System.Globalization;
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
                char.ConvertFromUtf32(int.Parse(match.Groups[1].Value, NumberStyles.HexNumber)));
        }

        /// <summary>
        /// OS name and bitness
        /// </summary>
        public static string GetOSEditionName()
        {
            return Environment.OSVersion.VersionString + " " + (Environment.Is64BitOperatingSystem ? "64bit" : "32bit");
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
        /// True when compareVersion is greater than currentVersion; an empty current is always older
        /// </summary>
        public static bool IsNewerVersion(string currentVersion, string compareVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(compareVersion))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(currentVersion))
                {
                    return true;
                }
                return new Version(currentVersion) < new Version(compareVersion);
            }
            catch (Exception e)
            {
                SaveLog.AddLogInfo("IsNewerVersion", "Exception", "", e.Message);
                return false;
            }
        }

        /// <summary>
        /// The smaller of two numbers given as text; a value that is no number is passed over
        /// </summary>
        public static string GetLowerNumber(string value1, string value2)
        {
            bool valid1 = int.TryParse(value1, out int number1);
            bool valid2 = int.TryParse(value2, out int number2);
            if (valid1 && (!valid2 || number1 <= number2))
            {
                return value1;
            }
            return valid2 ? value2 : "";
        }
    }
}
