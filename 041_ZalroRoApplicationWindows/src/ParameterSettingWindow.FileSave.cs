/*
 * Saves the parameter grid either as an XML-style text file or as a CSV file, and also handles
 * grid copy and paste, pushing edited values into the global variable store, USB open checks and
 * device value reads. SaveParameterFile gathers device attributes from GlobalVariableSet, or from
 * the paramFile* fields when isControlerInfoSaveEnable is set. It then narrows device and motor
 * XML node lists with successive attribute filters to resolve an SJ number, a function string and
 * a motor type. Next it writes the header, software version, parameter elements from
 * WriteParameterToStream, motor, filter and device info, and the end tag, and finally reloads the
 * saved file through GetParamertFileDeviceInfo. Copy puts selected values under paramCopyPaste,
 * and paste writes them back into consecutive rows starting at the selected row.
 */
#pragma warning disable 108,114
namespace ZalroRo.Application.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Xml;
    using System.Text;
    using System.Text.RegularExpressions;
    using ZalroRo.Common.Config;
    using ZalroRo.Application.Controls;
    using ZalroRo.Service.Parameter;
    using ZalroRo.Application.Xml;
    using ZalroRo.Application.Data;
    using ZalroRo.Common.Windows;
    using System.Windows.Controls.Primitives;

    using ZalroRo.Application.Merge;

    using ZalroRo.Common;
    using ZalroRo.Common.Utility;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using ZalroRo.Common.Xml;
    using ZalroRo.Common.Controls;
    using System.Security.Principal;
    using ZalroRo.Application.Windows.Device;
    using ZalroRo.Application.Usb;

    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        #region メソッド
        /// <summary>
        /// パラメータを保存します
        /// </summary>
        /// <param name="filePath">パス</param>
        private void SaveParameterFile(string filePath)
        {
            // The grid's data set is taken from Data. The same instance feeds both motor-number
            // scans and WriteParameterToStream.
            ParameterSettingDataSet paramDataSet = this.Data as ParameterSettingDataSet;
            // Declared outside the try so the finally block can close the stream even when a later
            // write throws.
            StreamWriter writer = null;
            try 
            {
                //機器情報
                String subSeriesEng = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevGroup) as string;
                // Every value is read with "as string", so a key holding a non-string value yields
                // null here instead of throwing.
                String seriesVersion = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevVersion) as string;
                String capacity = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.Capacity) as string;
                String voltage = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevInputVoltage) as string;
                String mainPowerType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevMainPowerType) as string;
                String classification = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevClassification) as string;
                String sjNo = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevSjNo) as string;
                String motorType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevMotortype) as string;

                //制御器情報が保存可の場合は、制御器情報と電源を上書きする。
                if (this.isControlerInfoSaveEnable)
                {
                    // When controller info may be saved, all eight device values are replaced by
                    // the fields captured from a loaded parameter file, so the lookups below
                    // filter on those values instead of the global ones.
                    subSeriesEng = paramFileSubSeriesEng;
                    seriesVersion = paramFileSeriesVersion;
                    capacity = paramFileCapacity;
                    voltage = paramFileVoltage;
                    mainPowerType = paramMainPowerType;
                    classification = paramFileClassification;
                    sjNo = paramFileSj;
                    motorType = paramFileMotorTypeKey;
 
                }

                // Only hrdwreVersion equal to "VC2" changes behaviour below: it pads the motor
                // number to three digits and picks the "999" fallback and the encoder filter.
                String hrdwreVersion = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
			    // linkType and functionEng both start from DevFunction. linkType stays fixed as a
			    // filter value, while functionEng may be replaced by the motor-number attribute of
			    // a matched device node.
			    String linkType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevFunction) as string;
                String functionEng =
                    GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevFunction) as string;

                //P000の値が形式番号に存在するかチェック
                if (!isMechatroLink3)
                {
                    // Only the first row whose ParameterNo equals MOTOR_NO is examined, because
                    // every path inside the match ends with break.
                    foreach (ParameterSettingDataSet.DataGridItem dgi in paramDataSet.DataGridItemList)
                    {
                        if (dgi.ParameterNo == MOTOR_NO)
                        {
                            String val_motor_no = dgi.Value;
                            if (hrdwreVersion == "VC2")
                            {
                                // int.Parse throws on a non-numeric value. The outer catch then
                                // shows the write-error dialog before any file has been opened.
                                // Example: "7" becomes "007" and "12" becomes "012", while "1234"
                                // stays "1234".
                                int val_int_motor_no = int.Parse(val_motor_no);
                                val_motor_no = val_int_motor_no.ToString("d3");
                            }
                            // This is a substring test. When functionEng already contains the
                            // motor number, the device lookup is skipped and sjNo and functionEng
                            // keep their current values.
                            if (functionEng.Contains(val_motor_no))
                            {
                                break;
                            }
                            //機器情報の取得
                            List<XmlNode> devXmlNodeList = GetDeviceInfoXmlNodeList();
                            //機種XMLファイルから取得してきた機種名称を条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_SERIES_ENG, hrdwreVersion);
                            //サブ機種名称を条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_SUB_SERIES_ENG, subSeriesEng);
                            //機能名称を条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_FUNCTION_ENG, linkType);
                            //バージョンを条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_VERSION, seriesVersion);
                            //電源を条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, "input_v", voltage);
                            //CAPを条件に機種XMLファイル(機器情報)ファイルから対象機種のメインXMLが存在するか検索
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_OUTPUT_CAPACITY, capacity);
                            // Each SearchedNodeListFrom call filters the result of the previous
                            // one, so the list ends up holding nodes that pass the series,
                            // sub-series, function, version, voltage, capacity and power-type
                            // filters in turn.
                            devXmlNodeList = SearchedNodeListFrom(devXmlNodeList, XML_UNIT_POWER_TYPE_ENG, mainPowerType);

                            //P000の値を条件に機器情報ファイルから対象形式XMLが存在するか検索
                            devXmlNodeList = GetXmlNodeListContainsValue(devXmlNodeList, XML_UNIT_MOTOR_NO, val_motor_no);
                            // If no device node carries this motor number, sjNo and functionEng
                            // are left unchanged.
                            if (devXmlNodeList.Count <= 0)
                            {
                                break;
                            }

                            //検索してきたXMLファイル情報から、SJ番号と形式番号を取得
                            sjNo = LanguageXmlSettings.getTranslatedValue(devXmlNodeList[0].Attributes[XML_UNIT_SJ_NO]);
                            // Only the first matching node is used. Replacing functionEng with its
                            // motor-number attribute lets the Contains check in the motor scan
                            // below succeed for this number.
                            functionEng = LanguageXmlSettings.getTranslatedValue(devXmlNodeList[0].Attributes[XML_UNIT_MOTOR_NO]);

                            break;
                        }
                    }
                }

                //形式情報の取得
                List<XmlNode> motorXmlNodeList = GetMotorInfoXmlNodeList();
                //フレーズからDevKeyを取得
                String key = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DevKeyPhrase) as string;

                //形式情報取得XMLから、DevKeyを条件にXMLファイルのXMLNodeを検索し、XMLNodeリスト(対象機種の形式リスト)を作成
                //形式のあるXMLファイルを検索
                motorXmlNodeList = SearchedNodeListFrom(motorXmlNodeList, XML_UNIT_DEVKEY, key);

                //形式XMLタグ(動作設定時に使用する形式XMLから取得、
                //第１階層グループを選択されているXMLファイルが「形式」XMLタグであり、且つその次の階層に存在する形式XMLタグ
                if (!isMechatroLink3)
                {
                    // This second scan finds the same MOTOR_NO row and normalises its value the
                    // same way. If no such row exists, or in MechatroLink3 mode, motorXmlNodeList
                    // stays the DevKey-filtered list.
                    foreach (ParameterSettingDataSet.DataGridItem dgi in paramDataSet.DataGridItemList)
                    {
                        //P000の値を取得
                        if (dgi.ParameterNo == MOTOR_NO)
                        {
                            String val_motor_no = dgi.Value;

                            if (hrdwreVersion == "VC2")
                            {
                                int val_int_motor_no = int.Parse(val_motor_no);
                                val_motor_no = val_int_motor_no.ToString("d3");
                            }
                            
                            //対象機種の形式リスト(XMLNodeList)から、ちょっと前で取得したP000の値と
                            //形式XMLファイル属性項目値(number)を条件に一致するものを、形式XMLファイル(形式情報)に検索。
                            List<XmlNode> matchMotorL = SearchedNodeListFrom(motorXmlNodeList, XML_UNIT_MOTOR_NO, val_motor_no);
                            // Matches are discarded when functionEng does not contain the motor
                            // number, so the fallback branch below runs instead.
                            if (!functionEng.Contains(val_motor_no))
                            {
                                matchMotorL.Clear();
                            }
                            //検索条件に一致する形式XMLが存在しない場合
                            if (matchMotorL.Count == 0)
                            {
                                // P817:英数字化対応専用機
                                if (hrdwreVersion == "VC2")
                                {
                                    //機種XMLファイル(機器情報)の形式XMLファイルの属性項目値(number) = "999" のXMLタグを
                                    motorXmlNodeList = SearchedNodeListFrom(motorXmlNodeList, XML_UNIT_MOTOR_NO, "999");
                                    // With "VC2" and no match, the list is narrowed to nodes
                                    // numbered "999".
                                    break;
                                }
                                // それ以外
                                else
                                {
                                    //機種XMLファイル(機器情報)の形式XMLファイルの属性項目値(number)
                                    //を条件に存在確認
                                    //リストに追加
                                    motorXmlNodeList =
                                        SearchedNodeListFrom(motorXmlNodeList, XML_UNIT_MOTOR_NO, "9999");

                                    // The "999" search runs on the list that was just narrowed by
                                    // "9999", and its results are appended after it.
                                    // motorXmlNodeList[0] below therefore comes from the "9999"
                                    // result whenever that result is non-empty.
                                    List<XmlNode> special_matchMotorL = SearchedNodeListFrom(motorXmlNodeList, XML_UNIT_MOTOR_NO, "999");

                                    motorXmlNodeList.AddRange(special_matchMotorL);

                                    break;
                                }
                            }
                            else
                            {
                                // With exact matches present, they replace the DevKey list before
                                // the classification filter is applied.
                                motorXmlNodeList = matchMotorL;
                            }
                            break;
                        }
                    }
                }

                //形式XMLタグ(動作設定時に使用する形式XMLから取得、
                //第１階層グループを選択されているXMLファイルが「形式」XMLタグであり、且つその次の階層に存在する形式XMLタグ
                motorXmlNodeList =
                    SearchedNodeListFrom(motorXmlNodeList, XML_MOTOR_CLASSIFICATION_ENG, classification);

                // The encoder filter applies only to "VC2" hardware outside MechatroLink3 mode,
                // and uses the value of the first P001 row.
                if ((hrdwreVersion == "VC2") && (!isMechatroLink3))
                {
                    //エンコーダ分類取得
                    foreach (ParameterSettingDataSet.DataGridItem dgi in paramDataSet.DataGridItemList)
                    {
                        //P001の値を取得
                        if (dgi.ParameterNo == "P001")
                        {
                        //形式XMLタグ(動作設定時に使用する形式XMLから取得、
                        //第１階層グループを選択されているXMLファイルが「形式」XMLタグであり、且つその次の階層に存在する形式XMLタグ)内の「P001」属性項目の「encoder」属性項目を条件に検索
                            motorXmlNodeList =
                                    SearchedNodeListFrom(motorXmlNodeList, "encoder", dgi.Value);
                            break;
                        }
                    }
                }
                //対象形式XMLファイル内の属性項目値(type)
                if (motorXmlNodeList.Count > 0)
                {
                    // The motor type is the translated "type" attribute of the first node that
                    // survived all filters.
                    motorType = LanguageXmlSettings.getTranslatedValue(motorXmlNodeList[0].Attributes["type"]);
                }
                else
                {
                    // If every filter combined leaves nothing, the motor type falls back to
                    // SPECIAL_MOTOR_STRING.
                    motorType = SPECIAL_MOTOR_STRING;
                }

                //副機種の属性を付与
                if (!string.IsNullOrEmpty(subSeriesEng))
                {
                    subSeriesEng = "sub_series_en=\"" + subSeriesEng + "\" ";
                }

                //機器バージョンの属性を付与
                if (!string.IsNullOrEmpty(seriesVersion))
                {
                    seriesVersion = "series_version=\"" + seriesVersion + "\" ";
                }

                //機器容量の属性を付与
                if (!string.IsNullOrEmpty(capacity))
                {
                    capacity = "capacity=\"" + capacity + "\" ";
                }

                //電圧の属性を付与
                if (!string.IsNullOrEmpty(voltage))
                {
                    voltage = "voltage=\"" + voltage + "\" ";
                }

                //電源種別の属性を付与
                if (!string.IsNullOrEmpty(mainPowerType))
                {
                    mainPowerType = "power_type=\"" + mainPowerType + "\" ";
                }

                //分類の属性を付与
                if (!string.IsNullOrEmpty(classification))
                {
                    classification = "classification=\"" + classification + "\" ";
                }

                //sj_noの属性を付与
                if (!string.IsNullOrEmpty(sjNo))
                {
                    sjNo = "sj_no=\"" + sjNo + "\" ";
                }

                //形式の属性を付与
                if (!string.IsNullOrEmpty(motorType))
                {
                    motorType = "motor_type=\"" + XmlDocuments.ReplaceXmlString(motorType) + "\" ";
                }

                // Passing false to UTF8Encoding omits the byte-order mark. Passing false as the
                // append argument overwrites any existing file at filePath.
                UTF8Encoding utf8 = new UTF8Encoding(false);
                writer = new StreamWriter(filePath, false, utf8);
                // ヘッダー部
                writer.WriteLine(XML_HEADER);

                // 開始タグ部
                writer.WriteLine(XML_START_TAG);

                string ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                String softwareVersion = "<software_info version=\"" + ver + "\"/>";
                writer.WriteLine(softwareVersion);

                #region パラメータ部
				// A tab count of 0 writes parameter elements with no indentation. Any exception
				// from it reaches the outer catch, so the end tag is not written.
				WriteParameterToStream(paramDataSet, writer, 0);
				writer.WriteLine(GetMotorSettingInfo());

                #region フィルタ設定保存

                // The feedback filter selection is written through its ToString text as the value
                // attribute.
                string temp = FBFilterSettingSelection.ToString();
                string filter_settings = "<feedback_filter_setting_info value=\"" + temp + "\"/>";
                writer.WriteLine(filter_settings);

                #endregion

                #region 機器情報保存
                // Only UsbException is absorbed here. Any other exception from GetDeviceInfo goes
                // to the outer catch and skips the end tag.
                try
                {
                    writer.WriteLine(devSt_.GetDeviceInfo());   //機器情報の保存
                }
                catch (UsbException)
                {
                    //USB制御処理に異常発生(機器情報取得処理呼び出しエラー)
                    //機器情報が取得できなかった場合でも終了タグを記入する
                }
                #endregion
                // 終了タグ部
                writer.WriteLine(XML_END_TAG);
            }
            catch
            {
                // Any failure shows the write-error dialog.
                MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, DIALOG_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                //確実にファイルを閉じるために、必ずファイルを閉じる
                if (writer != null)
                {
                    // Close flushes buffered text and releases the file on both success and
                    // failure. writer stays null only if the StreamWriter constructor was never
                    // reached or failed.
                    writer.Close();
                }
            }

            //制御系上に保存されている情報をメイン画面の制御系情報を表示するボタンに読込んで更新
            try
            {
                //保存したファイルを読込む
                XmlDocument param = new XmlDocument();
                // A null XmlResolver stops XmlDocument from fetching external DTDs or entities
                // while the saved file is reloaded.
                param.XmlResolver = null;
                //制御器情報取得
                param.Load(filePath);

                // This reload runs even after a failed write. Any exception from Load or
                // GetParamertFileDeviceInfo is swallowed, so the save itself never reports it.
                GetParamertFileDeviceInfo(param);
            }
            catch
            {
            }

            #endregion
        }

        /// <summary>
        /// パラメータをストリームに書き込みます。
        /// </summary>
        /// <param name="paramDs">パラメータデータセット</param>
        /// <param name="sw">ストリーム</param>
        /// <param name="baseTabNum">ベースタブの数</param>
        public static void WriteParameterToStream(ParameterSettingDataSet paramDs,
            StreamWriter sw, int baseTabNum)
        {

            //引数チェック
            if ((paramDs == null) || (sw == null) || (baseTabNum < 0))
            {
                // Null arguments or a negative tab count return silently without writing anything.
                return;
            }

            //タブ埋め
            string tabs = "";
            // The prefix has one tab per level. Example: baseTabNum 2 gives "\t\t" before each
            // element.
            for (int t = 0; t < baseTabNum; t++)
            {
                tabs += "\t";
            }
            try
            {
                // i indexes DataGridItemList alongside the foreach and is incremented at the end
                // of each pass. The loop therefore reads every field through DataGridItemList[i],
                // which is the same item as dgi.
                int i = 0;

                foreach (ParameterSettingDataSet.DataGridItem dgi in paramDs.DataGridItemList)
                {
                    double convertedValue = 0;

                    #region 指令小数点位置対応後の出力データ補正箇所
                    string val_min = "";
                    string val_max = "";
                    string val_value = "";
                    string val_init = "";
                    // precision stays 1 unless both precision fields are non-empty and Precision
                    // parses as a number.
                    double precision = 1;

                    //「16bit小数点化」の場合
                    if (paramDs.DataGridItemList[i].RefPrecision != "" && paramDs.DataGridItemList[i].Precision != "")
                    {
                        //精度で割って出力値へ変換
                        if (!double.TryParse(paramDs.DataGridItemList[i].Precision, out precision))
                        {
                            // If Precision cannot be parsed, the divisor is 1 and the values are
                            // written unscaled.
                            precision = 1;
                        }
                        // The stored integers are divided by the precision for output. Example:
                        // MinValue "250" with Precision "10" gives 25. double.Parse uses the
                        // current culture and throws on non-numeric text, which ends the whole
                        // write.
                        convertedValue = double.Parse(paramDs.DataGridItemList[i].MinValue) / precision;
                        val_min = convertedValue.ToString();

                        convertedValue = double.Parse(paramDs.DataGridItemList[i].MaxValue) / precision;
                        val_max = convertedValue.ToString();

                        convertedValue = double.Parse(paramDs.DataGridItemList[i].Value) / precision;
                        val_value = convertedValue.ToString();

                        convertedValue = double.Parse(paramDs.DataGridItemList[i].InitValue) / precision;
                        val_init = convertedValue.ToString();

                    }
                    //候補番号の場合
                    else if (paramDs.DataGridItemList[i].Candidate != "" && paramDs.DataGridItemList[i].CandidateValue != "")
                    {
                        // Candidate rows write OrgValue and OrgInitValue instead of the displayed
                        // Value and InitValue, while min and max are copied as they are.
                        val_min = paramDs.DataGridItemList[i].MinValue;
                        val_max = paramDs.DataGridItemList[i].MaxValue;
                        val_value = paramDs.DataGridItemList[i].OrgValue.ToString();
                        val_init = paramDs.DataGridItemList[i].OrgInitValue.ToString();
                    }
                    else
                    {
                        val_min = paramDs.DataGridItemList[i].MinValue;
                        val_max = paramDs.DataGridItemList[i].MaxValue;
                        val_value = paramDs.DataGridItemList[i].Value;
                        val_init = paramDs.DataGridItemList[i].InitValue;

                        //16進数(H付き表現の場合）は値の最後のHを削除して出力する
                        //(ファイルには、11などのパラメータ値を出力）
                        if (paramDs.DataGridItemList[i].ValueType == "hex")
                        {
                            // Hex rows drop trailing 'H' characters, so "11H" is saved as "11".
                            // Only the value and the initial value are trimmed; min and max are
                            // not.
                            val_value = val_value.TrimEnd('H');
                            val_init = val_init.TrimEnd('H');

                        }

                    }
                    #endregion

                    #region グループ番号値変換
                    string grpsAttribute = "";

                    if (!String.IsNullOrEmpty(paramDs.DataGridItemList[i].GroupsAttr))
                    {
                        // The groups attribute appears only when GroupsAttr is non-empty. Its
                        // content comes from the Group list joined by '|', and the trailing space
                        // separates it from the reflection attribute.
                        grpsAttribute = "groups=\"" + ConvertToSplitedString(paramDs.DataGridItemList[i].Group) + "\" ";
                    }
                    #endregion

                    #region パラメータ情報出力
                    // One self-closing parameter element is written per row. Only candidate,
                    // value, name and init_value pass through ReplaceXmlString; every other field
                    // is written as it stands. GetIndexNoForSave adds the index attribute or
                    // nothing.
                    sw.WriteLine(tabs +
                    "<parameter" +
                    " parameter_no=\"" + paramDs.DataGridItemList[i].ParameterNo + "\"" +
                    " device_no=\"" + paramDs.DataGridItemList[i].DeviceNo + "\"" +
                    " unit=\"" + paramDs.DataGridItemList[i].Unit + "\"" +
                    " ref_unit=\"" + paramDs.DataGridItemList[i].RefUnit + "\"" +
                    " precision=\"" + paramDs.DataGridItemList[i].Precision + "\"" +
                    " ref_precision=\"" + paramDs.DataGridItemList[i].RefPrecision + "\"" +
                    " min_value=\"" + val_min + "\"" +
                    " max_value=\"" + val_max + "\"" +
                    " candidate=\"" + XmlDocuments.ReplaceXmlString(paramDs.DataGridItemList[i].Candidate) + "\"" +
                    " value=\"" + XmlDocuments.ReplaceXmlString(val_value) + "\"" +
                    " name=\"" + XmlDocuments.ReplaceXmlString(paramDs.DataGridItemList[i].Name) + "\"" +
                    " init_value=\"" + XmlDocuments.ReplaceXmlString(val_init) + "\"" +
                    " hidden=\"" + paramDs.DataGridItemList[i].Hidden + "\"" +
                    " editable=\"" + paramDs.DataGridItemList[i].Editable + "\"" +
                    " group=\"" + paramDs.DataGridItemList[i].GroupAttr + "\" " +
                    grpsAttribute +
                    "reflection=\"" + paramDs.DataGridItemList[i].Reflection.ToString() + "\"" +
                    " value_type=\"" + paramDs.DataGridItemList[i].ValueType + "\"" +
                    " candidate_value=\"" + paramDs.DataGridItemList[i].CandidateValue + "\"" +
                    " signal_type=\"" + paramDs.DataGridItemList[i].SignalType + "\"" +
                    " signal_logic_boundary=\"" + paramDs.DataGridItemList[i].SignalLogicBoundary.ToString() + "\"" +
                    " start_pos=\"" + paramDs.DataGridItemList[i].StartPos.ToString() + "\"" +
                    " end_pos=\"" + paramDs.DataGridItemList[i].EndPos.ToString() + "\"" +
                    " " + GetIndexNoForSave(paramDs.DataGridItemList[i].IndexNo) +
                    "/>");
                    #endregion

                    // Any exception stops the loop and is passed on to the caller.
                    i++;
                }
            }
            catch (ArgumentNullException)
            {
                // Both catch blocks rethrow with the original stack. SaveParameterFile's catch
                // turns the exception into the write-error dialog.
                throw;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 入力データにSplit文字を挿入する
        /// </summary>
        /// <param name="intList">intList</param>
        /// <param name="spl">spl char</param>
        /// <returns>string</returns>
        private static string ConvertToSplitedString(List<int> intList,char spl = '|')
        {
            // Each number is followed by the separator and the last one is trimmed off. Example:
            // [4, 7, 9] becomes "4|7|9|" and then "4|7|9". An empty list gives "".
            string retStr = "";
            for (int i = 0; i < intList.Count; i++)
            {
                retStr += intList[i].ToString() + spl;
            }
            if (!String.IsNullOrEmpty(retStr))
            {
                retStr = retStr.TrimEnd(spl);
            }
            return retStr;
        }


        /// <summary>
        /// 保存する際の索引番号属性情報を組み立てって返却する
        /// </summary>
        /// <param name="indexNo">索引番号</param>
        /// <returns>索引番号属性</returns> 
        private static string GetIndexNoForSave(string indexNo)
        {
            string indexNoAtt = string.Empty;
            if (!string.IsNullOrEmpty(indexNo))
            {
                // FOMAT_PARAMETER_ATTR is filled with the INDEX_NO attribute name and the value.
                // An empty or null indexNo gives an empty string, so no index attribute is
                // written.
                indexNoAtt = string.Format(FOMAT_PARAMETER_ATTR, INDEX_NO, indexNo);
            }
            return indexNoAtt;
        }


        /// <summary>
        /// CSV形式でパラメータを保存する
        /// </summary>
        /// <param name="filePath">出力するファイルパス</param>
        private void SaveCsvParameterFile(string filePath)
        {
            try
            {
                // The using block disposes the CsvWriter even when a record write throws. The
                // exception is then handled by the catch below.
                using (CsvWriter csvWriter = new CsvWriter(filePath))
                {
                    ParameterSettingDataSet paramDataSet = this.Data as ParameterSettingDataSet;

                    string paramNo = "";
                    // The first record is a NAME line that carries the output path.
                    csvWriter.WriteRecord("NAME", filePath);
                    foreach (ParameterSettingDataSet.DataGridItem dgi in paramDataSet.DataGridItemList)
                    {
                        String outDevNo = string.Empty;
                        // Rows that share a parameter number and follow each other, such as
                        // bit-field rows, print the device number only on the first of the run.
                        // Example: two consecutive P161 rows print it once.
                        if (paramNo != dgi.ParameterNo)
                        {
                            outDevNo = dgi.DeviceNo;
                        }
                        string range = GetCsvRange(dgi.MinValue, dgi.MaxValue, dgi.SignalType, dgi.Candidate);
                        // Each row becomes a DEF record. The numeric value and initial value pass
                        // through ConvertCsvToExcelFormatForNumber, and the hidden flag is
                        // prefixed with a tab.
                        csvWriter.WriteRecord("DEF",
                            GetCsvParameterNo(dgi.ParameterNo, dgi.StartPos, dgi.EndPos), //Parameter No 
                            outDevNo,                    //Parameter Group 
                            dgi.Name,                     //Parameter Name 
                            GetCsvUnit(dgi.Unit, dgi.RefUnit, dgi.Precision),//Parameter Select String 
                            range,                                          //Range 
                            CsvWriter.ConvertCsvToExcelFormatForNumber(dgi.Value),                          //Parameter Value 
                            CsvWriter.ConvertCsvToExcelFormatForNumber(dgi.InitValue),                      //Initial Parameter Value 
                            String.Format("\t{0}", dgi.Hidden),//private flag 
                            dgi.IndexNo//index no
                            );
                        paramNo = dgi.ParameterNo;
                    }
                }
            }
            catch (Exception exception)
            {
                //書き出しエラーなどでログ取得、メッセージボックス表示
                Logger.ErrorException(LOG_EVENT_ID, exception);
                // Any failure, including a null Data cast or a file that cannot be opened, is
                // logged under LOG_EVENT_ID and shown as a write-error dialog.
                MessageBox.Show(LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage"),
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private string GetCsvParameterNo(string paramterNo, int startPos, int endPos)
        {
            String rtnStr = String.Empty;
            // A zero start or end position writes the plain number. Otherwise the bit range is
            // appended, for example "P161" with 2 and 3 becomes "P161=2:3".
            if (startPos == 0 || endPos == 0)
            {
                rtnStr = paramterNo;
            }
            else
            {
                rtnStr = String.Format("{0}={1}:{2}", paramterNo, startPos, endPos);
            }
            return CsvWriter.ConvertCsvToExcelFormat(rtnStr);
        }


        private string GetCsvUnit(string unit, string refUnit, string precision)
        {
            // A reference unit takes priority over precision as the partner of unit. When both are
            // empty, the unit is written alone.
            if (!String.IsNullOrEmpty(refUnit))
            {
                return (CsvWriter.ConvertToCsvPairFormat(unit, refUnit));
            }
            else if (!string.IsNullOrEmpty(precision))
            {
                return (CsvWriter.ConvertToCsvPairFormat(unit, precision));
            }
            else
            {
                return unit;
            }
        }

        private string GetCsvRange(string min, string max, string signalType, string candidate)
        {
            string range = String.Empty;
            // Min and max are both needed for a range. Example: "10" and "500" give "\t10:500".
            // Otherwise SIGA and SIGB signal rows give "IN" or "OUT", any other non-empty signal
            // type gives "", and everything else falls back to the candidate list.
            if (!String.IsNullOrEmpty(min)
                    && !String.IsNullOrEmpty(max))
            {
                range = String.Format("\t{0}", min + ':' + max);
            }
            else if (!String.IsNullOrEmpty(signalType))
            {
                if (signalType == "SIGA")
                {
                    range = "IN";
                }
                else if (signalType == "SIGB")
                {
                    range = "OUT";
                }
            }
            else
            {
                range = CsvWriter.ConvertCsvToExcelFormat(candidate);
            }
            return range;
        }

        /// <summary>
        /// コピー
        /// </summary>
        private void copy()
        {
            ParameterSettingDataSet paramData = this.Data as ParameterSettingDataSet;
            GlobalVariableSet _gbs = GlobalVariableSet.Instance;

            // Values are collected in the grid's SelectedItems order. The list replaces any
            // earlier copy held in the GlobalVariableSet singleton, which paste reads instead of
            // the system clipboard.
            List<string> list = new List<string>();
            foreach (ParameterSettingDataSet.DataGridItem item in parameterSettingDataGrid.SelectedItems)
            {
                list.Add(item.Value);
            }
            _gbs.SetValue(GlobalVariableSet.GlobalKeys.paramCopyPaste, list);
        }

        /// <summary>
        /// ペースト
        /// </summary>
        private void paste()
        {
            GlobalVariableSet _gbs = GlobalVariableSet.Instance;

             List<string> copyData = _gbs.GetValue(GlobalVariableSet.GlobalKeys.paramCopyPaste) as List<string>;
             // Nothing has been copied yet, so there is nothing to paste.
             if (copyData == null)
                {
                    return;
                }

            DataGridCellInfo cellInfo = new DataGridCellInfo(parameterSettingDataGrid.SelectedItem, parameterSettingDataGrid.CurrentColumn);

            // Only the starting row's IsReadOnly is checked. A read-only start cancels the whole
            // paste, while later rows are written without this check.
            if ((cellInfo.Item as ParameterSettingDataSet.DataGridItem).IsReadOnly)
            {
                return;
            }

            // The original selection index is kept so it can be restored after the values are
            // written.
            int tmpSelectIndex = parameterSettingDataGrid.SelectedIndex;


            parameterSettingDataGrid.CurrentItem = parameterSettingDataGrid.SelectedItem;
            int i = tmpSelectIndex;
            // Copied values go into consecutive rows from the selected index onward. Example:
            // three values pasted at row 8 of a 10-row grid fill rows 8 and 9, and the third value
            // is dropped.
            foreach (string cdip in copyData)
            {
                ParameterSettingDataSet.DataGridItem myItem = parameterSettingDataGrid.Items[i] as ParameterSettingDataSet.DataGridItem;
                myItem.Value = cdip;

                if (myItem.SignalType == "SIGA" || myItem.SignalType == "SIGB")
                {
                    // A trailing "*" sets the signal logic to false.
                    if (myItem.Value.EndsWith("*", StringComparison.Ordinal)) { myItem.SignalLogic = false; }
                    else { myItem.SignalLogic = true; }
                }

                // Stops once the last row has been written, so the index never passes Items.Count
                // - 1.
                if (parameterSettingDataGrid.Items.Count - 1 <= i)
                {
                    break;
                }

                i++;
            }
            // The current item and selection are cleared and then set again. This leaves the
            // original row selected with the current cell on column index 2.
            parameterSettingDataGrid.CurrentItem = null;
            parameterSettingDataGrid.SelectedIndex = -1;
            parameterSettingDataGrid.CurrentCell = cellInfo;

            parameterSettingDataGrid.SelectedIndex = tmpSelectIndex;
            DataGridCellInfo newCell = new DataGridCellInfo(parameterSettingDataGrid.Items[tmpSelectIndex], parameterSettingDataGrid.Columns[2]);
            parameterSettingDataGrid.CurrentCell = newCell;

        }

        /// <summary>
        /// 変更後パラメータ情報をグローバルに保存する
        /// </summary>
        /// <param name="item">パラメータ情報</param>
       public void setGlobalVariableSettings(ParameterSettingDataSet.DataGridItem item, bool globalUpdateFlag = true)
        {
            try
            {
                GlobalVariableSet _gbs = GlobalVariableSet.Instance;
                ParameterSettingDataSet paramData = this.Data as ParameterSettingDataSet;

                //形式の変更時の処理
                if (item.ParameterNo.Equals(MOTOR_NO))
                {
                    // Convert.ToInt32 throws on non-numeric text. The method-level catch then
                    // skips every remaining step for this item.
                    select_motor_no = Convert.ToInt32(item.Value);
                    changeMotorParam();
                }

                //SiGripパラメータの変更時処理
                if (item.ParameterNo.Equals("P161"))
                {
                    //Flagによる処理制御
                    if (globalUpdateFlag)
                    {
                        //Function Selectの変更
                        if (item.StartPos == 2)
                        {
                            // deviceMode is written only when the value changes. Its index is the
                            // position of the value in the '|'-split candidate list. Example:
                            // Candidate "A|B|C" with Value "B" stores "1". If the value is absent,
                            // the stored index is left as it was.
                            if ((_gbs.GetValue(GlobalVariableSet.GlobalKeys.deviceMode) as string) != item.Value)
                            {
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.deviceMode, item.Value);
                                String[] splitCandidate = item.Candidate.Split('|');
                                for (int i = 0; i < splitCandidate.Length; ++i)
                                {
                                    if (splitCandidate[i] == item.Value)
                                    {
                                        _gbs.SetValue(GlobalVariableSet.GlobalKeys.deviceMode_Index, i.ToString());
                                    }
                                }
                            }
                            // Dependent parameters are refreshed even when the mode value did not
                            // change.
                            updateRefParams("P161");
                        }
                        else if (item.StartPos == 3)
                        {
                                if (globalUpdateFlag && (_gbs.GetValue(GlobalVariableSet.GlobalKeys.deviceSigrip) as string) != item.Value)
                                {
                                    _gbs.SetValue(GlobalVariableSet.GlobalKeys.deviceSigrip, item.Value);
                                }
                            updateRefParams("P161");
                        }
                    }
                }

                //範囲/精度の変更時処理
                else if (item.ParameterNo.Equals(RANGE_PRECISION))
                {
                    // Only the StartPos 1 field of RANGE_PRECISION triggers the dependent update.
                    // That update runs first, then invalid-input recovery, and the error list is
                    // cleared last.
                    if (item.StartPos == 1)
                    {
                        updateRefParams(RANGE_PRECISION, item.Value, messageFlg);
                        InputInvalidDataRecovery();
                        errParameterNoList.Clear();
                    }
                }
                   
                //機器情報が操作管理対象ならば処理を実行する
                if (_gbs.Contains(GlobalVariableSet.GlobalKeys.DevFunction))
                {
                    //機種情報に「①設定操作管理対象機器」(フレーズで変更)が存在する
                    if (SoftManage.IsSoftRule(this.ToString(), "1", _gbs.GetValue(GlobalVariableSet.GlobalKeys.DevFunction) as string))
                    {
                        // The master-setting keys are updated only when DevFunction is present and
                        // SoftManage accepts rule "1" for this window.
                        switch (item.ParameterNo)
                        {
                            // The candidate-index lookup works the same way as for deviceMode.
                            // changeMasterRefParams runs even when globalUpdateFlag is false.
                            case MASTER_SETTING_UNIT:
                                {
                                    if (globalUpdateFlag)
                                    {
                                        _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterSetting, item.Value);
                                        string[] splitCandidate = item.Candidate.Split('|');

                                        for (int i = 0; i < splitCandidate.Length; ++i)
                                        {
                                            if (splitCandidate[i] == item.Value)
                                            {
                                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterSetting_Index, i.ToString());
                                            }
                                        }
                                    }
                                    changeMasterRefParams(MASTER_SETTING_UNIT);
                                    break;
                                }
                            //指令分解能・範囲指令
                            case MASTER_COMMAND_UNIT:
                                {
                                    if (globalUpdateFlag)
                                    {
                                        _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterCommand, item.Value);
                                    }
                                    changeMasterRefParams(MASTER_COMMAND_UNIT);
                                    break;
                                }
                            //速度指令単位
                            case "P802":
                                // From P802 through P840 the global value is written whatever
                                // globalUpdateFlag holds.
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterSpeed, item.Value);
                                break;
                            //電流制限単位
                            case "P803":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterCurr, item.Value);
                                break;
                            case "P804":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterGain, item.Value);
                                break;
                            case "P805":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterSegCha, item.Value);
                                break;
                            case "P830":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterSpeedL, item.Value);
                                break;
                            case "P835":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterP835, item.Value);
                                break;
                            case "P840":
                                _gbs.SetValue(GlobalVariableSet.GlobalKeys.masterP840, item.Value);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// グリッド内のパラメータの値を更新する
        /// </summary>
        /// <param name="val">値</param>
        /// <param name="paramNo">パラメータ番号</param>
        private void SetParameterValue(string val, string paramNo)
        {
            ParameterSettingDataSet paramData = this.Data as ParameterSettingDataSet;
            // Only the first row with a matching number is updated, so later bit-field rows that
            // share the number keep their values. No match changes nothing.
            foreach (ParameterSettingDataSet.DataGridItem dgi in paramData.DataGridItemList)
            {
                if (dgi.ParameterNo == paramNo)
                {
                    dgi.Value = val;
                    break;
                }
            }
        }

        

        /// <summary>
        /// USBの接続状態を確認します
        /// </summary>
        /// <returns>接続状態</returns>
        private bool usbReOpen()
        {
            // This does not reopen the port. It only reports the existing state and shows a dialog
            // explaining why the port is closed.
            bool usbOpen = true;
            //USBが開いている場合
            if (usb.IsOpen)
            {
                usbOpen = true;
            }
            //USBを開けなかった場合、メッセージを出し、処理を終了
            else
            {
                // A PARAMETER_ACCESS_ERROR and any unlisted reason show the same USB access
                // message. Only REVISION_DIFF_ERROR shows the series-mismatch message.
                if (usb.IsOpenReason == Usb.USBCloseReason.PARAMETER_ACCESS_ERROR)
                {
                    ///Messageダイアログ表示
                    ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Error);
                }
                else if (usb.IsOpenReason == Usb.USBCloseReason.REVISION_DIFF_ERROR)
                {
                    ///Messageダイアログ表示
                    ShowTaskModalMessage(COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Error);
                }
                else
                {
                    ///Messageダイアログ表示
                    ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Error);
                }
                usbOpen = false;
            }

            return usbOpen;
        }
        #endregion

        #region パラメータ読み込み処理
        /// <summary>
        /// 制御系デバイスのパラメータを読込む
        /// </summary>
        /// <param name="win">オーナーとなるWindow</param>
        public bool ReadDeviceValue(Window win)
        {
            ParameterSettingDataSet paramDsListForDeviceValueRead = this.Data as ParameterSettingDataSet;

            bool isInputInvalidDataForDeviceReadValue = false;
            Dictionary<ParameterSettingDataSet.DataGridItem, string> invalidDataForDeviceReadDictionary =
                new Dictionary<ParameterSettingDataSet.DataGridItem, string>();
            ///デバイス読込処理中はウィンドウを操作不可にする
            this.IsEnabled = false;
            // The window is disabled for the duration of the device read so the grid cannot be
            // edited while values arrive. It is enabled again once the call returns.
            var bRet = ReadDeviceValue<ParameterSettingDataSet.DataGridItem>(win, paramDsListForDeviceValueRead.DataGridItemList, usb, true,
                    out isInputInvalidDataForDeviceReadValue, out invalidDataForDeviceReadDictionary, "", true);
            this.IsEnabled = true;
            ///不正データが見つかった場合
            if (isInputInvalidDataForDeviceReadValue)
            {
                // The invalid entries found by the read are first reported and then passed to the
                // recovery step.
                InputInvalidDataMessage(invalidDataForDeviceReadDictionary);
                InputInvalidDataRecovery(invalidDataForDeviceReadDictionary);
            }
            return bRet;
        }

        #endregion

    }
}
