/*
 * Reads a named attribute of an XmlNode into a typed out value. Each overload first sets the out
 * value to its default. It returns true only when the attribute exists and, for the numeric and
 * bool overloads, when its text also parses; otherwise the default stays in place. The compiler
 * picks the overload from the type of the out variable. The defaults differ: empty string, 0, -1,
 * -1 and true.
 */
using System.Xml;

namespace ZalroRo.Common.Xml
{
    /// <summary>
    /// XmlReaderのユーティリティクラス
    /// </summary>
    public static class XmlReaderUtility
    {
        /// <summary>
        /// Stringを取得します。
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="attr">attrコンテンツ</param>
        /// <param name="value">取得した値</param>
        /// <returns>取得結果true:取得成功、false:取得失敗</returns>
        public static bool GetTargetAttribute(XmlNode node, string attr, out string value, string defVal = "")
        {
            // Set first so that the out parameter holds defVal on every false return.
            value = defVal;

            // node.Attributes is null for nodes that are not elements, such as text nodes, so such
            // a node throws here instead of returning false.
            XmlAttribute attribute = node.Attributes[attr];
            if (attribute == null) { return false; }

            // An attribute that is present but empty still counts as success and yields an empty
            // string, not defVal.
            value = attribute.Value;

            return true;
        }

        /// <summary>
        /// Byteを取得します。
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="name">nameコンテンツ</param>
        /// <param name="value">取得した値</param>
        /// <returns>取得結果true:取得成功、false:取得失敗</returns>
        public static bool GetTargetAttribute(XmlNode node, string name, out byte value, byte defVal = 0)
        {
            value = defVal;
            string value2 = string.Empty;

            // The string overload does the lookup; a missing attribute returns false with value
            // still holding defVal.
            if (!GetTargetAttribute(node, name, out value2, "")) {return false;} // nameコンテンツを取得
            if (!byte.TryParse(value2, out value)) // byte型に変換
            {
                // TryParse sets value to 0 when it fails, so defVal is put back. Text outside 0 to
                // 255, such as "256" or "-1", fails this way.
                value = defVal;
                return false;
            }

            return true;
        }

        /// <summary>
        /// intを取得します。
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="attr">attrコンテンツ</param>
        /// <param name="value">取得した値</param>
        /// <returns>取得結果true:取得成功、false:取得失敗</returns>
        public static bool GetTargetAttribute(XmlNode node, string attr, out int value, int defVal = -1)
        {
            // The text is parsed into a local first, so value changes only on success. "12" gives
            // 12 and true; "abc" or "3.5" leaves defVal -1 and returns false.
            value = defVal;
            bool flg = false;

            if (node.Attributes[attr] != null)
            {
                string valueStr = node.Attributes[attr].Value;
                int number = -1;
                if (valueStr != null)
                {
                    if (int.TryParse(valueStr, out number))
                    {
                        value = number;
                        flg = true;
                    }
                }
            }

            return flg;
        }

        /// <summary>
        /// doubleを取得します。
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="attr">attrコンテンツ</param>
        /// <param name="value">取得した値</param>
        /// <returns>取得結果true:取得成功、false:取得失敗</returns>
        public static bool GetTargetAttribute(XmlNode node, string attr, out double value, double defVal = -1)
        {
            value = defVal;
            bool flg = false;

            if (node.Attributes[attr] != null)
            {
                string valueStr = node.Attributes[attr].Value;
                double number = -1;
                if (valueStr != null)
                {
                    // Parsing follows the current culture, so which decimal separator is accepted
                    // depends on the thread's culture settings.
                    if (double.TryParse(valueStr, out number))
                    {
                        value = number;
                        flg = true;
                    }
                }
            }

            return flg;
        }

        /// <summary>
        /// boolを取得します。
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="attr">attrコンテンツ</param>
        /// <param name="result">取得した値</param>
        /// <returns>取得結果true:取得成功、false:取得失敗</returns>
        public static bool GetTargetAttribute(XmlNode node, string attr, out bool result, bool defVal = true)
        {
            // The default here is true, so a missing or unparsable attribute reads as true unless
            // the caller passes false.
            result = defVal;
            bool isResult = false;

            if (node.Attributes[attr] != null)
            {
                string valueStr = node.Attributes[attr].Value;
                bool flg = false;
                // bool.TryParse accepts only "true" or "false" in any letter case, ignoring
                // surrounding whitespace; "1" or "yes" fails and keeps defVal.
                if (bool.TryParse(valueStr, out flg))
                {
                    result = flg;
                    isResult = true;
                }
            }
            return isResult;
        }
    }
}
