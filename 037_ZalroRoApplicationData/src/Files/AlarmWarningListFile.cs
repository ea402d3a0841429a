/*
 * Reads every AlarmWarning element of an XML list into an AlarmItem, taking each known attribute
 * through LanguageXmlSettings.getTranslatedValue and ignoring attributes with other names. Only
 * items whose '|'-separated Disp value names the requested display type go into the dictionary.
 * Each key joins No, Ex_board and Ex_board_type with underscores, and "0" stands in for a board
 * field that is missing or empty. Load hands back a newly built dictionary through its ref
 * parameter rather than adding to the one passed in.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data.Files
{
    //==============================================
    //Title: AlarmWarningリストファイル
    //Function: AlarmWarningリストファイルに関する処理
    //==============================================
    public class AlarmWarningListFile : FileBase
    {
        #region 定数

        /// <summary>
        /// AlarmWarning：タグ
        /// </summary>
        private const String ALARM_WARNING_TAG = "AlarmWarning";
        /// <summary>
        /// No：属性
        /// </summary>
        private const String NO_ATTR = "no";
        /// <summary>
        /// Type：属性
        /// </summary>
        private const String TYPE_ATTR = "type";
        /// <summary>
        /// Name：属性
        /// </summary>
        private const String NAME_ATTR = "name";
        /// <summary>
        /// Seg：属性
        /// </summary>
        private const String SEG_ATTR = "seg";
        /// <summary>
        /// Disp：属性
        /// </summary>
        private const String DISP_ATTR = "disp";
        /// <summary>
        /// 拡張基板：属性
        /// </summary>
        private const String EX_BOARD_ATTR = "ex_board";
        /// <summary>
        /// 拡張基板種類：属性
        /// </summary>
        private const String EX_BOARD_TYPE_ATTR = "ex_board_type";

        #endregion

        #region WMファイル読込み

        /// <summary>
        /// AlarmWarningリストファイルパスから
        /// Alarmアイテムを辞書に保存する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="alarmDic"></param>
        public void Load(string path, string dispType, ref Dictionary<string, AlarmItem> alarmDic)
        {
            // The caller's variable ends up pointing at this new dictionary, so entries from any
            // dictionary passed in are not carried over.
            alarmDic = new Dictionary<string, AlarmItem>();
            XmlDocument doc = XmlDocuments.GetXmlDocument(path);

            // GetElementsByTagName finds AlarmWarning elements at any depth, in document order.
            foreach (XmlNode alarmTag in doc.GetElementsByTagName(ALARM_WARNING_TAG))
            {
                XmlAttributeCollection attributeList = alarmTag.Attributes;

                AlarmItem AlarmAndWarning = new AlarmItem();
                // These flags are set only for a non-empty value, so the "0" fallback below covers
                // both a missing attribute and an empty one.
                bool hasExBoard = false;
                bool hasExBoardType = false;
                //属性値取得
                foreach (XmlAttribute attribute in attributeList)
                {
                    if (attribute.Name == NO_ATTR)
                    {//No
                        // No is trimmed only when the value is non-empty; a null or empty value is
                        // stored as returned, since Trim on null would throw.
                        if (!String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        { AlarmAndWarning.No = LanguageXmlSettings.getTranslatedValue(attribute).Trim(); }
                        else
                        { AlarmAndWarning.No = LanguageXmlSettings.getTranslatedValue(attribute); }
                    }
                    else if (attribute.Name == TYPE_ATTR)
                    {//Type
                        AlarmAndWarning.Type = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == NAME_ATTR)
                    {//Name
                        AlarmAndWarning.Name = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == SEG_ATTR)
                    {//Seg
                        AlarmAndWarning.Seg = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == DISP_ATTR)
                    {//Disp
                        AlarmAndWarning.Disp = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == EX_BOARD_ATTR)
                    {//拡張基板
                        if (!String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        {
                            AlarmAndWarning.Ex_board = LanguageXmlSettings.getTranslatedValue(attribute);
                            hasExBoard = true;
                        }
                    }
                    else if (attribute.Name == EX_BOARD_TYPE_ATTR)
                    {//拡張基板種類
                        if (!String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        {
                            AlarmAndWarning.Ex_board_type = LanguageXmlSettings.getTranslatedValue(attribute);
                            hasExBoardType = true;
                        }
                    }
                }

                //AlarmmWarningリストファイルしかない項目
                if (!hasExBoard)
                {
                    // The "0" defaults keep the key in three parts: No "12" with neither board
                    // attribute gives key "12_0_0".
                    AlarmAndWarning.Ex_board = "0";
                }
                if (!hasExBoardType)
                {
                    AlarmAndWarning.Ex_board_type = "0";
                }

                //タイプ毎の辞書を作る
                foreach (string typeTmp in AlarmAndWarning.Disp.Split('|'))
                {
                    // Empty segments, such as those from "A||B" or a trailing '|', never match;
                    // the comparison is exact and case-sensitive.
                    if (!(string.IsNullOrEmpty(typeTmp)) && dispType == typeTmp)
                    {
                        // The key is No_Ex_board_Ex_board_type. A duplicate key makes Add throw,
                        // and the catch then skips only that entry, so the first one is kept and
                        // loading goes on with the later entries in the file.
                        try { alarmDic.Add(AlarmAndWarning.No + "_" + AlarmAndWarning.Ex_board + "_" + AlarmAndWarning.Ex_board_type, AlarmAndWarning); }
                        catch (Exception) { continue; }
                    }
                }
            }
        }

        #endregion
    }
}
