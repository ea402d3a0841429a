/*
 * Builds a lookup of commands from an XML program settings file. Each command element becomes a
 * CommandsItem, filled from its name and command_no attributes after translation through
 * LanguageXmlSettings, and is stored under its command number.
 */
using System.Collections.Generic;
using System.Xml;

using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data.Files
{
    public class ProgramSettingFile : FileBase
    {

        #region 定数

        //要素名。
        private const string COMMAND_ATTR = "command";

        //属性
        private const string NAME_ATTR = "name";//名前
        private const string COMMAND_NO_ATTR = "command_no";//コマンド番号

        #endregion

        /// <summary>
        /// プログラム設定ファイルコンストラクタ
        /// </summary>
        public  ProgramSettingFile()
        {
        }

        /// <summary>
        /// プログラム設定ファイルよりプログラムを読み込む
        /// </summary>
        /// <param name="filePath">ファイルのパス</param>
        /// <param name="commandDictinary">プログラム辞書</param>
        public void Load(string filePath, ref Dictionary<string,CommandsItem> commandDictinary )
        {
            // The caller's variable is replaced before parsing, so earlier entries are discarded.
            // If loading throws partway, the caller keeps the partly filled new dictionary.
            commandDictinary = new Dictionary<string,CommandsItem>();

            XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(filePath);
            
            XmlNodeList commandNodes = xmlDoc.GetElementsByTagName(COMMAND_ATTR);
            
            foreach (XmlNode node in commandNodes)
            {
                //ノード属性取得
                XmlAttributeCollection attrs = node.Attributes;
                CommandsItem command = new CommandsItem();
                foreach ( XmlAttribute attr in attrs)
                {
                    if (attr.Name == NAME_ATTR)
                    {
                        command.Name = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else if (attr.Name == COMMAND_NO_ATTR)
                    {
                        command.Command_no = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                }
                // Dictionary.Add throws ArgumentException when two commands share a command_no,
                // which stops the load.
                commandDictinary.Add(command.Command_no, command);
            }
        }
    }
}
