/*
 * Caches parsed XmlDocument objects by file name, so each file is loaded once and the same
 * instance is returned afterwards. It also escapes text for use in XML markup.
 */
using System.Xml;
using System;
using System.Collections.Generic;

namespace ZalroRo.Common.Xml
{
    /// <summary>
    /// XML操作ユーティリティ
    /// </summary>
    public class XmlDocuments
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private XmlDocuments() { }
        
        /// <summary>
        /// Keys are the filename strings exactly as passed, so "a.xml" and "./a.xml" are loaded and
        /// cached separately. The dictionary is public through Instance, so callers can read, add
        /// or remove entries directly.
        /// </summary>
        private static Dictionary<string, XmlDocument> instance = new Dictionary<string, XmlDocument>();
        /// <summary>
        /// 登録済インスタンス取得
        /// </summary>
        public static Dictionary<string, XmlDocument> Instance
        {
            get
            {
                return instance;
            }
        }
        
        /// <summary>
        /// XmlDocumentインスタンス取得
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>XmlDocumentインスタンス</returns>
        public static XmlDocument GetXmlDocument(string filename)
        {
            XmlDocument document = null;

            // Every caller asking for the same name gets the same XmlDocument object, so changes
            // made through one reference are seen by all later callers.
            if (!Instance.ContainsKey(filename))
            {
                document = new XmlDocument();

                try
                {
                    document.Load(filename);
                }
                catch
                {
                    // Whatever Load throws, including for malformed XML, the caller receives a
                    // plain Exception naming the file, and the original exception is not attached.
                    throw new Exception("file not found. \"" + filename + "\"");
                }

                // Only a successful load is cached, so after a failure the next call tries the
                // file again.
                Instance.Add(filename, document);
            }
            else
            {
                document = Instance[filename];
            }   

            return document; 
        }
        
        /// <summary>
        /// &<>'"で置換えを行う
        /// </summary>
        /// <param name="inString">変換したい文字列</param>
        /// <returns>変換済の文字列</returns>
        public static string ReplaceXmlString(string inString)
        {
            // The ampersand must go first; done later, it would re-escape the entities made below,
            // turning "<" into "&amp;lt;".
            string str = inString.Replace("&", "&amp;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("<", "&lt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            // Only the CRLF pair becomes character references; a lone CR or LF passes through
            // unchanged. Example: a<b & "c" becomes a&lt;b &amp; &quot;c&quot;.
            str = str.Replace("\r\n", "&#xd;&#xa;");
            return str;
        }
    }
}
