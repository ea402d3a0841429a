/*
 * Base for setting-file readers. It holds the XML attribute names and error message keys its
 * subclasses share, and helpers that turn a pair of '|'-joined attributes into a string-to-int
 * dictionary. It also offers static XML deserialization of ConfigBase-derived settings types.
 * Count mismatches and non-integer values raise a critical ZalroRoException with ILLEGAL_ITEM_KEY.
 * Failures to open or deserialize a file are wrapped with a localized message naming the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using System.Xml;

namespace ZalroRo.Application.Data.Files
{
    public abstract class FileBase
    {
        #region 定数

        /// <summary>
        /// デバイス番号：属性
        /// </summary>
        protected const String DEVICE_NO_ATTR = "device_no";
        /// <summary>
        /// 単位：属性
        /// </summary>
        protected const String UNIT_ATTR = "unit";
        /// <summary>
        /// 基点単位：属性
        /// </summary>
        protected const String REF_UNIT_ATTR = "ref_unit";
        /// <summary>
        /// 基点候補単位：属性
        /// </summary>
        protected const String REF_CANDIDATE_UNIT_ATTR = "ref_candidate_unit";
        /// <summary>
        /// 小数点表示桁数：属性
        /// </summary>
        protected const String PRECISION_ATTR = "precision";
        /// <summary>
        /// 基点小数点表示桁数：属性
        /// </summary>
        protected const String REF_PRECISION_ATTR = "ref_precision";
        /// <summary>
        /// 基点候補小数点表示桁数：属性
        /// </summary>
        protected const String REF_CANDIDATE_PRECISION_ATTR = "ref_candidate_precision";
        /// <summary>
        /// 直接式基点候補小数点表示桁数：属性
        /// </summary>
        protected const String REF_CANDIDATE_PRECISION_SPOS_ATTR = "ref_candidate_precision_spos";
        /// <summary>
        /// キャプション：属性
        /// </summary>
        protected const String CAPTION_ATTR = "caption";
        /// <summary>
        /// デバイス値：属性
        /// </summary>
        protected const String DEVICE_VALUE_ATTR = "device_value";
        /// <summary>
        /// 下限値：属性
        /// </summary>
        protected const String MIN_VALUE_ATTR = "min_value";
        /// <summary>
        /// 上限値：属性
        /// </summary>
        protected const String MAX_VALUE_ATTR = "max_value";
        /// <summary>
        /// 初期値：属性
        /// </summary>
        protected const String INIT_VALUE_ATTR = "init_value";
        /// <summary>
        /// 候補：属性
        /// </summary>
        protected const String CANDIDATE_ATTR = "candidate";
        /// <summary>
        /// 候補値：属性
        /// </summary>
        protected const String CANDIDATE_VAL_ATTR = "candidate_val";
        /// <summary>
        /// ツールチップ：属性
        /// </summary>
        protected const String TOOLTIP_VAL_ATTR = "tooltip";
        /// <summary>
        /// 開始位置：属性
        /// </summary>
        protected const String START_POS_ATTR = "start_pos";
        /// <summary>
        /// 終了位置：属性
        /// </summary>
        protected const String END_POS_ATTR = "end_pos";
        /// <summary>
        /// 値：属性
        /// </summary>
        protected const String VALUE_ATTR = "value";

        /// <summary>
        /// WMファイル不正項目エラーキー
        /// </summary>
        protected const String ILLEGAL_ITEM_KEY = "parameterSettingFileIllegalItemError";
        /// <summary>
        /// WMファイル不正項目エラーキー
        /// </summary>
        protected const String SETTING_FILE_ERROR_KEY = "commonControlSettingFileError";
        /// <summary>
        /// WMファイル不正項目エラーキー
        /// </summary>
        protected const String SETTING_FILE_NOREQUIRED_ERROR_KEY = "commonNoRequiredItemSettingFileError";

        #endregion

        #region コンストラクタ

        public FileBase() { }

        #endregion

        #region プロテクトメソッド

        /// <summary>
        /// Keyと対応したvalueの辞書を作る
        /// <Param name="node">ノード</Param>
        /// <Param name="key">Key</Param>
        /// <Param name="value">Value</Param>
        /// <Param name="separater">セパレータ</Param>
        /// </summary>
        protected virtual Dictionary<string, int> GetKeyAndValueDictionary(XmlNode node, string key, string value, char separater = '|')
        {
            // Key attribute "a|b" with value attribute "1|2" gives {a:1, b:2}. When both
            // attributes are missing, each splits to one empty string, the length check passes,
            // and the empty-string guard returns an empty dictionary. Key "a|b" with no value
            // attribute gives counts 2 and 1, so it throws.
            Dictionary<string, int> dic = new Dictionary<string, int>();

            //1ノードの属性
            XmlAttributeCollection attributeList = node.Attributes;

            //Key
            string keyList = "";

            //Value
            string valueList = "";

            //属性値取得
            foreach (XmlAttribute attribute in attributeList)
            {
                // If key and value name the same attribute, only this branch matches, so valueList
                // stays "" and the result is empty.
                if (attribute.Name == key)
                {
                    keyList = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == value)
                {
                    valueList = LanguageXmlSettings.getTranslatedValue(attribute);
                }
            }

            string[] arrayKey = keyList.Split(separater);
            string[] arrayValue = valueList.Split(separater);

            // Its return value is not used; a mismatch stops the method by throwing.
            CheckArrayLength(arrayKey, arrayValue);

            //keyと対応したvalueを辞書に入れるする
            if (!String.IsNullOrEmpty(keyList) && !String.IsNullOrEmpty(valueList))
            {
                // Duplicate keys such as "a|a" make Dictionary.Add throw ArgumentException rather
                // than a ZalroRoException.
                for (int i = 0; i < arrayKey.Length; i++)
                {
                    dic.Add(arrayKey[i], ParseStringToInteger(arrayValue[i]));
                }
            }

            return dic;
        }

        /// <summary>
        /// ノードの値を整数値に変換して返す
        /// <Param name="inputVal"></Param>
        /// </summary>
        protected virtual int ParseStringToInteger(string inputVal)
        {
            // With default int.TryParse styles, surrounding whitespace and a sign are accepted: "
            // -12 " gives -12. Input such as "1.5", "" or null throws.
            int val = 0;
            //整数値に変換する
            if (!int.TryParse(inputVal, out val))
            {
                throw new ZalroRoException(ILLEGAL_ITEM_KEY, ExceptionTypes.Critical);
            }

            return val;
        }

        /// <summary>
        /// 配列の長さ検査
        /// <Param name="arrayKey">配列のkey</Param>
        /// <Param name="arrayValue">配列のvalue</Param>
        /// </summary>
        private bool CheckArrayLength(string[] arrayKey, string[] arrayVal)
        {
            bool result = true;

            // Equal lengths return true; unequal lengths throw, so callers never see false.
            if (arrayKey.Length != arrayVal.Length)
            {
                result = false;
                throw new ZalroRoException(ILLEGAL_ITEM_KEY, ExceptionTypes.Critical);
            }

            return result;
        }
        #endregion

        #region setting.xmlを操作

        /// <summary>
        /// Deserializes the whole file as T. Any failure, such as a missing file or XML that does
        /// not fit T, is rethrown as a critical error. That error carries key
        /// commonOpenFileErrorWithFilePath, the caught exception, and the localized text for that
        /// key formatted with filePath.
        /// </summary>
        public static T Load<T>(string filePath) where T : ConfigBase
        {
            T configData = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // The encoding is UTF-8 without a byte order mark; StreamReader still detects a
                // byte order mark in the file by default.
                using (var reader = new StreamReader(filePath, new System.Text.UTF8Encoding(false)))
                {
                    configData = (T)serializer.Deserialize(reader);
                }
            }
            catch (System.Exception ex)
            {
                string messageKey = "commonOpenFileErrorWithFilePath";
                string message = string.Format(LanguageXmlSettings.getValue(messageKey), filePath);
                throw new ZalroRoException(messageKey, ExceptionTypes.Critical, ex, message);
            }

            return configData;
        }

        /// <summary>
        /// Marked Obsolete, so any call produces a compiler warning.
        /// </summary>
        [Obsolete("デバッグ時のみ使用可能")]
        public static void Save<T>(string filePath, T configData) where T : ConfigBase
        {
        }
        #endregion
    }       
}
