using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;

namespace ZalroRo.Application.Windows.View.MarkupExtensions
{
    /// <summary>
    /// 使用するリソースからStringをXAMLに紐付ける
    /// </summary>
    public class LanguageStringExtension : MarkupExtension
    {
        /// <summary>
        /// キー
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }
        /// <summary>
        /// キーの引数
        /// </summary>
        private List<string> argKeys_ = new List<string>();
        /// <summary>
        /// 使用するリソースのキー
        /// </summary>
        /// <param name="key">string</param>
        public LanguageStringExtension(string key)
        {
            Key = key;
        }
        /// <summary>
        /// 使用するリソースのキーと、キーの引数
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="arg0">string</param>
        public LanguageStringExtension(string key, string arg0)
        {
            Key = key;
            this.argKeys_.Add(arg0);
        }
        /// <summary>
        /// 使用するリソースのキーと、キーの引数
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="arg0">string</param>
        /// <param name="arg1">string</param>
        public LanguageStringExtension(string key, string arg0, string arg1)
        {
            Key = key;
            this.argKeys_.Add(arg0);
            this.argKeys_.Add(arg1);
        }
        /// <summary>
        /// 使用するリソースのキーと、キーの引数
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="arg0">string</param>
        /// <param name="arg1">string</param>
        /// <param name="arg2">string</param>
        public LanguageStringExtension(string key, string arg0, string arg1, string arg2)
        {
            Key = key;
            this.argKeys_.Add(arg0);
            this.argKeys_.Add(arg1);
            this.argKeys_.Add(arg2);
        }
        /// <summary>
        /// 使用するリソースのキーと、キーの引数
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="arg0">string</param>
        /// <param name="arg1">string</param>
        /// <param name="arg2">string</param>
        /// <param name="arg3">string</param>
        public LanguageStringExtension(string key, string arg0, string arg1, string arg2, string arg3)
        {
            Key = key;
            this.argKeys_.Add(arg0);
            this.argKeys_.Add(arg1);
            this.argKeys_.Add(arg2);
            this.argKeys_.Add(arg3);
        }
        /// <summary>
        /// ProvideValue
        /// </summary>
        /// <param name="serviceProvider">IServiceProvider </param>
        /// <returns>object</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            //prefix "x" is used as XmlLanguageResources.xaml
            string keyString = this.SelectLanguageString(Key);
            // A key that cannot be resolved is shown as its own text, so a missing entry stays
            // visible in the UI rather than blank.
            if (keyString == null)
            {
                // Key could not be resolved, return key.
                return Key;
            }
            // Without arguments the string is returned unformatted, so any braces in it stay
            // literal.
            if (this.argKeys_.Count == 0)
            {
                // When there are not the argument, return a value.
                return keyString;
            }
            else
            {
                // string.Format throws if the resolved string uses a placeholder index past the
                // argument count, such as {2} with two arguments.
                List<string> values = new List<string>(this.argKeys_.Count);
                foreach (string argKey in this.argKeys_)
                {
                    string v = this.SelectLanguageString(argKey);
                    // Each argument is itself a resource key. A missing one becomes an empty
                    // string, so the argument count still matches: "{0} of {1}" with only the
                    // first resolving to "Page" gives "Page of ".
                    values.Add((v == null) ? string.Empty : v);
                }
                // Argument settings is taken as Format.
                // It cannot mention the argument in order.
                return string.Format(keyString, values.ToArray());
            }
        }
        /// <summary>
        /// XmlLanguageResources.xaml(リソース文字列一覧)から使用する文字列を抽出する
        /// </summary>
        /// <param name="key">使用する文字列のキー</param>
        /// <returns>使用文字列</returns>
        private string SelectLanguageString(string key)
        {   // リソース文字列一覧を参照して、
            // The key is placed inside single quotes in the XPath, so keys must not contain an
            // apostrophe.
            string xpath = string.Format("strings/string[@name='{0}']/@value", key);
            // If no resource named "Strings" exists, provider is null and the dereference inside
            // the try is caught, so every lookup returns null.
            XmlDataProvider provider = (XmlDataProvider)System.Windows.Application.Current.Resources["Strings"];
            try
            {
                XmlNode resultNode = provider.Document.SelectSingleNode(xpath);
                if (resultNode == null || resultNode.InnerText == null)
                {
                    return null;
                }
                else
                {
                    return resultNode.InnerText;
                }
            }
            catch (Exception)
            {
                // Any lookup failure, including a Document not yet loaded, comes back as null,
                // which ProvideValue treats as a missing key.
                return null;
            }
        }
    }
}
