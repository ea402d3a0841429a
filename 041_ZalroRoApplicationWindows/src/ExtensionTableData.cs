/*
 * Fills a record of file-type data from the attributes of an XML "files" node, passing each
 * attribute value through LanguageXmlSettings.getTranslatedValue. Both constructors create the two
 * lists before anything else, so SetExtensionData can append to them. Calling it again adds to the
 * lists rather than replacing them. IsClassification then tests membership in the parsed
 * classification list.
 */
using ZalroRo.Application.Xml;
using System.Collections.Generic;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    public class ExtensionTableData
    {
        public string Type { get; set; }
        public string Function { get; set; }
        /// <summary>
        /// 如： {"1"} "1|2|3" 
        /// </summary>
        public List<string> Classification { get; set; }
        public string ExtensionDes { get; set; }
        public List<string> ExtensionOld { get; set; }

        public ExtensionTableData()
        {
            Classification = new List<string>();
            ExtensionOld = new List<string>();
        }

        public ExtensionTableData(XmlNode extNode)
        {
            Classification = new List<string>();
            ExtensionOld = new List<string>();
            SetExtensionData(extNode);
        }

        public void SetExtensionData(XmlNode extNode)
        {
            if (extNode == null) return;
            // A node with any other name leaves every property untouched.
            if (extNode.Name != "files") return;

            Dictionary<string, string> extension_oldDic = new Dictionary<string, string>();

            // Highest numeric suffix seen among the extension_old attributes; it stays -1 when
            // there are none, so the filling loop below runs zero times.
            int old_seq = -1;
            foreach (XmlAttribute attr in extNode.Attributes)
            {
                if (attr.Name == "type")
                    Type = LanguageXmlSettings.getTranslatedValue(attr);
                else if (attr.Name == "function")
                    Function = LanguageXmlSettings.getTranslatedValue(attr);
                else if (attr.Name == "classification")
                {
                    string[] classes = LanguageXmlSettings.getTranslatedValue(attr).Split('|');
                    Classification.AddRange(classes);
                }
                else if (attr.Name == "extension_des")
                    ExtensionDes = LanguageXmlSettings.getTranslatedValue(attr);
                else if (attr.Name.IndexOf("extension_old")>=0)
                {
                    extension_oldDic.Add(attr.Name, LanguageXmlSettings.getTranslatedValue(attr));
                    // The text after "extension_old" must be an integer or int.Parse throws; for
                    // example, "extension_old3" gives 3.
                    int seq = int.Parse(attr.Name.Replace("extension_old", ""));
                    if (seq > old_seq)
                    {
                        old_seq = seq;
                    }
                }
            }

            // Builds a dense, 1-based list. With extension_old1="a" and extension_old3="c",
            // ExtensionOld becomes ["a", "", "c"]. Suffixes of 0 or below are stored in the
            // dictionary but never copied.
            for (int i = 1; i <= old_seq;i++ )
            {
                string extension_old_value = "";

                if (extension_oldDic.TryGetValue("extension_old"+i.ToString(),out extension_old_value))
                {
                    ExtensionOld.Add(extension_old_value);
                }
                else
                {
                    ExtensionOld.Add("");
                }
            }
        }

        public bool IsClassification(string inClassification)
        {
            foreach (string classfication in Classification)
            {
                // This is an exact, case-sensitive match, and an empty Classification list yields
                // false.
                if (classfication==inClassification)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
