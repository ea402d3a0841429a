/*
 * Loads a language XML file of string elements, each with name and value attributes, and serves
 * their values by key through static methods. Initialize must run first: it parses the file into a
 * new instance, fills a shared static name-to-value dictionary and only then publishes the
 * instance. getValue answers from that dictionary and falls back to an XPath query on the
 * document, returning bracketed placeholder text instead of throwing when a key is absent. The
 * translate helpers turn marker-prefixed text into key lookups, and GetKey searches the dictionary
 * in reverse, from a value back to its key.
 */
using ZalroRo.SystemCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZalroRo.Application.Xml
{
  public class LanguageXmlSettings : XmlDocument
  {
    private const string ERROR_MESSAGE_FILE_NOT_FOUND = "Language File not found!";

    /// <summary>
    /// Matches any text that contains the marker "_@_"; the group captures nothing, so callers drop
    /// the first three characters to get the key.
    /// </summary>
    private static Regex translateRegex = new Regex("_@_(?<key>)");

    private static LanguageXmlSettings instance_ = null;

    /// <summary>
    /// Shared cache for all lookups; it is cleared and refilled on each successful load and added
    /// to by getValue.
    /// </summary>
    private static Dictionary<string, string> stringDictionary = new Dictionary<string, string>();

    public static bool IsEnabled
    {
      get
      {
        return instance_.HasChildNodes;
      }
    }

    private LanguageXmlSettings()
    {
    }

    /// <summary>
    /// The new document is assigned only after OnInitialize returns, so a load that throws leaves
    /// the previous instance and cache in use.
    /// </summary>
    public static void Initialize(string resourcePath)
    {
      LanguageXmlSettings languageXmlSettings = new LanguageXmlSettings();
      languageXmlSettings.OnInitialize(resourcePath);
      instance_ = languageXmlSettings;
    }

    public static string SOFTWARE_NAME => getValue("softwareName");

    public static string getValue(string name)
    {
      // Each placeholder contains the key name, which GetOrdinalNumber relies on to detect a miss.
      if (instance_ == null)
        return "![key:" + name + " not found]!";
      if (stringDictionary.ContainsKey(name))
        return stringDictionary[name];
      // The query needs a root element named strings, and ToXPathLiteral quotes the name so that
      // quotes inside it cannot break the expression.
      XmlNodeList xmlNodeList = instance_.SelectNodes("strings/string[@name=" + ToXPathLiteral(name) + "]");
      if (xmlNodeList == null || xmlNodeList.Count < 1)
        return "![key:" + name + " not found]!";
      if (xmlNodeList.Count > 1)
        return "![key:" + name + " found " + xmlNodeList.Count.ToString() + " times]!";
      if (xmlNodeList.Count == 1)
      {
        if (!stringDictionary.ContainsKey(name))
          stringDictionary.Add(name, xmlNodeList[0].Attributes["value"].Value);
        return xmlNodeList[0].Attributes["value"].Value;
      }
      return "";
    }

    /// <summary>
    /// XPath 1.0 string literals have no escape character, so the value is wrapped in whichever
    /// quote it lacks; with both kinds, a'b"c becomes concat('a',"'",'b"c').
    /// </summary>
    private static string ToXPathLiteral(string value)
    {
      if (value.IndexOf('\'') < 0)
        return "'" + value + "'";
      if (value.IndexOf('"') < 0)
        return "\"" + value + "\"";
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    public static string getTranslatedValue(XmlAttribute attribute)
    {
      if (attribute == null)
        return string.Empty;
      string str = attribute.Value;
      // For example, "_@_title" looks up the key "title", while text without the marker is
      // returned unchanged.
      return !LanguageXmlSettings.translateRegex.Match(str).Success ? str : LanguageXmlSettings.getValue(str.Substring("_@_".Length));
    }

    public static string getTranslatedValue(string refStr)
    {
      if (refStr == null)
        return string.Empty;
      string str = refStr;
      return !LanguageXmlSettings.translateRegex.Match(str).Success ? str : LanguageXmlSettings.getValue(str.Substring("_@_".Length));
    }

    public static bool GetTargetAttributeValue(XmlNode node, string attr, out string value)
    {
      // Only the first attribute with a matching name counts; when none matches, value stays ""
      // and false is returned.
      value = "";
      foreach (XmlAttribute attribute in node.Attributes)
      {
        if (attribute.Name == attr)
        {
          value = LanguageXmlSettings.getTranslatedValue(attribute);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A linear reverse lookup that returns the first cached key whose value equals the text, or ""
    /// when no cached value matches.
    /// </summary>
    public static string GetKey(string value)
    {
      if (LanguageXmlSettings.stringDictionary.ContainsValue(value))
      {
        foreach (KeyValuePair<string, string> keyValuePair in LanguageXmlSettings.stringDictionary)
        {
          if (keyValuePair.Value == value)
            return keyValuePair.Key;
        }
      }
      return "";
    }

    /// <summary>
    /// The key must also contain containKeyStr, which helps pick one key when several share the
    /// same value.
    /// </summary>
    public static string GetKey(string value, string containKeyStr)
    {
      if (LanguageXmlSettings.stringDictionary.ContainsValue(value))
      {
        foreach (KeyValuePair<string, string> keyValuePair in LanguageXmlSettings.stringDictionary)
        {
          if (keyValuePair.Key.IndexOf(containKeyStr) >= 0 && keyValuePair.Value == value)
            return keyValuePair.Key;
        }
      }
      return "";
    }

    /// <summary>
    /// Code page name of the files older versions wrote for a language ("zh-CN" gives gb2312,
    /// "zh-TW" big5, "ko-KR" ks_c_5601-1987); any other or no language gives shift_jis.
    /// </summary>
    public static string GetOldEncoding(string language)
    {
      if (language == null)
        return "shift_jis";
      // Matching is by prefix, and zh-HK is tested before the general zh check, so it also gives
      // big5 while every other zh tag gives gb2312.
      if (language.StartsWith("zh-TW") || language.StartsWith("zh-HK"))
        return "big5";
      if (language.StartsWith("zh"))
        return "gb2312";
      if (language.StartsWith("ko"))
        return "ks_c_5601-1987";
      return "shift_jis";
    }

    /// <summary>
    /// The format text with {0} replaced by the translated attribute value.
    /// </summary>
    public static string getFormatedValue(string format, XmlAttribute attribute)
    {
      return string.Format(format, LanguageXmlSettings.getTranslatedValue(attribute));
    }

    public static string GetOrdinalNumber(int number)
    {
      string name = "ordinalNumber_" + number.ToString();
      string str = LanguageXmlSettings.getValue(name);
      // For 3 the key is ordinalNumber_3; a missing key returns a placeholder containing that key,
      // and both that and an empty value fall back to "3".
      if (string.IsNullOrEmpty(str) || str.Contains(name))
        str = number.ToString();
      return str;
    }

    private void OnInitialize(string resourcePath)
    {
      // Every failure (a missing file, unreadable XML or no root element) raises ZalroRoException
      // with the same message, and load errors pass the original exception along.
      if (!File.Exists(resourcePath))
        throw new ZalroRoException("Language File not found!", Array.Empty<object>());
      try
      {
        Load(resourcePath);
      }
      catch (Exception ex)
      {
        throw new ZalroRoException(ex, "Language File not found!", Array.Empty<object>());
      }
      XmlElement documentElement = DocumentElement;
      if (documentElement == null)
        throw new ZalroRoException("Language File not found!", Array.Empty<object>());
      // Preloading every entry lets getValue answer from the dictionary without querying the
      // document.
      LanguageXmlSettings.stringDictionary.Clear();
      foreach (XmlNode childNode in documentElement.ChildNodes)
      {
        if (childNode.Name.CompareTo("string") == 0)
        {
          string name = childNode.Attributes["name"].Value;
          // Only direct children named string are cached, and when names repeat the first entry
          // wins.
          if (!LanguageXmlSettings.stringDictionary.ContainsKey(name))
            LanguageXmlSettings.stringDictionary.Add(name, childNode.Attributes["value"].Value);
        }
      }
    }
  }
}
