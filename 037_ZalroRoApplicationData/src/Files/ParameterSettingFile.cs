/*
 * Reads an XML parameter settings file and, in convert mode, writes its values into a
 * ParameterSettingDataSet. Load collects the parameter elements and turns each one into a
 * ParameterNodeData with ConvertNodeToData. It then checks the required attributes, sets the split
 * flag, and picks an InputValueType from value_type and the start and end positions. In convert
 * mode each entry becomes an int through ConvertValue and the overridable per-type converters. It
 * is matched to a grid item by number and positions, or else to the items that share its number,
 * and written with UpdateToOrgValue. Items that reject their value are joined into one string and
 * reported as a single warning after the loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;

using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Utility;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data.Files
{
    /// <summary>
    /// パラメータ設定項目ファイル
    /// </summary>
    public abstract class ParameterSettingFile : FileBase
    {
        #region 定数

        #region XML。

        //要素名。
        private const string XML_PARAMETER_TAG = "parameter";

        //属性名。
        private const string XML_PARAMETER_NO_ATTR = "parameter_no";//パラメータ番号

        private const string XML_DEVICE_NO_ATTR = "device_no";//対象番号
        private const string XML_PRECISION_ATTR = "precision";       //換算比率
        private const string XML_REF_PRECISION_ATTR = "ref_precision"; //参照換算比率
        private const string XML_VALUE_TYPE_ATTR = "value_type";  //入力範囲種別
        private const string XML_CANDIDATE_ATTR = "candidate";        //選択肢
        private const string XML_CANDIDATE_VALUE_ATTR = "candidate_value";        //選択肢の値
        private const string XML_VALUE_ATTR = "value";        //値
        private const string XML_START_POSISION_ATTR = "start_pos";   //開始ビット位置
        private const string XML_END_POSITION_ATTR = "end_pos";       //終了ビット位置

        //属性値。
        private const string XML_VALUE_TYPE_STRING = "string";        //入力範囲種別 文字列
        private const string XML_VALUE_TYPE_INTEGER = "int";          //入力範囲種別 数値
        private const string XML_VALUE_TYPE_DOUBLE = "double";        //入力範囲種別 実数値
        private const string XML_VALUE_TYPE_HEX = "hex";             //入力範囲種別 16進数

        //データ類

        private const string FILE_CONVERT_FAILURE_MESSAGE = "parameterSettingConvertFailureMessage"; //ファイルから読み込まれた値の変換に失敗しました。


        #endregion

        #endregion

        #region プロパティ

        //ファイルパラメータ変換 モード
        // true : ファイルパラメータ変換モード、false : キャンバスパラメータ編集モード
        private bool isConvertMode;
        /// <summary>
        /// Must be set before Load. While it is false, which is the default, Load only parses and
        /// validates the file and leaves the data set untouched.
        /// </summary>
        public bool IsConvertMode
        {
            get { return isConvertMode; }
            set { isConvertMode = value; }
        }


        #endregion

        #region メソッド

        /// <summary>
        /// パラメータ設定ファイルからパラメータを読み込む
        /// </summary>
        /// <param name="filePath">ファイルのパス</param>
        public void Load(string filePath, ParameterSettingDataSet ds)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // XmlDocument.Load throws for a missing file or malformed XML before any parameter is
            // read.
            xmlDoc.Load(filePath);
            // GetElementsByTagName matches parameter elements at any depth and in document order,
            // so nesting in the file does not change what is read.
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName(XML_PARAMETER_TAG);

            // Every node is validated before any update. One entry missing a required attribute
            // therefore throws and leaves ds unchanged, even in convert mode.
            List <ParameterNodeData> paramDataList = new List<ParameterNodeData>();
            
            //パラメータをオブジェクトリストに格納
            GetParameterDataList(nodeList, ref paramDataList);

            //ファイルパラメータ変換モードの場合は、Pノードに File の値を反映する。
            if (isConvertMode)
            {
                //FileのパラメータをDataSetに設定
                string errorParams = "";
                // The warning is raised only after the loop has tried all entries, so one failing
                // item does not stop later ones from being written.
                if (!UpdateDataSetWithFileParameter(ref ds, paramDataList, out errorParams))
                {
                    throw new ZalroRoException(FILE_CONVERT_FAILURE_MESSAGE,errorParams,ExceptionTypes.Warning);
                }
            }
        }

        /// <summary>
        /// DataSet に、ファイルから読み取ったパラメータを反映させる
        /// </summary>
        /// <param name="ds">更新対象となるデータセット</param>
        /// <param name="fileDatas">ファイルから読み取った情報のリスト</param>
        /// <param name="errorParams">変換に失敗したパラメータ文字列</param>
        /// <returns>ture: 変換に成功した / false: 変換に失敗した</returns>
        private bool UpdateDataSetWithFileParameter(ref ParameterSettingDataSet ds, List<ParameterNodeData> fileDatas, out string errorParams)
        {
            errorParams = "";
            foreach (ParameterNodeData fileParameter in fileDatas)
            {
                // Looks up the item by parameter number plus start and end positions. When nothing
                // is returned, the entry falls through to the same-number search in the overload.
                ParameterSettingDataSet.DataGridItem item = ds.GetDataGridItem(fileParameter.ParameterNo, fileParameter.StartPos, fileParameter.EndPos);
               
                if (item != null)
                {
                    // Conversion exceptions are not caught here, so a bad value stops the loop and
                    // items already updated keep their new values.
                    int val = this.ConvertValue(fileParameter.ValueType, fileParameter);
                    if (!item.UpdateToOrgValue(val))
                    {
                        AppendErrorParams(ref errorParams, item);
                    }
                }
                else
                {
                    UpdateDataSetWithFileParameter(ref ds, fileParameter,ref errorParams);
                }
            }

            // Success means no item was appended. An entry that matches no item at all adds
            // nothing and still counts as success.
            return string.IsNullOrEmpty(errorParams);
        }

        /// <summary>
        /// 同番地のパラメータにもデータを追加する
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="fileParameter"></param>
        private void UpdateDataSetWithFileParameter(ref ParameterSettingDataSet ds, ParameterNodeData fileParameter, ref string errorParams)
        {
            // Fallback for entries with no exact match: each item that shares the parameter number
            // is a candidate, filtered by the item's own bit positions.
            IList<ParameterSettingDataSet.DataGridItem> itemList = ds.GetDataGridItemList(fileParameter.ParameterNo);

            foreach (ParameterSettingDataSet.DataGridItem item in itemList)
            {
                //同パラメータ番号の開始位置が 0 以下の場合は処理しない。
                if (item.StartPos <= 0 || item.EndPos < item.StartPos)
                {
                    // Items whose end position comes before their start are skipped as well, so
                    // only items with a positive, ordered range go on.
                    continue;
                }

                //入力値を変換
                int val = this.ConvertValue(fileParameter.ValueType, fileParameter);

                //ファイルから値を読み込んで格納したパラメータの値 + bit位置
                int beforeVal = 0;
                // ResolutValue receives the converted value as decimal text plus this item's start
                // and end positions. A result of 0 means this item gets no update from this entry.
                beforeVal = StringManipulations.ResolutValue(val.ToString(), item.StartPos, item.EndPos);

                if (beforeVal == 0)
                {
                    continue;
                }

                // The whole converted value is passed to UpdateToOrgValue, not the ResolutValue
                // result.
                if (!item.UpdateToOrgValue(val))
                {
                    AppendErrorParams(ref errorParams, item);
                }
            }
        }

        /// <summary>
        /// Builds the comma-joined failure list. Example: after items whose
        /// ConvertToParameterNoWithDigit gives A and then B, errorParams is "A,B", with no leading
        /// comma.
        /// </summary>
        private void AppendErrorParams(ref string errorParams, ParameterSettingDataSet.DataGridItem item)
        {
            string errorParam = item.ConvertToParameterNoWithDigit();
            if(string.IsNullOrEmpty(errorParams))
            {
                errorParams = errorParam;
            }
            else
            {
                errorParams += "," + errorParam;
            }
        }

        /// <summary>
        /// パラメータノードのリストよりXMLから取得したオブジェクトのリストを取得
        /// </summary>
        /// <param name="nodeList">パラメータノードリスト</param>
        /// <param name="paramList">パラメータデータリスト</param>
        private void GetParameterDataList(XmlNodeList nodeList, ref List<ParameterNodeData> paramList)
        {
            // Any exception from CheckProperties propagates out, so the list is complete only when
            // every node is valid.
            foreach (XmlNode paramNode in nodeList)
            {               
                ParameterNodeData data = this.ConvertNodeToData(paramNode);
                data.CheckProperties();
                // Runs after validation, so the positions it tests are never the -1 markers.
                data.UpdateSeparate();
                paramList.Add(data);
            }
        }

        /// <summary>
        /// 桁数分シフトした状態に計算する
        /// </summary>
        /// <param name="devicedVal">除算値</param>
        /// <param name="sPos">開始位置</param>
        /// <returns></returns>
        private int GetBeforeDividedValue(int devicedVal, int sPos)
        {
            // Shifts by decimal digits, not bits. Example: value 5 with sPos 3 gives 5 × 10^2 =
            // 500, and sPos 1 multiplies by 1. With sPos 0 the factor is 0.1, and the int cast
            // truncates 5 × 0.1 to 0.
            double num = Math.Pow(10, sPos - 1);

            return (int)(devicedVal * num);
        }

        /// <summary>
        /// 属性値を ParameterNodeData へ変換
        /// </summary>
        /// <param name="node">パラメータ属性を含むパラメータ Node</param>
        /// <returns>パラメータ属性値を格納したParameterNodeDataクラス</returns>
        public ParameterNodeData ConvertNodeToData(XmlNode node)
        {
            ParameterNodeData data = new ParameterNodeData();
            // Positions stay 0 when the attribute is absent, which ConvertToInputValueType reads
            // as no split. A value that is present but not numeric becomes -1 and is rejected by
            // CheckRequiredProperties.
            int startPos = 0;
            int endPos = 0;

            //選択肢と値
            data.CandidateDic = GetKeyAndValueDictionary(node, XML_CANDIDATE_ATTR,XML_CANDIDATE_VALUE_ATTR, '|');

            //属性をノードデータへ取得
            foreach (XmlAttribute attr in node.Attributes)
            {
                // Attributes are matched by exact name and any others are ignored. Each stored
                // value passes through LanguageXmlSettings.getTranslatedValue first.
                if (attr.Name == XML_PARAMETER_NO_ATTR)
                {
                    data.ParameterNo = LanguageXmlSettings.getTranslatedValue(attr);
                }
                if (attr.Name == XML_DEVICE_NO_ATTR)
                {
                    data.DeviceNo = LanguageXmlSettings.getTranslatedValue(attr); ;
                }
                if (attr.Name == XML_VALUE_ATTR)
                {
                    data.ParameterValue = LanguageXmlSettings.getTranslatedValue(attr); ;
                }
                if (attr.Name == XML_PRECISION_ATTR)
                {
                    data.Precision = LanguageXmlSettings.getTranslatedValue(attr); ;
                }
                if (attr.Name == XML_REF_PRECISION_ATTR)
                {
                    data.RefPrecision = LanguageXmlSettings.getTranslatedValue(attr); ;
                }
                if (attr.Name == XML_VALUE_TYPE_ATTR)
                {
                    data.ValueTypeStr = LanguageXmlSettings.getTranslatedValue(attr); ;
                }
                if (attr.Name == XML_START_POSISION_ATTR)
                {
                    // An explicit "-1" in the file also ends up as -1, since TryParse accepts it,
                    // and it fails validation the same way.
                    if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out startPos))
                    {
                        startPos = -1;
                    }
                    data.StartPos = startPos;
                }
                if (attr.Name == XML_END_POSITION_ATTR)
                {
                    if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out endPos))
                    {
                        endPos = -1;
                    }
                    data.EndPos = endPos;
                }
            }

            // ValueType is derived only after all attributes are read, because it depends on
            // value_type and both positions together.
            data.ValueType = ConvertToInputValueType(data.ValueTypeStr, data.StartPos, data.EndPos);
            return data;
        }

        /// <summary>
        /// Example: "string" with start 0 and end 0 gives List, and with start 3 gives Division.
        /// "hex" gives Hexadecimal whatever the positions. "int", "double" or any other text gives
        /// Numeric at 0/0 and Division otherwise. This method never returns UnKnown.
        /// </summary>
        private ParameterSettingFile.InputValueType ConvertToInputValueType(string strInputValueType, int sPos, int ePos)
        {
            InputValueType inputValType = InputValueType.UnKnown;

            //XML属性値を InputValueType 型に変換
            if (strInputValueType == XML_VALUE_TYPE_STRING)
            {
                // Both positions must be 0; a single non-zero position is enough for Division.
                if (sPos == 0 && ePos == 0)
                {
                    //開始位置、終了位置が 0 の場合は、候補値から算出
                    inputValType = InputValueType.List;
                }
                else
                {
                    inputValType = InputValueType.Division;
                }
            }
            else if (strInputValueType == XML_VALUE_TYPE_HEX)
            {
                inputValType = InputValueType.Hexadecimal;
            }
            else
            {
                if (sPos == 0 && ePos == 0)
                {
                    inputValType = InputValueType.Numeric;
                }
                else
                {
                    inputValType = InputValueType.Division;
                }
            }

            return inputValType;
        }
        
        /// <summary>
        /// 入力された値を変換する
        /// </summary>
        /// <param name="input"></param>
        private int ConvertValue(ParameterSettingFile.InputValueType input, ParameterNodeData dat)
        {
            // Stays 0 for UnKnown, which ConvertToInputValueType does not produce.
            int returnVal = 0;
            if (input == InputValueType.Numeric)
            {
                returnVal = ConvertNumericToInteger(dat.ParameterValue, dat.Precision, dat.HasRefPrecision);
            }
            else if (input == InputValueType.Hexadecimal)
            {
                returnVal = ConvertHexadecimalToInteger(dat.ParameterValue);
            }
            else if (input == InputValueType.List)
            {
                returnVal = ConvertListToInteger(dat.ParameterValue, dat.CandidateDic);
            }
            else if (input == InputValueType.Division)
            {
                returnVal = ConvertDivisionToInteger(dat.ParameterValue, dat.Precision, dat.HasRefPrecision, dat.StartPos, dat.CandidateDic);
            }

            return returnVal;
        }

        /// <summary>
        /// The per-type converters are virtual so a subclass can change how one input type becomes
        /// an int without touching the matching and update flow.
        /// </summary>
        protected virtual int ConvertNumericToInteger(string inputVal,string precision, bool hasRefPrecision)
        {
            return this.ValueToInteger(inputVal, precision, hasRefPrecision);
        }
        protected virtual int ConvertHexadecimalToInteger(string inputVal)
        {
            // The base versions for Hexadecimal and List hand the raw value text to
            // ParseStringToInteger.
            return ParseStringToInteger(inputVal);
        }
        protected virtual int ConvertListToInteger(string inputVal, Dictionary<string, int> inputDic)
        {
            return ParseStringToInteger(inputVal);
        }
        /// <summary>
        /// Example: value "5" with an empty precision and start_pos 3 becomes 5 through
        /// ValueToInteger, then 500 through GetBeforeDividedValue.
        /// </summary>
        protected virtual int ConvertDivisionToInteger(string inputVal, string precision, bool hasRefPrecision, int sPos, Dictionary<string, int> inputDic)
        {
            int returnVal = 0;
            returnVal = ValueToInteger(inputVal, precision, hasRefPrecision);
            returnVal = GetBeforeDividedValue(returnVal, sPos);
            return returnVal;
        }

        /// <summary>
        /// Example: "12.3" with precision "0.1" gives Math.Round(123.0) = 123. "12.7" with an empty
        /// precision, or with any ref_precision, is truncated to 12. Math.Round here rounds halves
        /// to even, and both parses use the current culture's number format.
        /// </summary>
        private int ValueToInteger(string inputVal, string precision, bool hasRefPre)
        {
            double val = 0;
            double dicVal = 0;
            int returnVal = 0;

            //数値に変換できない場合はZalroRoException 
            if (Double.TryParse(inputVal, out val))
            {
                //ref_precision が設定されている場合は処理を行わない。
                if (hasRefPre)
                {
                    // The int cast truncates toward zero, so -2.7 becomes -2.
                    returnVal = (int)val;
                }
                else if (string.IsNullOrEmpty(precision))
                {
                    returnVal = (int)val;
                }
                else if(double.TryParse(precision, out dicVal))
                {
                    //小数点 or 実数値 入力したデータを、換算比率で元の値に戻して算出する
                    returnVal = (int)Math.Round(val / dicVal);
                }
                else
                {
                    throw new ZalroRoException(ILLEGAL_ITEM_KEY, ExceptionTypes.Error);
                }
            }
            else
            {
                // Text that does not parse as a number, such as an empty value or letters, ends
                // the conversion with an Error-type exception.
                throw new ZalroRoException(ILLEGAL_ITEM_KEY, ExceptionTypes.Error);
            }
            return returnVal;
        }

        /// <summary>
        /// Empty hook for subclasses; the base version does nothing, so calling base from an
        /// override is optional.
        /// </summary>
        protected virtual void OnParameterLoaded(ParameterSettingDataSet ds)
        {
        }

        #endregion

        #region enum
        /// <summary>
        /// 入力値の型に当たる InputValueType
        /// 入力範囲の値
        /// </summary>
        public enum InputValueType
        {
            //数値入力
            Numeric = 0,

            //16進数文字列入力
            Hexadecimal = 1,

            //文字要素のリストから値を算出する
            List = 2,

            //除算された項目の入力
            Division = 3,

            //未設定
            UnKnown = -1

        }
        #endregion

        #region class

        /// <summary>
        /// パラメータ設定ファイルを格納した、ノードデータクラス
        /// </summary>
        public class ParameterNodeData
        {
            #region 変数

            /// <summary>
            /// Keys passed to ZalroRoException. NO_REQUIRED_ITEM_KEY is thrown by
            /// CheckRequiredProperties.
            /// </summary>
            private const string NO_REQUIRED_ITEM_KEY = "parameterSettingFileNoRequiredItemError";        //必須項目error
            private const string ILLEGAL_ITEM_KEY = "parameterSettingFileIllegalItemError";                //不正値項目error

            private string parameterNo_;  //パラメータ番号
            private string deviceNo_;     //対象番号
            private string parameterValue_;//パラメータの値

            private string valueTypeStr_; //入力範囲種別
            private InputValueType valueType_;

            /// <summary>
            /// Filled in ConvertNodeToData from the candidate and candidate_value attributes, split
            /// on '|'. GetCandidate does reverse lookups on it.
            /// </summary>
            private Dictionary<string, int> candidateDic_; //候補値辞書

            private string precision_;        //換算比率
            private string refPrecision_;     //参照換算比率
            /// <summary>
            /// 0 means the attribute was absent; -1 marks an attribute whose text did not parse as
            /// an integer.
            /// </summary>
            private int startPos_;        //開始ビット位置
            private int endPos_;          //終了ビット位置

            /// <summary>
            /// Defaults to false and is set to true by UpdateSeparate.
            /// </summary>
            private bool sepParaFlg_;      //分割設定フラグ
            #endregion

            #region プロパティ

            public string ParameterNo
            {
                get { return this.parameterNo_; }
                set { this.parameterNo_ = value; }
            }
            public string DeviceNo
            {
                get { return this.deviceNo_; }
                set { this.deviceNo_ = value; }
            }
            public string ParameterValue
            {
                get { return this.parameterValue_; }
                set { this.parameterValue_ = value; }
            }
            public string ValueTypeStr
            {
                get { return this.valueTypeStr_; }
                set { this.valueTypeStr_ = value; }
            }
            public InputValueType ValueType
            {
                get { return this.valueType_; }
                set { this.valueType_ = value; }
            }
            public Dictionary<string, int> CandidateDic
            {
                get { return this.candidateDic_; }
                set { this.candidateDic_ = value; }
            }
            public string Precision
            {
                get { return this.precision_; }
                set { this.precision_ = value; }
            }
            public string RefPrecision
            {
                get { return this.refPrecision_; }
                set { this.refPrecision_ = value; }
            }
            /// <summary>
            /// Only presence matters: any non-empty ref_precision makes ValueToInteger skip
            /// precision scaling, and the ref_precision text is not parsed here.
            /// </summary>
            public bool HasRefPrecision
            {
                get { return !string.IsNullOrEmpty(this.RefPrecision); }
            }
            public int StartPos
            {
                get { return this.startPos_; }
                set { this.startPos_ = value; }
            }
            public int EndPos
            {
                get { return this.endPos_; }
                set { this.endPos_ = value; }
            }
            public bool SepParaFlg
            {
                get { return this.sepParaFlg_; }
                set { this.sepParaFlg_ = value; }
            }

            #endregion

            #region コンストラクタ

            /// <summary>
            /// ParameterNodeDataクラスのコンストラクタ
            /// </summary>
            public ParameterNodeData()
            {
            }

            #endregion

            /// <summary>
            /// 開始ビットおよび終了ビットが設定されていたら、分割設定があると判断して変更する
            /// </summary>
            public void UpdateSeparate()
            {
                // Both positions must be non-zero, so a pair of 3 and 0 leaves the flag false.
                // This method never clears a flag that is already set.
                if (this.startPos_ != 0 && this.endPos_ != 0)
                {
                    this.sepParaFlg_ = true;
                }
            }

            public void CheckProperties()
            {               
                CheckRequiredProperties();
            }

            /// <summary>
            /// Returns the first key, in dictionary enumeration order, whose value equals value, or
            /// string.Empty when no key does.
            /// </summary>
            public string GetCandidate(int value)
            {
                string result = string.Empty;
                foreach (KeyValuePair<string, int> kvp in CandidateDic)
                {
                    if (kvp.Value == value)
                    {
                        result = kvp.Key;
                        break;
                    }
                }
                return result;
            }

            #region プライベートメソッド

            /// <summary>
            /// ファイルよりデータの属性を読み込んだ際に必須属性がないことをチェックする。
            /// </summary>
            private void CheckRequiredProperties()
            {
                // device_no, precision and ref_precision are optional. An empty string counts as
                // missing for the three required text attributes.
                if (String.IsNullOrEmpty(this.parameterNo_) || String.IsNullOrEmpty(this.parameterValue_)
                    || String.IsNullOrEmpty(this.valueTypeStr_)
                    || this.startPos_ == -1 || this.endPos_ == -1)
                {
                    throw new ZalroRoException(NO_REQUIRED_ITEM_KEY, ExceptionTypes.Error);
                }

                return;
            }

            #endregion

            
        }

        #endregion
    }
}
