#region	クラス説明
/// <summary>
/// SetFreeCurvePatternWindow(自由曲線設定画面)
/// 自由曲線の設定を行う。
/// </summary>
#endregion

using System;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;


namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// SetFreeCurvePatternWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SetFreeCurvePatternWindow : WindowBase
	{
		//--------------------------------------------------------------
		# region メソッド

		#region readSettingFile() - 設定ファイルを読み込む。
		/// <summary>
		/// 設定ファイルを読み込む。
		/// </summary>
		/// <returns>すべて正常に読み込みに成功したかどうか</returns>
		private bool readSettingFile()
		{
			//------------------------------
			//ノードの取得
			//------------------------------
			XmlNode rootNode;
			// These node references are declared before the lookup try block so that both the
			// validation phase and the optional phase below can read them after every XPath query
			// has run. Each one stays null when its element is absent from the file.
			XmlNode graphSetting_pointsGraph, graphSetting_readGraph, graphSetting_splineGraphs;
			XmlNode expanderSetting_commons, expanderSetting_masters;
			XmlNode expanderSetting_masters_convertMovementPerCycle, expanderSetting_masters_convertPulsePerCycle, expanderSetting_masters_resolutionPerCycle;
			XmlNode expanderSetting_masters_standardPos1, expanderSetting_masters_standardPos2, expanderSetting_masters_standardPos3;
			XmlNode expanderSetting_slaves;
			XmlNode expanderSetting_slaves_displacement, expanderSetting_slaves_speed, expanderSetting_slaves_acceleration, expanderSetting_slaves_throb;
			XmlNode expanderSetting_graphColors_slavePos, expanderSetting_graphColors_slavePosComplement;
			XmlNode expanderSetting_graphColors_slaveSpeed, expanderSetting_graphColors_slaveAcceleration, expanderSetting_graphColors_slaveThrob;
			XmlNode displaySetting, displaySetting_fontSizes;
			XmlNode writeSetting_supportWriteFlag;
			XmlNode absInfo0_resolution, absInfo0_standStroke, absInfo0_correctionRange, absInfo0_lSencerResolution, absInfo0_ipuMagnification;
			XmlNode absInfo1_displacement;
			XmlNode comparisonRequest;
			// controlItems is collected with SelectNodes and is used only near the end, where it
			// is handed to SetTooltips after most of the absolute-position limits have been
			// loaded.
			XmlNodeList controlItems;
			try
			{
				// Every node comes from one XmlDocument obtained through
				// XmlDocuments.GetXmlDocument, so every later read works on the same parsed copy
				// of SETTING_FILE. A failure here or in any XPath query lands in the catch below
				// before any setting field is touched.
				XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(SETTING_FILE);
				// rootNode points at graph_setting itself. Its framecolor and lineThickness
				// attributes are read only in the optional phase, where a bad or missing value
				// falls back to a built-in default.
				rootNode = xmlDoc.SelectSingleNode("freecurvedata/graph_setting");
				graphSetting_pointsGraph = xmlDoc.SelectSingleNode("freecurvedata/graph_setting/points_graph");
				graphSetting_readGraph = xmlDoc.SelectSingleNode("freecurvedata/graph_setting/read_graph");
				graphSetting_splineGraphs = xmlDoc.SelectSingleNode("freecurvedata/graph_setting/spline_graphs");
				expanderSetting_commons = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/commons");
				expanderSetting_masters = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters");
				expanderSetting_masters_convertMovementPerCycle = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/convertmovment_per_cycle");
				expanderSetting_masters_convertPulsePerCycle = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/convertpulse_per_cycle");
				expanderSetting_masters_resolutionPerCycle = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/resolution_per_cycle");
				expanderSetting_masters_standardPos1 = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/standard_pos1");
				expanderSetting_masters_standardPos2 = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/standard_pos2");
				expanderSetting_masters_standardPos3 = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/masters/standard_pos3");
				expanderSetting_slaves = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/slaves");
				expanderSetting_slaves_displacement = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/slaves/displacement");
				expanderSetting_slaves_speed = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/slaves/speed");
				expanderSetting_slaves_acceleration = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/slaves/acceleration");
				expanderSetting_slaves_throb = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/slaves/throb");
				expanderSetting_graphColors_slavePos = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/graph_colors/slave_pos");
				expanderSetting_graphColors_slavePosComplement = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/graph_colors/slave_pos_complement");
				expanderSetting_graphColors_slaveSpeed = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/graph_colors/slave_speed");
				expanderSetting_graphColors_slaveAcceleration = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/graph_colors/slave_acceleration");
				expanderSetting_graphColors_slaveThrob = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/graph_colors/slave_throb");
				displaySetting = xmlDoc.SelectSingleNode("freecurvedata/display_setting");
				displaySetting_fontSizes = xmlDoc.SelectSingleNode("freecurvedata/display_setting/font_sizes");
				// write_support_flag is the one node in the required section whose absence is
				// tolerated, because it is null-checked before use further down.
				writeSetting_supportWriteFlag = xmlDoc.SelectSingleNode("freecurvedata/write_setting/write_support_flag");
				absInfo0_resolution = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info0/setting_resolution");
				absInfo0_standStroke = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info0/standard_stroke");
				absInfo0_correctionRange = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info0/correction_range");
				absInfo0_lSencerResolution = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info0/liner_sencer_resolution");
				absInfo0_ipuMagnification = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info0/ipu_magnification");
				absInfo1_displacement = xmlDoc.SelectSingleNode("freecurvedata/expander_setting/absolute_position_correction_info1/displacement");
				// comparison_request is also optional. It is null-checked before its
				// request_switch attribute is read near the end of the method.
				comparisonRequest = xmlDoc.SelectSingleNode("freecurvedata/comparison_request");
				controlItems = xmlDoc.SelectNodes("freecurvedata/controls/item");
			}
			catch (Exception exception)
			{
				// SelectSingleNode returns null rather than throwing when an element is missing,
				// so this catch sees only load and XPath failures. A missing element instead
				// causes a NullReferenceException when its Attributes are read in the next block,
				// and that reaches the second critical-error catch.
				MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}


			//------------------------------
			//各エレメント値の設定
			//------------------------------
			string buf;

			// These buffers are reused by every parse step in both phases. Each TryParse
			// overwrites intBuf or doubleBuf, so a value is meaningful only right after the call
			// that produced it.
			Color colorBuf;
			Color[] colorListBuf;
			double doubleBuf;
			int intBuf;
			int[] intListBuf;

			// isError is shared by the required phase and the optional phase. After the required
			// phase it forces an early false return; after the optional phase it only triggers a
			// warning message.
			bool isError = false;

			try
			{
				// The do-while(false) block runs once and lets any failing check leave with break,
				// which skips every later check. Fields assigned before the failure keep their new
				// values, while later fields keep whatever they held before this call.
				do
				{
					#region graph_setting要素のセット

					//points_graph要素 line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_pointsGraph.Attributes["line_type"]);
					// Each line_type must parse as an int within LINE_TYPE_MIN..LINE_TYPE_MAX
					// inclusive. Text that is not a number fails TryParse and an out-of-range
					// number fails the bound test; both end the required phase with isError set.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						// The field is written only after both the parse and the range test pass,
						// so a rejected value never reaches GRAPH_SETTING.
						GRAPH_SETTING.pointsGraph_lineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//read_graph要素 line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_readGraph.Attributes["line_type"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						GRAPH_SETTING.readGraph_lineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//spline_graphs要素 interpolation_line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_splineGraphs.Attributes["interpolation_line_type"]); 
					// The spline_graphs node supplies four separate attributes: interpolation,
					// velocity, acceleration and jerk line types. Each is checked against the same
					// LINE_TYPE range in that order, and the first bad one stops the phase so the
					// rest are not read.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						GRAPH_SETTING.splineGraphs_interpolationLineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//spline_graphs要素 velocity_line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_splineGraphs.Attributes["velocity_line_type"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						GRAPH_SETTING.splineGraphs_velocityLineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//spline_graphs要素 acceleration_line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_splineGraphs.Attributes["acceleration_line_type"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						GRAPH_SETTING.splineGraphs_accelerationLineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//spline_graphs要素 jerk_line_typeの設定
					buf = LanguageXmlSettings.getTranslatedValue(graphSetting_splineGraphs.Attributes["jerk_line_type"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINE_TYPE_MIN || LINE_TYPE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						GRAPH_SETTING.splineGraphs_jerkLineType = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region expander_setting要素のセット
					#region commons要素

					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_commons.Attributes["resolution_per_cycle_device_no"]);

					// Device number attributes such as this one are stored as raw translated
					// strings, with no parse or emptiness check, unlike the numeric attributes
					// around them.
					COMMONS.resolutionPerCycleDeviceNo = buf;


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_commons.Attributes["resolution_per_cycle"]);

					// resolution_per_cycle is bounded by RESOLUTION_MIN..RESOLUTION_MAX inclusive.
					// The same constants serve later as fallbacks for
					// ABS_INFO0.settingResolution_min_value and settingResolution_max_value.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < RESOLUTION_MIN || RESOLUTION_MAX < intBuf)
						{
							isError = true;
							break;
						}
						COMMONS.resolutionPerCycle = intBuf;
					}
					else
					{
						isError = true;
						break;
					}


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_commons.Attributes[XML_ATTRBT_TIME_PERCYCLE]);

					// The time per cycle is parsed as a double, so fractional text such as 0.5
					// passes. The overload used follows the current culture's number format, and
					// the result must lie within TIME_PER_CYCLE_MIN..TIME_PER_CYCLE_MAX inclusive.
					if (double.TryParse(buf, out doubleBuf))
					{
						if (doubleBuf < TIME_PER_CYCLE_MIN || TIME_PER_CYCLE_MAX < doubleBuf)
						{
							isError = true;
							break;
						}
						COMMONS.timePerCycle = doubleBuf;
					}
					else
					{
						isError = true;
						break;
					}

					#endregion

					#region masters要素

					// The masters node itself carries only two device number strings; the numeric
					// master values live in the child elements read next.
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters.Attributes["master_setting_device_no"]);

					MASTERS.masterSettingDeviceNo = buf;


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters.Attributes["master_unit_device_no"]);

					MASTERS.masterUnitDeviceNo = buf;
					#endregion

					#region masters_convertmovmentpercycle要素

					//convertmovment_per_cycle要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_convertMovementPerCycle.Attributes["device_no"]);

					MASTERS.convertMovementPerCycle_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_convertMovementPerCycle.Attributes["value"]);

					// The three per-cycle master values share the bounds
					// MASTER_VALUE_MIN..MASTER_VALUE_MAX. Each child element pairs a device_no
					// string with its numeric value attribute.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.convertMovementPerCycle_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					#endregion

					#region masters_convertpulsepercycle要素

					//convertpulse_per_cycle要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_convertPulsePerCycle.Attributes["device_no"]);

					MASTERS.convertPulsePerCycle_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_convertPulsePerCycle.Attributes["value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.convertPulsePerCycle_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					#endregion

					#region masters_resolutionspercycle要素
					//resolution_per_cycle要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_resolutionPerCycle.Attributes["device_no"]);

					MASTERS.resolutionPerCycle_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_resolutionPerCycle.Attributes["value"]);
					
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.resolutionPerCycle_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region masters_standardpos1要素
					//standard_pos1要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos1.Attributes["device_no"]);

					MASTERS.standardPos1_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos1.Attributes["value"]);

					// The three standard positions use MASTER_STANDARD_VALUE_MIN as their lower
					// bound and the shared MASTER_VALUE_MAX as their upper bound.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_STANDARD_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.standardPos1_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region masters_standardpos2要素
					//standard_pos2要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos2.Attributes["device_no"]);

					MASTERS.standardPos2_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos2.Attributes["value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_STANDARD_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.standardPos2_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region masters_standardpos3要素
					//standard_pos3要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos3.Attributes["device_no"]);

					MASTERS.standardPos3_deviceNo = buf;

					//value要素
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_masters_standardPos3.Attributes["value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < MASTER_STANDARD_VALUE_MIN || MASTER_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						MASTERS.standardPos3_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves要素

					// Like the master device numbers, the slave device numbers are taken as
					// strings without validation.
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves.Attributes["setting_device_no"]);

					SLAVES.settingDeviceNo = buf;

					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves.Attributes["unit_device_no"]);

					SLAVES.unitDeviceNo = buf;
					#endregion

					#region slaves_displacement要素

					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_displacement.Attributes["upper_value"]);

					// The upper and lower displacement limits are each checked against
					// SLAVE_VALUE_MIN..SLAVE_VALUE_MAX before their order is compared.
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.displacement_upperValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_displacement.Attributes["lower_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.displacement_lowerValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					// The order check runs only after both limits are stored. Equal limits pass,
					// while lower 10 with upper 5 sets isError and leaves both already-written
					// values in SLAVES.
					if (SLAVES.displacement_lowerValue > SLAVES.displacement_upperValue)
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves_speed要素

					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_speed.Attributes["upper_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.speed_upperValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_speed.Attributes["lower_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.speed_lowerValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					// Speed follows the same ordering rule as displacement: the lower limit must
					// not exceed the upper limit.
					if (SLAVES.speed_lowerValue > SLAVES.speed_upperValue)
					{
						isError = true;
						break;
					}
					//単位
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_speed.Attributes["unit_candidate"]);
					
					// unit_candidate is a pipe-separated list. For example "a|b|c" gives three
					// entries, while an empty attribute gives one empty entry that still counts
					// toward the length comparison below.
					SLAVES.speed_unitCandidate = buf.Split('|');
					
					//表示する単位に対する、XMLで与えられているProhibitedSettingsと一致する値
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_speed.Attributes["unit_candidate_value"]);

					// getIntListFromString reports success through its return value. When it
					// returns false the list is treated as unusable and the required phase ends.
					if (getIntListFromString(buf, out intListBuf))
					{
						//unitCandidateValueのチェック
						foreach (int value in intListBuf)
						{
							//0～2
							if (value < 0 || 2 < value)
							{
								isError = true;
								// This break leaves only the foreach, not the do-while, which is
								// why isError is tested again right after the loop.
								break;
							}
						}
						if (isError)
						{
							break;
						}
						// The value list is stored before the count comparison. On a mismatch such
						// as three unit names against two values, SLAVES.speed_unitCandidateValue
						// already holds the new list when the phase stops.
						SLAVES.speed_unitCandidateValue = intListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//unit_candidateとunit_candidate_valueの個数が不一致
					if (SLAVES.speed_unitCandidate.Length != SLAVES.speed_unitCandidateValue.Length)
					{
						isError = true;
						break;
					}
					#endregion
					
					#region slaves_acceleration要素

					// Acceleration repeats the speed rules: bounded upper and lower limits, lower
					// not above upper, then unit names and values 0..2 in equal counts.
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_acceleration.Attributes["upper_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.acceleration_upperValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}


					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_acceleration.Attributes["lower_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.acceleration_lowerValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					// As with speed, a lower limit equal to the upper limit is accepted; only a
					// strictly greater lower value fails.
					if (SLAVES.acceleration_lowerValue > SLAVES.acceleration_upperValue)
					{
						isError = true;
						break;
					}


					//単位
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_acceleration.Attributes["unit_candidate"]);

					SLAVES.acceleration_unitCandidate = buf.Split('|');
					
					//表示する単位に対する、XMLで与えられているProhibitedSettingsと一致する値
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_acceleration.Attributes["unit_candidate_value"]);

					if (getIntListFromString(buf, out intListBuf))
					{
						//unitCandidateValueのチェック
						foreach (int value in intListBuf)
						{
							//0～2
							if (value < 0 || 2 < value)
							{
								isError = true;
								break;
							}
						}
						if (isError)
						{
							break;
						}
						SLAVES.acceleration_unitCandidateValue = intListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//unit_candidateとunit_candidate_valueの個数が不一致
					if (SLAVES.acceleration_unitCandidate.Length != SLAVES.acceleration_unitCandidateValue.Length)
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves_throb要素

					// Throb follows the same pattern as speed and acceleration. It is the last
					// slave item read before the graph colors.
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_throb.Attributes["upper_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.throb_upperValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_throb.Attributes["lower_value"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SLAVE_VALUE_MIN || SLAVE_VALUE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						SLAVES.throb_lowerValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					
					if (SLAVES.throb_lowerValue > SLAVES.throb_upperValue)
					{
						isError = true;
						break;
					}
					//単位
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_throb.Attributes["unit_candidate"]);
					SLAVES.throb_unitCandidate = buf.Split('|');

					//表示する単位に対する、XMLで与えられているProhibitedSettingsと一致する値
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_slaves_throb.Attributes["unit_candidate_value"]);

					// Each throb unit value must be 0, 1 or 2, and the number of values must equal
					// the number of names split from unit_candidate.
					if (getIntListFromString(buf, out intListBuf))
					{
						//unitCandidateValueのチェック
						foreach (int value in intListBuf)
						{
							//0～2
							if (value < 0 || 2 < value)
							{
								isError = true;
								break;
							}
						}
						if (isError)
						{
							break;
						}
						SLAVES.throb_unitCandidateValue = intListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//unit_candidateとunit_candidate_valueの個数が不一致
					if (SLAVES.throb_unitCandidate.Length != SLAVES.throb_unitCandidateValue.Length)
					{
						isError = true;
						break;
					}
					#endregion
					#endregion

					#region slave値の各種グラフ化切り替え用の色系
					#region slaves_pos要素

					//スレーブ位置
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePos.Attributes["value"]);
					// getColorListFromString turns the value attribute into the list of colors
					// offered for the slave position graph. A false return ends the required
					// phase.
					if (getColorListFromString(buf, out colorListBuf))
					{
						GRAPH_COLORS.slavePos_value = colorListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//表示名
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePos.Attributes["caption"]);
					// Captions are split on '|'. The check below rejects only a completely empty
					// attribute, which Split turns into a single empty string; a value like "A|"
					// still yields two entries, the second one empty.
					GRAPH_COLORS.slavePos_caption = buf.Split('|');
					if (GRAPH_COLORS.slavePos_caption.Length == 1 && GRAPH_COLORS.slavePos_caption[0] == "")  //""とは違うセパレータを使わなければならなくなることを防止
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves_pos_complement要素

					//スレーブ位置
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePosComplement.Attributes["value"]);
					// Each graph_colors item is read as a color list followed by a caption list,
					// and the two lists are not compared with each other here. Their lengths
					// matter later, when initial_value is checked against both.
					if (getColorListFromString(buf, out colorListBuf))
					{
						GRAPH_COLORS.slavePosComplement_value = colorListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//表示名
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePosComplement.Attributes["caption"]);
					GRAPH_COLORS.slavePosComplement_caption = buf.Split('|');
					if (GRAPH_COLORS.slavePosComplement_caption.Length == 1 && GRAPH_COLORS.slavePosComplement_caption[0] == "")  //""とは違うセパレータを使わなければならなくなることを防止
					{
						isError = true;
						break;
					}
					#endregion
					#region slaves_speed要素

					//スレーブ位置
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveSpeed.Attributes["value"]);
					if (getColorListFromString(buf, out colorListBuf))
					{
						GRAPH_COLORS.slaveSpeed_value = colorListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//表示名
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveSpeed.Attributes["caption"]);
					GRAPH_COLORS.slaveSpeed_caption = buf.Split('|');
					if (GRAPH_COLORS.slaveSpeed_caption.Length == 1 && GRAPH_COLORS.slaveSpeed_caption[0] == "")  //""とは違うセパレータを使わなければならなくなることを防止
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves_acceleration要素

					//スレーブ位置
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveAcceleration.Attributes["value"]);
					if (getColorListFromString(buf, out colorListBuf))
					{
						GRAPH_COLORS.slaveAcceleration_value = colorListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//表示名
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveAcceleration.Attributes["caption"]);
					GRAPH_COLORS.slaveAcceleration_caption = buf.Split('|');
					if (GRAPH_COLORS.slaveAcceleration_caption.Length == 1 && GRAPH_COLORS.slaveAcceleration_caption[0] == "")  //""とは違うセパレータを使わなければならなくなることを防止
					{
						isError = true;
						break;
					}
					#endregion

					#region slaves_throb要素

					//スレーブ位置
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveThrob.Attributes["value"]);
					// A failure while reading the throb colors still leaves the display, write and
					// absolute-position settings unread, because the break ends the whole block.
					if (getColorListFromString(buf, out colorListBuf))
					{
						GRAPH_COLORS.slaveThrob_value = colorListBuf;
					}
					else
					{
						isError = true;
						break;
					}

					//表示名
					buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveThrob.Attributes["caption"]);
					GRAPH_COLORS.slaveThrob_caption = buf.Split('|');
					if (GRAPH_COLORS.slaveThrob_caption.Length == 1 && GRAPH_COLORS.slaveThrob_caption[0] == "")  //""とは違うセパレータを使わなければならなくなることを防止
					{
						isError = true;
						break;
					}
					#endregion
					#endregion

					#region display_setting要素のセット
					// pattern_no must lie within PATTERN_NO_MIN..PATTERN_NO_MAX inclusive.
					buf = LanguageXmlSettings.getTranslatedValue(displaySetting.Attributes["pattern_no"]);

					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < PATTERN_NO_MIN || PATTERN_NO_MAX < intBuf)
						{
							isError = true;
							break;
						}
						DISPLAY_SETTING.patternNo = intBuf;
					}
					else
					{
						isError = true;
						break;
					}
					#endregion

					#region value要素

					buf = LanguageXmlSettings.getTranslatedValue(displaySetting_fontSizes.Attributes["value"]);
					// Every font size in the list must lie within FONT_SIZE_MIN..FONT_SIZE_MAX. As
					// with the unit values, the inner break leaves only the foreach, and the
					// isError test after it ends the phase.
					if (getIntListFromString(buf, out intListBuf))
					{
						foreach (int value in intListBuf)
						{
							if (value < FONT_SIZE_MIN || FONT_SIZE_MAX < value)
							{
								isError = true;
								break;
							}
						}
						if (isError)
						{
							break;
						}
						// fontSizes_value is the list that the font size initial_value indexes
						// later, so it must be stored here before the optional phase runs.
						DISPLAY_SETTING.fontSizes_value = intListBuf;
					}
					else 
					{
						isError = true;
						break;
					}
					#endregion

					#region write_setting要素

					// When write_support_flag is absent, both WRITE_SETTING fields keep their
					// previous values and no error is raised.
					if (writeSetting_supportWriteFlag != null)
					{
						WRITE_SETTING.write_support_flag_device_no = LanguageXmlSettings.getTranslatedValue(writeSetting_supportWriteFlag.Attributes["device_no"]);
						WRITE_SETTING.write_support_flag_device_type = LanguageXmlSettings.getTranslatedValue(writeSetting_supportWriteFlag.Attributes["device_type"]);
					}

					#endregion



					#region 絶対位置補正機能用

					// For each absolute-position item, initial_value and unit are required here.
					// Its min_value, max_value and precision attributes are optional and are read
					// after the required phase.
					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_resolution.Attributes["initial_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < SETTING_RESOLUTION_MIN || SETTING_RESOLUTION_MAX < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO0.settingResolution_initialValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_standStroke.Attributes["initial_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < STANDARD_STROKE_MIN || STANDARD_STROKE_MAX < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO0.standardStroke_initialValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_standStroke.Attributes["unit"]);
					// Unit strings must be non-empty. string.IsNullOrEmpty also rejects a null
					// result from the translation call.
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO0.standardStroke_unit = buf;
					}
					else
					{
						isError = true;
						break;
					}


					// The correction range initial value is tested against CORRECT_RANGE_MIN and
					// int.MaxValue. Because an int cannot exceed int.MaxValue, the lower bound is
					// the test that decides.
					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_correctionRange.Attributes["initial_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < CORRECT_RANGE_MIN || int.MaxValue < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO0.correctionRange_initialValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_correctionRange.Attributes["unit"]);
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO0.correctionRange_unit = buf;
					}
					else
					{
						isError = true;
						break;
					}


					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_lSencerResolution.Attributes["initial_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < LINER_SENCER_RESOLUTION_MIN || LINER_SENCER_RESOLUTION_MAX < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO0.linerSencerResolution_initialValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_lSencerResolution.Attributes["unit"]);
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO0.linerSencerResolution_unit = buf;
					}
					else
					{
						isError = true;
						break;
					}


					// The ipu_magnification element supplies the values kept in
					// ABS_INFO0.startingOffset_initialValue and startingOffset_unit. The value is
					// bounded by IPU_MAGNIFICATION_MIN..IPU_MAGNIFICATION_MAX.
					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_ipuMagnification.Attributes["initial_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < IPU_MAGNIFICATION_MIN || IPU_MAGNIFICATION_MAX < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO0.startingOffset_initialValue = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo0_ipuMagnification.Attributes["unit"]);
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO0.startingOffset_unit = buf;
					}
					else
					{
						isError = true;
						break;
					}


					// The displacement values of absolute_position_correction_info1 are each
					// tested against DISPLACEMENT_MIN and, like the correction range, are
					// otherwise unbounded within int.
					buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["upper_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < DISPLACEMENT_MIN || int.MaxValue < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO1.displacement_upper_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["lower_value"]);
					if (int.TryParse(buf, out intBuf))
					{
						if (intBuf < DISPLACEMENT_MIN || int.MaxValue < intBuf)
						{
							isError = true;
							break;
						}
						ABS_INFO1.displacement_lower_value = intBuf;
					}
					else
					{
						isError = true;
						break;
					}

					buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["unit1"]);
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO1.displacement_unit1 = buf;
					}
					else
					{
						isError = true;
						break;
					}

					// unit2 is the last required value. Once it passes, the do-while ends normally
					// with isError still false.
					buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["unit2"]);
					if (!string.IsNullOrEmpty(buf))
					{
						ABS_INFO1.displacement_unit2 = buf;
					}
					else
					{
						isError = true;
						break;
					}


					#endregion
				} while (false);
			}
			catch (Exception exception)
			{
				// Any exception thrown during validation is reported with the critical message and
				// the method returns false. The most likely one is a NullReferenceException from
				// reading Attributes on a missing element; an exception from one of the helper
				// calls ends up here too.
				MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

		
		
	
			// A validation failure gets SETTING_FILE_ERROR instead of the critical message. The
			// method returns false before any optional value or default is applied.
			if (isError)
			{
				MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}




			//------------------------------
			//任意項目のロード
			//------------------------------
			bool isLoadedValue = false;
			// In the optional phase, each attribute gets its own try block and its own default. An
			// empty value quietly uses the default; a value that is present but invalid sets
			// isError and also uses the default.
			try
			{
				//要素の属性値を取得する
				//frameColor属性
				buf = LanguageXmlSettings.getTranslatedValue(rootNode.Attributes["framecolor"]);
				// The assignment inside the condition records whether the color parsed. For
				// example, buf "" gives false with no error, and a malformed non-empty string
				// gives false plus isError; both lead to the default below.
				if (isLoadedValue = getColorFromString(buf, out colorBuf))
				{
					GRAPH_SETTING.frameColor = colorBuf;
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			// RGB 192,255,255 is the frame color used whenever the attribute did not produce a
			// usable color, including when an exception was swallowed by the empty catch.
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_SETTING.frameColor = Color.FromRgb(192, 255, 255);
			}

			try
			{
				// Resetting the flag inside the try matters: if the translation call threw, a true
				// left over from the previous block would otherwise skip the default.
				isLoadedValue = false;
				//lineThickness属性
				buf = LanguageXmlSettings.getTranslatedValue(rootNode.Attributes["lineThickness"]);

				if (isLoadedValue = double.TryParse(buf, out doubleBuf))
				{
					if (doubleBuf < THICKNESS_MIN || THICKNESS_MAX < doubleBuf)
					{
						isError = true;
						// Clearing isLoadedValue after an out-of-range value makes the default 2.0
						// apply. A thickness outside THICKNESS_MIN..THICKNESS_MAX therefore never
						// stays in GRAPH_SETTING, even though the error is reported.
						isLoadedValue = false;
					}
					else
					{
						GRAPH_SETTING.lineThickness = doubleBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_SETTING.lineThickness = 2.0d;
			}


			try
			{
				isLoadedValue = false;
				//points_graph要素 line_color属性
				buf = LanguageXmlSettings.getTranslatedValue(graphSetting_pointsGraph.Attributes["line_color"]);

				// When their line_color attribute is empty or invalid, points graph lines fall
				// back to 255,0,0 and read graph lines to 0,0,0.
				if (isLoadedValue = getColorFromString(buf, out colorBuf))
				{
					GRAPH_SETTING.pointsGraph_lineColor = colorBuf;
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_SETTING.pointsGraph_lineColor = Color.FromRgb(255, 0, 0);
			}



			try
			{
				isLoadedValue = false;
				//read_graph要素 line_color属性
				buf = LanguageXmlSettings.getTranslatedValue(graphSetting_readGraph.Attributes["line_color"]);

				if (isLoadedValue = getColorFromString(buf, out colorBuf))
				{
					GRAPH_SETTING.readGraph_lineColor = colorBuf;
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_SETTING.readGraph_lineColor = Color.FromRgb(0, 0, 0);
			}

			

			#region slaves_pos要素



			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePos.Attributes["initial_value"]);

				// initial_value selects an entry by index, so it must be at least 0 and below both
				// the color count and the caption count. With 3 colors and 2 captions, index 2 is
				// rejected and index 0 is used.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < 0 ||
						GRAPH_COLORS.slavePos_value.Length <= intBuf ||
						GRAPH_COLORS.slavePos_caption.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						GRAPH_COLORS.slavePos_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			// Index 0 is the fallback whenever the attribute is empty, unparsable, out of range,
			// or its read threw.
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_COLORS.slavePos_initialValue = 0;
			}
			#endregion

			#region slaves_pos_complement要素



			// The complement graph colors use the same index rule, checked against their own color
			// and caption arrays.
			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slavePosComplement.Attributes["initial_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < 0 ||
						GRAPH_COLORS.slavePosComplement_value.Length <= intBuf ||
						GRAPH_COLORS.slavePosComplement_caption.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						GRAPH_COLORS.slavePosComplement_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_COLORS.slavePosComplement_initialValue = 0;
			}
			#endregion
			#region slaves_speed要素



			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveSpeed.Attributes["initial_value"]);

				// The speed, acceleration and throb color selections repeat the index rule. Each
				// relies on the arrays stored during the required phase, which is always complete
				// by the time this phase runs.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < 0 ||
						GRAPH_COLORS.slaveSpeed_value.Length <= intBuf ||
						GRAPH_COLORS.slaveSpeed_caption.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						GRAPH_COLORS.slaveSpeed_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_COLORS.slaveSpeed_initialValue = 0;
			}
			#endregion

			#region slaves_acceleration要素



			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveAcceleration.Attributes["initial_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < 0 ||
						GRAPH_COLORS.slaveAcceleration_value.Length <= intBuf ||
						GRAPH_COLORS.slaveAcceleration_caption.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						GRAPH_COLORS.slaveAcceleration_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_COLORS.slaveAcceleration_initialValue = 0;
			}
			#endregion

			#region slaves_throb要素



			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(expanderSetting_graphColors_slaveThrob.Attributes["initial_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < 0 ||
						GRAPH_COLORS.slaveThrob_value.Length <= intBuf ||
						GRAPH_COLORS.slaveThrob_caption.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						GRAPH_COLORS.slaveThrob_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				GRAPH_COLORS.slaveThrob_initialValue = 0;
			}
			#endregion


			#region display_setting要素

			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(displaySetting.Attributes["slider_pos_master_axis"]);

				// slider_pos_master_axis is not range-checked; it must match one of the values
				// listed in SLIDER_MASTER. A number not in that list sets isError, and the default
				// 1 is used.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					bool isRange = false;
					foreach (int dat in SLIDER_MASTER)
					{
						if (dat == intBuf)
						{
							isRange = true;
							break;
						}
					}
					if (isRange)
					{
						DISPLAY_SETTING.sliderPosMasterAxis = intBuf;
					}
					else
					{
						isError = true;
						isLoadedValue = false;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				DISPLAY_SETTING.sliderPosMasterAxis = 1;
			}
			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(displaySetting.Attributes["slider_pos_slave_positional"]);

				// The slave slider position is matched against SLIDER_SLAVE in the same way and
				// also falls back to 1.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					bool isRange = false;
					foreach (int dat in SLIDER_SLAVE)
					{
						if (dat == intBuf)
						{
							isRange = true;
							break;
						}
					}
					if (isRange)
					{
						DISPLAY_SETTING.sliderPosSlavePositional = intBuf;
					}
					else
					{
						isError = true;
						isLoadedValue = false;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			if (isLoadedValue == false)
			{
				//初期設定
				DISPLAY_SETTING.sliderPosSlavePositional = 1;
			}
			#region fontSizes属性

			try
			{
				isLoadedValue = false;
				//NO属性値を取得
				buf = LanguageXmlSettings.getTranslatedValue(displaySetting_fontSizes.Attributes["initial_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					// The font size index is checked against fontSizes_value, the list validated
					// in the required phase. For a list of 4 sizes, indexes 0 to 3 are accepted.
					if (intBuf < 0 || DISPLAY_SETTING.fontSizes_value.Length <= intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						DISPLAY_SETTING.fontSizes_initialValue = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch (Exception _e)
			{
			}
			// When no valid index was read, index 2 becomes the initial font size.
			if (isLoadedValue == false)
			{
				//初期設定
				DISPLAY_SETTING.fontSizes_initialValue = 2;
			}
			#endregion
			#endregion

			#region 絶対値補正機能用


			#region ABS_INFO0 解像度

			try  //設定解像度の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_resolution.Attributes["min_value"]);

				// The setting resolution min_value and max_value accept
				// -99999999..STANDARD_STROKE_MAX. If empty or rejected, they fall back to
				// RESOLUTION_MIN and RESOLUTION_MAX respectively.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < -99999999 || STANDARD_STROKE_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.settingResolution_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			// The parameterless catch used from here on behaves like the earlier catch blocks: any
			// exception is ignored, isLoadedValue stays false, and this fallback applies.
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.settingResolution_min_value = RESOLUTION_MIN;
			}

			try  //設定解像度の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_resolution.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < -99999999 || STANDARD_STROKE_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.settingResolution_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.settingResolution_max_value = RESOLUTION_MAX;
			}
			#endregion

			#region ABS_INFO0 標準ストローク

			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_standStroke.Attributes["min_value"]);

				// The standard stroke min_value and max_value are bounded by
				// STANDARD_STROKE_MIN..STANDARD_STROKE_MAX, with fallbacks 0 and
				// STANDARD_STROKE_MAX.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < STANDARD_STROKE_MIN || STANDARD_STROKE_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.standardStroke_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.standardStroke_min_value = 0;
			}

			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_standStroke.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < STANDARD_STROKE_MIN || STANDARD_STROKE_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.standardStroke_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.standardStroke_max_value = STANDARD_STROKE_MAX;
			}
			#endregion

			#region ABS_INFO0 補正幅

			try  //補正幅の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_correctionRange.Attributes["precision"]);

				// precision must lie between 1e-07 and 1 inclusive. For example 0.01 is kept,
				// while 0 or 2 sets isError and the default 0.001 is used.
				if (isLoadedValue = double.TryParse(buf, out doubleBuf))
				{
					if (doubleBuf < 1e-07 ||
						doubleBuf > 1d)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.correctionRange_precision = doubleBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.correctionRange_precision = 0.001;
			}

			try  //補正幅の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_correctionRange.Attributes["min_value"]);

				// The correction range min_value and max_value share the CORRECT_RANGE_MIN lower
				// bound and fall back to 1 and 360000.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < CORRECT_RANGE_MIN || int.MaxValue < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.correctionRange_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.correctionRange_min_value = 1;
			}

			try  //補正幅の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_correctionRange.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < CORRECT_RANGE_MIN || int.MaxValue < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.correctionRange_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.correctionRange_max_value = 360000;
			}
			#endregion

			#region ABS_INFO0 負荷軸リニアセンサ解像度

			try  //設定解像度の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["precision"]);

				// The displacement precision of absolute_position_correction_info1 uses the same
				// 1e-07..1 range and 0.001 fallback as the correction range precision.
				if (isLoadedValue = double.TryParse(buf, out doubleBuf))
				{
					if (doubleBuf < 1e-07 ||
						1 < doubleBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO1.displacement_precision = doubleBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO1.displacement_precision = 0.001;
			}
			#endregion

			#region ABS_INFO0 標準ストローク


			try  //設定解像度の初期値
			{
				isLoadedValue = false;
				// The liner_sencer_resolution precision follows the same 1e-07..1 rule and 0.001
				// fallback.
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_lSencerResolution.Attributes["precision"]);

				if (isLoadedValue = double.TryParse(buf, out doubleBuf))
				{
					if (doubleBuf < 1e-07 ||
						1 < doubleBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.linerSencerResolution_precision = doubleBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.linerSencerResolution_precision = 0.001;
			}

			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_lSencerResolution.Attributes["min_value"]);

				// The liner_sencer_resolution min_value and max_value are bounded by
				// LINER_SENCER_RESOLUTION_MIN..LINER_SENCER_RESOLUTION_MAX, with fallbacks 0 and
				// 99999999.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < LINER_SENCER_RESOLUTION_MIN || LINER_SENCER_RESOLUTION_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.linerSencerResolution_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.linerSencerResolution_min_value = 0;
			}

			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_lSencerResolution.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < LINER_SENCER_RESOLUTION_MIN || LINER_SENCER_RESOLUTION_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.linerSencerResolution_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.linerSencerResolution_max_value = 99999999;
			}
			#endregion

			#region ABS_INFO0 IPU倍率

			try  //標準解像度の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_ipuMagnification.Attributes["min_value"]);

				// The ipu_magnification min_value is bounded by the IPU_MAGNIFICATION range and
				// stored as startingOffset_min_value with fallback 0. The max_value read next
				// instead accepts -99999999..99999999, with fallback 99999999.
				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < IPU_MAGNIFICATION_MIN || IPU_MAGNIFICATION_MAX < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.startingOffset_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.startingOffset_min_value = 0;
			}

			try  //標準解像度の初期値
			{
				isLoadedValue = false;
				buf = LanguageXmlSettings.getTranslatedValue(absInfo0_ipuMagnification.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < -99999999 || 99999999 < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO0.startingOffset_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO0.startingOffset_max_value = 99999999;
			}

			#endregion


			#region ABS_INFO0 負荷軸設定情報

			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				// The displacement min_value must be at least DISPLACEMENT_MIN, and -32767 is used
				// when it is empty or rejected.
				buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["min_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < DISPLACEMENT_MIN || int.MaxValue < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO1.displacement_min_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO1.displacement_min_value = -32767;
			}
			#endregion

			//toolTip用の情報を読み込んでから
			//比較機能用
			buf = "";
			// The && short-circuit keeps a missing comparison_request node from being
			// dereferenced. GetTargetAttributeValue returns whether it found request_switch and
			// passes the text back through buf.
			if (comparisonRequest != null && LanguageXmlSettings.GetTargetAttributeValue(comparisonRequest, "request_switch", out buf))
			{
				// request is used as a bit mask: bit 0 for absDataCmpFlg, bit 1 for
				// ipuUserDataCmpFlg, and bit 2 for ipuParamDataCmpFlg.
				int request = StringManipulations.ToIntValue(buf, 7);

				// A clear bit turns the matching flag off, but a set bit leaves it unchanged, so
				// this code can only disable comparisons. For example, request 5 (binary 101)
				// clears only ipuUserDataCmpFlg.
				if ((request & 1) == 0)
				{
					absDataCmpFlg = false;
				}
				if ((request & 2) == 0)
				{
					ipuUserDataCmpFlg = false;
				}
				if ((request & 4) == 0)
				{
					ipuParamDataCmpFlg = false;
				}
			}
			// SetTooltips receives the controls item list after the earlier absolute-position
			// values are in place. It runs even when comparison_request is absent, and before
			// displacement max_value is read below.
			SetTooltips(controlItems); //絶対値補正機能のツールチップ内容


		
			try  //標準スロークの初期値
			{
				isLoadedValue = false;
				// The displacement max_value is read after the tooltips are set. Its fallback,
				// 32767, is the positive counterpart of the -32767 used for min_value.
				buf = LanguageXmlSettings.getTranslatedValue(absInfo1_displacement.Attributes["max_value"]);

				if (isLoadedValue = int.TryParse(buf, out intBuf))
				{
					if (intBuf < DISPLACEMENT_MIN || int.MaxValue < intBuf)
					{
						isError = true;
						isLoadedValue = false;
					}
					else
					{
						ABS_INFO1.displacement_max_value = intBuf;
					}
				}
				else if (buf != "")
				{
					isError = true;
				}
			}
			catch { }
			if (isLoadedValue == false)
			{
				//値設定
				ABS_INFO1.displacement_max_value = 32767; //32'767は負荷軸ドライバアラームの結果
			}
			#endregion

			// Here isError can only have been set by the optional phase, because a required-phase
			// error already returned false. The problem is reported through ShowDelayMessage, yet
			// the method still returns true and the rejected values stay at their defaults.
			if (isError)
			{
				ShowDelayMessage(SETTING_FILE_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
			}

			//--------------------
			//読み込み成功
			//--------------------
			return true;
		}
		#endregion 
		#endregion            
		//--------------------------------------------------------------
	}
}
