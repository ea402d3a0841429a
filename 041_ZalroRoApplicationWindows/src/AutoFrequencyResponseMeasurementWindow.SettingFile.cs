/*
 * Reads the window's XML setting file into DISPLAY_SETTING, GRAPH_SETTING and
 * MEASUREMENT_CONDITION, then uses those values when the window loads. readSettingFile works in
 * three phases: it selects the XML nodes, reads the required values (any hard error there makes it
 * return false), and then reads optional graph values that fall back to defaults.
 * WindowBase_Loaded calls setDefault, which indexes the stored caption and color arrays with the
 * stored start indices and copies the ranges into the data set ds. After that it either opens a
 * saved file (viewer) or reads the device's analysis frequency and builds the measurement
 * frequency combo box. CreateMeasurementFrequencyComboBox keeps the combo items,
 * maxFrequencyDictionary and baseTimesDictionary index-aligned, so one selected index picks the
 * base time and the maximum frequency together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.IOData;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Response;
using ZalroRo.DeviceValue;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.UnitSystem;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// AutoFrequencyResponseMeasurementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
			/// <summary>
			/// 設定ファイルの全記録を読み込み、内蔵変数に格納する
			/// </summary>
			/// <returns>ファイルに記録された設定値に矛盾ない</returns>
			private bool readSettingFile()
			{
				// Set whenever a value is out of range, unparsable or mismatched. When an
				// exception is caught it picks the ordinary message over the critical one. If the
				// method finishes, it still shows a warning dialog but returns true.
				bool isWarning = false;
				XmlNode frameSwitchNode, amplitudeNode, phaseNode, lineColorNode, backgroundNode, thicknessNode, screenSwitchNode;		//表示条件設定
				XmlNode measurementGainNoNode, measurementFrequencyNode, speedInstructionAmount, offsetAmount, excitationTime, maxSwingingPermit, measurementFreq;	//測定条件設定
				XmlNode RestoreNode, DetectionNode;
				// SelectSingleNode returns null for a path that does not exist, so a missing
				// element does not fail here. It fails later, when its Attributes are read in the
				// blocks below.
				try
				{
					//XMLファイルから設定値読み込み
					XmlDocument document = XmlDocuments.GetXmlDocument(SETTING_FILE);
                    frameSwitchNode = document.SelectSingleNode("spectrumresponsedata/graph_setting/frame_switch");
                    amplitudeNode = document.SelectSingleNode("spectrumresponsedata/display_setting/amplitude");
                    phaseNode = document.SelectSingleNode("spectrumresponsedata/display_setting/phase");
                    lineColorNode = document.SelectSingleNode("spectrumresponsedata/display_setting/line_color");
                    backgroundNode = document.SelectSingleNode("spectrumresponsedata/display_setting/background");
                    thicknessNode = document.SelectSingleNode("spectrumresponsedata/display_setting/thickness");
                    screenSwitchNode = document.SelectSingleNode("spectrumresponsedata/display_setting/screen_switch");
                    measurementGainNoNode = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_gain_number");
                    measurementFrequencyNode = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_frequency");
                    speedInstructionAmount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/speed_instruction_amount");
                    offsetAmount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/offset_amount");
                    excitationTime = document.SelectSingleNode("spectrumresponsedata/measurement_condition/excitation_time");
                    maxSwingingPermit = document.SelectSingleNode("spectrumresponsedata/measurement_condition/max_swinging_permit");
                    measurementFreq = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_freq");
                    RestoreNode = document.SelectSingleNode("spectrumresponsedata/auto_tune_condition/restore_setting");
                    DetectionNode = document.SelectSingleNode("spectrumresponsedata/auto_tune_condition/detection_setting");
                }
				catch (System.Exception ex)
				{
					// A document that cannot be loaded or queried is fatal: show the critical
					// message and report failure.
					MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}

				string temp;
				System.Windows.Media.Color colorValue;
				System.Windows.Media.Color[] colorList;
				int intValue;
				int[] intList;
				// Shared by the two gain-number list parses below; it is cleared between them.
				List <int> list = new List<int>();
				double doubleValue;

				// Required values: any exception in this block aborts the load. Each throw either
				// sets isWarning first or not, and that decides which message the generic catch
				// shows.
				try
				{
					//パラメータ読み込み
					//amplitude_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(amplitudeNode.Attributes["content_caption"]);
					DISPLAY_SETTING.amplitude_ContentCaption = temp.Split('|');
					if (	DISPLAY_SETTING.amplitude_ContentCaption.Length < 1
						 || DISPLAY_SETTING.amplitude_ContentCaption[0] == "" )
					{
						// Thrown without setting isWarning, so unless an earlier step flagged a
						// warning the critical message is shown.
						throw new Exception();
					}
					else
					{
						// The start index is clamped rather than rejected. With 3 captions, 5
						// becomes 2, -1 becomes 0 and a non-number becomes 0; each correction only
						// sets isWarning.
						temp = LanguageXmlSettings.getTranslatedValue(amplitudeNode.Attributes["init_content_no"]);
                        if( int.TryParse(temp, out intValue) )
						{
							if ( 0 <= intValue && intValue < DISPLAY_SETTING.amplitude_ContentCaption.Length)
							{
								DISPLAY_SETTING.amplitude_InitContentNo = intValue;
							}
							else if ( intValue < 0 )
							{
								isWarning = true;
								DISPLAY_SETTING.amplitude_InitContentNo = 0;
							}
							else
							{
								isWarning = true;
								DISPLAY_SETTING.amplitude_InitContentNo = DISPLAY_SETTING.amplitude_ContentCaption.Length - 1;
							}
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.amplitude_InitContentNo = 0;
						}
					}
					//phase_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(phaseNode.Attributes["content_caption"]);
                    // Same caption and start-index rules as the amplitude list above.
                    DISPLAY_SETTING.phase_ContentCaption = temp.Split('|');
					if (	DISPLAY_SETTING.phase_ContentCaption.Length < 1
						 || DISPLAY_SETTING.phase_ContentCaption[0] == "" )
					{
						throw new Exception();
					}
					else
					{
						temp = LanguageXmlSettings.getTranslatedValue(phaseNode.Attributes["init_content_no"]);
                        if( int.TryParse(temp, out intValue) )
						{
							if ( 0 <= intValue && intValue < DISPLAY_SETTING.phase_ContentCaption.Length)
							{
								DISPLAY_SETTING.phase_InitContentNo = intValue;
							}
							else if ( intValue < 0 )
							{
								isWarning = true;
								DISPLAY_SETTING.phase_InitContentNo = 0;
							}
							else
							{
								isWarning = true;
								DISPLAY_SETTING.phase_InitContentNo = DISPLAY_SETTING.phase_ContentCaption.Length - 1;
							}
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.phase_InitContentNo = 0;
						}
					}
					//lineColor_Value
					temp = LanguageXmlSettings.getTranslatedValue(lineColorNode.Attributes[XML_ATTRIBUTE_VALUE]);
					// Line colors must parse completely. Failure is flagged as a warning before
					// the throw, so the ordinary message is shown.
					if (getColorListFromString(temp, out colorList))
					{
						DISPLAY_SETTING.lineColor_Value = colorList;
					}
					else
					{
						isWarning = true;
						throw new Exception();
					}
					//lineColor_Caption
					temp = LanguageXmlSettings.getTranslatedValue(lineColorNode.Attributes[XML_ATTRIBUTE_CAPTION]);
					DISPLAY_SETTING.lineColor_Caption = temp.Split('|');
					if (	DISPLAY_SETTING.lineColor_Caption.Length < 1
						 || DISPLAY_SETTING.lineColor_Caption[0] == "" )
					{
						throw new Exception();
					}
					// There must be at least as many colors as captions. For example, 4 colors
					// with 3 captions passes and 2 colors with 3 captions aborts.
					if (DISPLAY_SETTING.lineColor_Value.Length < DISPLAY_SETTING.lineColor_Caption.Length)
					{
						isWarning = true;
						throw new Exception();
					}
					//background_Value
					temp = LanguageXmlSettings.getTranslatedValue(backgroundNode.Attributes[XML_ATTRIBUTE_VALUE]);
					if (getColorListFromString(temp, out colorList))
					{
						DISPLAY_SETTING.background_Value = colorList;
					}
					else
					{
						throw new Exception();
					}
					//background_Caption
					temp = LanguageXmlSettings.getTranslatedValue(backgroundNode.Attributes[XML_ATTRIBUTE_CAPTION]);
					DISPLAY_SETTING.background_Caption = temp.Split('|');
					if (	DISPLAY_SETTING.background_Caption.Length < 1
						 || DISPLAY_SETTING.background_Caption[0] == "" )
					{
						throw new Exception();
					}
					// Unequal counts are always flagged, but only fewer values than captions
					// aborts. For example, 5 colors with 3 captions gives a warning only.
					if (DISPLAY_SETTING.background_Value.Length != DISPLAY_SETTING.background_Caption.Length)
					{
						isWarning = true;
						if (DISPLAY_SETTING.background_Value.Length < DISPLAY_SETTING.background_Caption.Length)
						{
							throw new Exception();
						}
					}
					//thickness_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(thicknessNode.Attributes["content_caption"]);
					// Thickness entries are integers parsed from the same kind of list, not
					// strings.
					if (getIntListFromString(temp, out intList))
					{
						DISPLAY_SETTING.thickness_ContentCaption = intList;
					}
					else
					{
						throw new Exception();
					}
					//thickness_Caption
					temp = LanguageXmlSettings.getTranslatedValue(thicknessNode.Attributes[XML_ATTRIBUTE_CAPTION]);
					DISPLAY_SETTING.thickness_Caption = temp.Split('|');
					if (	DISPLAY_SETTING.thickness_Caption.Length < 1
						 || DISPLAY_SETTING.thickness_Caption[0] == "" )
					{
						throw new Exception();
					}
					// Thickness values and captions must match one-to-one; any difference aborts.
					if (DISPLAY_SETTING.thickness_ContentCaption.Length != DISPLAY_SETTING.thickness_Caption.Length)
					{
						isWarning = true;
						throw new Exception();
					}
					//thickness_InitContentNo
					temp = LanguageXmlSettings.getTranslatedValue(thicknessNode.Attributes["init_content_no"]);
                    if( int.TryParse(temp, out intValue) )
					{
						// Clamped against the value list; it equals the caption count after the
						// check above.
						if ( 0 <= intValue && intValue < DISPLAY_SETTING.thickness_ContentCaption.Length)
						{
							DISPLAY_SETTING.thickness_InitContentNo = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							DISPLAY_SETTING.thickness_InitContentNo = 0;
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.thickness_InitContentNo = DISPLAY_SETTING.thickness_ContentCaption.Length - 1;
						}
					}
					else
					{
						isWarning = true;
						DISPLAY_SETTING.thickness_InitContentNo = 0;
					}
					//screenSwitch_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(screenSwitchNode.Attributes["content_caption"]);
					// Screen-switch captions and content captions must both be non-empty and of
					// equal length.
					DISPLAY_SETTING.screenSwitch_ContentCaption = temp.Split('|');
					if (	DISPLAY_SETTING.screenSwitch_ContentCaption.Length < 1
						 || DISPLAY_SETTING.screenSwitch_ContentCaption[0] == "" )
					{
						throw new Exception();
					}
					//screenSwitch_Caption
					temp = LanguageXmlSettings.getTranslatedValue(screenSwitchNode.Attributes[XML_ATTRIBUTE_CAPTION]);
					DISPLAY_SETTING.screenSwitch_Caption = temp.Split('|');
					if (	DISPLAY_SETTING.screenSwitch_Caption.Length < 1
						 || DISPLAY_SETTING.screenSwitch_Caption[0] == "" )
					{
						throw new Exception();
					}
					if (DISPLAY_SETTING.screenSwitch_ContentCaption.Length != DISPLAY_SETTING.screenSwitch_Caption.Length)
					{
						isWarning = true;
						throw new Exception();
					}
					//screenSwitch_InitContentNo
					temp = LanguageXmlSettings.getTranslatedValue(screenSwitchNode.Attributes["init_content_no"]);
                    if( int.TryParse(temp, out intValue) )
					{
						// Clamped against the caption list; the length check above makes it the
						// same size as the content list.
						if ( 0 <= intValue && intValue < DISPLAY_SETTING.screenSwitch_Caption.Length)
						{
							DISPLAY_SETTING.screenSwitch_InitContentNo = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.screenSwitch_InitContentNo = DISPLAY_SETTING.screenSwitch_Caption.Length - 1;
						}
					}
					else
					{
						isWarning = true;
						DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
					}
					//measurementGainNo
					//measurementGainNo_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(measurementGainNoNode.Attributes["content_caption"]);
                    // Gain-number captions are '|'-separated integers; a parse failure aborts with
                    // the ordinary message.
                    if (StringManipulations.ToIntValueList(temp, out list, '|'))
                    {
                        MEASUREMENT_CONDITION.measurementGainNo_ContentCaption = list.ToArray();
                    }
                    else
                    {
                        isWarning = true;
                        throw new Exception();
                    }
					//measurementGainNo_ContentValue
					list.Clear();
					temp = LanguageXmlSettings.getTranslatedValue(measurementGainNoNode.Attributes["content_value"]);
                    // Content values are parsed the same way. Their count is not compared with the
                    // caption count here.
                    if (StringManipulations.ToIntValueList(temp, out list, '|'))
                    {
                        MEASUREMENT_CONDITION.measurementGainNo_ContentValue = list.ToArray();
                    }
                    else
                    {
                        isWarning = true;
                        throw new Exception();
                    }
					//measurementGainNo_InitContentNo
					temp = LanguageXmlSettings.getTranslatedValue(measurementGainNoNode.Attributes["init_content_no"]);
                    if( int.TryParse(temp, out intValue) )
					{
						// The start index is clamped against the caption array, not the value
						// array.
						if ( 0 <= intValue && intValue < MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length)
						{
							MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = 0;
						}
						else
						{
							isWarning = true;
							MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length - 1;
						}
					}
					else
					{
						isWarning = true;
						MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = 0;
					}
					//measurementGainNo_DeviceType, measurementGainNo_DeviceNo
					temp = LanguageXmlSettings.getTranslatedValue(measurementGainNoNode.Attributes[XML_ATTRIBUTE_DEVICE_NO]);
                    // Splits one device code into type and number, written straight into
                    // MEASUREMENT_CONDITION through the out parameters.
                    if (!ZalroRo.Application.Usb.Usb.SplitDeviceCode(temp, out MEASUREMENT_CONDITION.measurementGainNo_DeviceType, out MEASUREMENT_CONDITION.measurementGainNo_DeviceNo))
                    {
                        isWarning = true;
                        throw new Exception();
                    }
					//measurementFrequency
					//measurementFrequency_ContentCaption
					temp = LanguageXmlSettings.getTranslatedValue(measurementFrequencyNode.Attributes["content_caption"]);
					// The measurement frequency list is read only for its length; the start index
					// below is clamped to it.
					if (getIntListFromString(temp, out intList))
					{
						MEASUREMENT_CONDITION.measurementFrequency_ContentCaption = intList;
					}
					else
					{
						isWarning = true;
						throw new Exception();
					}
					//measurementFrequency_InitContentNo
					temp = LanguageXmlSettings.getTranslatedValue(measurementFrequencyNode.Attributes["init_content_no"]);
                    if( int.TryParse(temp, out intValue) )
					{
						if ( 0 <= intValue && intValue < MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length)
						{
							MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
						}
						else
						{
							isWarning = true;
							MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length - 1;
						}
					}
					else
					{
						isWarning = true;
						MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
					}
					//speedInstructionAmount
					if (!getValueRangeStruct(speedInstructionAmount, out MEASUREMENT_CONDITION.speedInstructionAmount,
							int.MinValue, int.MaxValue, 1, int.MinValue, int.MaxValue, 2000, 0,
							int.MaxValue, 0))
                    {
                        // A failed range read only flags a warning. Unlike the list values above,
                        // it does not abort the load.
                        isWarning = true;
                    }
					//offsetAmount
					if (!getValueRangeStruct(offsetAmount, out MEASUREMENT_CONDITION.offsetAmount,
							int.MinValue, int.MaxValue, -100, int.MinValue, int.MaxValue, 100, 0,
							int.MaxValue, 0))
                    {
                        // Same warning-only handling for the offset range.
                        isWarning = true;
                    }
					//excitationTime
					if (!getValueRangeStruct(excitationTime, out MEASUREMENT_CONDITION.excitationTime,
							int.MinValue, int.MaxValue, 500, int.MinValue, int.MaxValue, VPH_EEPROM_TO_RAM_OFFSET, 0,
							int.MaxValue, 0))
                    {
                        // Same warning-only handling; one argument here is the constant
                        // VPH_EEPROM_TO_RAM_OFFSET rather than a literal.
                        isWarning = true;
                    }
					//maxSwingingPermit
					if (!getValueRangeStruct(maxSwingingPermit, out MEASUREMENT_CONDITION.maxSwingingPermit,
							int.MinValue, int.MaxValue, 0, int.MinValue, int.MaxValue, 999999, 0,
							int.MaxValue, 0))
                    {
                        // Same warning-only handling for the maximum swing range.
                        isWarning = true;
                    }
					//measurementFreq
                    if( !getValueRangeStruct(measurementFreq, out MEASUREMENT_CONDITION.measurementFreq,
							int.MinValue, int.MaxValue, 1, int.MinValue, int.MaxValue, 100, 0,
							int.MaxValue, 0))
                    {
                        // Same warning-only handling for the measurement count range.
                        isWarning = true;
                    }
					
					//以下は既にパーサーを用意してあるもの
					FrequencyResponse settingFile = FrequencyResponseReader.LoadSettingsFile(SETTING_FILE);
					// Notch filters come from a separate parser that loads the same SETTING_FILE
					// again.
					notchFilter_ = settingFile.NotchFilters;
                    
                    // Auto-tune restore and detection settings are required. A failure is flagged
                    // as a warning, so the ordinary message is shown.
                    if (!getAutoTuneLvRestoreSetting(RestoreNode))
                    {
                        isWarning = true;
                        throw new Exception();
                    }
                    if (!getAutoTuneDetectionSetting(DetectionNode))
                    {
                        isWarning = true;
                        throw new Exception();
                    }

				}
				catch (ZalroRoException ex)																			//nullが返ってきた場合
				{
					// A ZalroRoException always gets the ordinary message, whatever isWarning
					// holds.
					MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}
                catch (Exception ex)																					//上記以外のエラー
                {
                	// Logged before the dialog so the cause is kept even when the user only sees a
                	// generic message.
                	Logger.ErrorException(LOG_EVENT_ID, ex);
					// A ZalroRoException is handled in the previous catch. Any other exception
					// gives the ordinary message only if a warning was already flagged or the
					// exception source is "error". Otherwise it is treated as critical.
					if ( (isWarning || ex.Source == "error") )
					{
						MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					else
					{
						MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					return false;
                }

				// Optional graph values: each sits in its own try, so one bad or missing attribute
				// falls back to its default without affecting the others or the return value. An
				// empty string counts as absent and gets no warning; a non-empty unparsable value
				// flags one.
				try
				{
					//graph_setting
					//frameSwitch_FrameColorAmplitudePhase
					temp = LanguageXmlSettings.getTranslatedValue(frameSwitchNode.Attributes["framecolor_amplitude_phase"]);
					if (!getColorFromString(temp, out colorValue))
					{
						if (temp != "")
						{
							isWarning = true;
						}
						// Default frame color RGB(192,255,255), also used below for the amplitude
						// frame.
						GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = System.Windows.Media.Color.FromRgb(192,255,255);
					}
					else
					{
						GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = colorValue;
					}
				}
				catch (System.Exception ex)
				{
					// Reached when the node or attribute is missing; the default is used silently,
					// without a warning.
					GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = System.Windows.Media.Color.FromRgb(192,255,255);
				}
				try
				{
					//frameSwitch_FrameColorAmplitude
					temp = LanguageXmlSettings.getTranslatedValue(frameSwitchNode.Attributes["framecolor_amplitude"]);
					if (!getColorFromString(temp, out colorValue))
					{
						if (temp != "")
						{
							isWarning = true;
						}
						GRAPH_SETTING.frameSwitch_FrameColorAmplitude = System.Windows.Media.Color.FromRgb(192,255,255);
					}
					else
					{
						GRAPH_SETTING.frameSwitch_FrameColorAmplitude = colorValue;
					}
				}
				catch (System.Exception ex)
				{
					GRAPH_SETTING.frameSwitch_FrameColorAmplitude = System.Windows.Media.Color.FromRgb(192,255,255);
				}
				try
				{
					//frameSwitch_ContentValue
					temp = LanguageXmlSettings.getTranslatedValue(frameSwitchNode.Attributes["content_value"]);
                    // This integer is later cast directly to FftWindowTypes in setDefault.
                    if( int.TryParse(temp, out intValue) )
					{
						GRAPH_SETTING.frameSwitch_ContentValue = intValue;
					}
					else
					{
						if (temp != "")
						{
							isWarning = true;
						}
						GRAPH_SETTING.frameSwitch_ContentValue = 0;
					}
				}
				catch (System.Exception ex)
				{
					GRAPH_SETTING.frameSwitch_ContentValue = 0;
				}
				try
				{
					//frameSwitch_FrequencyRange
					temp = LanguageXmlSettings.getTranslatedValue(frameSwitchNode.Attributes["frequency_range"]);
                    // double.TryParse uses the current culture's number format.
                    if( double.TryParse(temp, out doubleValue) )
					{
						GRAPH_SETTING.frameSwitch_FrequencyRange = doubleValue;
					}
					else
					{
						if (temp != "")
						{
							isWarning = true;
						}
						// INIT_PEAK_RANGE is the fallback for both an unparsable value and a
						// missing one.
						GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
					}
				}
				catch (System.Exception ex)
				{
					GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
				}
				try
				{
					//lineColor_InitialValue
					temp = LanguageXmlSettings.getTranslatedValue(lineColorNode.Attributes["initial_value"]);
                    if( int.TryParse(temp, out intValue) )
					{
						// Clamped against the color value array, not the captions. For example,
						// with 4 colors, 7 becomes 3.
						if ( 0 <= intValue && intValue < DISPLAY_SETTING.lineColor_Value.Length)
						{
							DISPLAY_SETTING.lineColor_InitialValue = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							DISPLAY_SETTING.lineColor_InitialValue = 0;
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.lineColor_InitialValue = DISPLAY_SETTING.lineColor_Value.Length - 1;
						}
					}
					else
					{
						if (temp != "")
						{
							isWarning = true;
						}
						DISPLAY_SETTING.lineColor_InitialValue = 0;
					}
				}
				catch (System.Exception ex)
				{
					DISPLAY_SETTING.lineColor_InitialValue = 0;
				}
				try
				{
					//background_InitialValue
					temp = LanguageXmlSettings.getTranslatedValue(backgroundNode.Attributes["initial_value"]);
                    if( int.TryParse(temp, out intValue) )
					{
						// Clamped against background_Value, which may hold more entries than the
						// captions.
						if ( 0 <= intValue && intValue < DISPLAY_SETTING.background_Value.Length)
						{
							DISPLAY_SETTING.background_InitialValue = intValue;
						}
						else if ( intValue < 0 )
						{
							isWarning = true;
							DISPLAY_SETTING.background_InitialValue = 0;
						}
						else
						{
							isWarning = true;
							DISPLAY_SETTING.background_InitialValue = DISPLAY_SETTING.background_Value.Length - 1;
						}
					}
					else
					{
						if (temp != "")
						{
							isWarning = true;
						}
						DISPLAY_SETTING.background_InitialValue = 0;
					}
				}
				catch (System.Exception ex)
				{
					DISPLAY_SETTING.background_InitialValue = 0;
				}
				
				// Every warning path still left usable corrected values, so the user is told but
				// the load counts as a success.
				if (isWarning)
				{
					MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				return true;
			}

        /// <summary>
        /// Empty handler.
        /// </summary>
        private void WindowBase_SourceInitialized(object sender, EventArgs e)
        {
        }

        #region 読み込み
        /// <summary>
        /// 画面読み込み時の初期化処理を行う。
        /// </summary>
        /// <param name="sender">イベント発生者</param>
        /// <param name="e">イベント発行時の情報</param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs first in both branches, so ds holds the file's defaults before any file or
            // device values overwrite it.
            setDefault();

            // The viewer shows a saved measurement file, so the device query and configuration
            // loading are skipped.
            if (this is AutoFrequencyResponseMeasurementViewer)
            {
                //XMLファイルオープン
                try
                {
                	// On failure the window logs the error, shows a message and closes itself. The
                	// return skips the rest, including timer creation.
                	Read_Xmlfile(openXmlFile);	//「周波数応答測定GUIデータファイル」の名称をVMで用いていないためここでxaml.csに定義されたものに置き換える。
                }
                catch (Exception ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    string message = LanguageXmlSettings.getValue("commonOpenFileError");
                    ShowErrorMessage(message);
                    this.Close();
                    return;
                }

                this.Title = this.Title + "- " + Path.GetFileName(openXmlFile);
                // isEditing is raised around the programmatic Text change.
                this.isEditing = true;
                this.measurementFreqSelectionComboBox.Text = this.ds.MaxFrequency.ToString();
                this.isEditing = false;
                this.closeButton.Focus();
                try
                {
                	// double.Parse throws on non-numeric text; the empty catch then leaves the X
                	// scale unchanged.
                	double maximum = double.Parse(measurementFreqSelectionComboBox.Text);
                	this.SyncXScale(maximum);
                }
                catch
                {
                    // 測定周波数選択コンボコントロールに数値以外が入力されていた場合は何もしない
                }
            }
            else
            {
                // Live measurement branch: prepares the start/stop button and selects the
                // configured start frequency index before the table is rebuilt.
                this.beginningAndStopButton.InitDispaly();
				
                //測定周波数が正しくない場合は初期値に戻す
                this.measurementFreqSelectionComboBox.SelectedIndex = MEASUREMENT_CONDITION.measurementFrequency_InitContentNo;
                // Rebuilds the frequency combo box and keeps the selection made just above.
                this.getDeviceInfomation();
				ds.SetMaxFrequency(ds.MaxFrequency);

                // Cleared so no FFT result is treated as current until new data arrives.
                this.isFftDataValid = false;

                //Configによる処理追加
                if (this.series == "VC2")
                {
                    // The series string selects which configuration loader runs; any other value
                    // runs none.
                    LoadAppconfigVC2();
                }
                else if (this.series == "VPS")
                {
                    LoadAppconfigVPS();
                }
                else if (this.series == "VPH")
                {
                    LoadAppconfigVPH();
                }
            }

            // Runs for both the viewer and live windows, after their own setup.
            this.ds.SetMeasurePrepare();

            /* ノッチ周波数初期化 */
			if (!(this is AutoFrequencyResponseMeasurementViewer))
            {
				// Cursor X coordinates are in log10 units. For example, a 10 Hz minimum gives X =
				// 1. All four cursors start at that minimum.
				double minFrequency = Math.Log10(notchFilterVm_.MinFrequency.Model.Value);
                this.amplitudePanel.GetCursor(0).Location = new Point(minFrequency, 0);
                this.amplitudePanel.GetCursor(1).Location = new Point(minFrequency, 0);
                this.phasePanel.GetCursor(0).Location = new Point(minFrequency, 0);
                this.phasePanel.GetCursor(1).Location = new Point(minFrequency, 0);
                // Only live windows are registered with the window manager; the serial number
                // comes back through serialNumber_.
                WindowManager.Instance.AddManagedWindow(WindowManager.Types.FrequencyResponse, new WindowStatus(this), out this.serialNumber_);
			}

            //データ受信確認タイマの設定
            DataReceptionTimer = new System.Windows.Threading.DispatcherTimer();
            // The timer is created and wired up here but not started; isRun stays false.
            DataReceptionTimer.Tick += new EventHandler(DataReceptionTimerTick);
            // Poll interval of 15 ms.
            DataReceptionTimer.Interval = new TimeSpan(0, 0, 0, 0, 15); //15ms
            isRun = false;

            // Set last, after the rest of the load finished without returning early.
            isLoadFlg = true;
        }

        /// <summary>
        /// デバッグモードの場合の初期化処理
        /// </summary>
        private void InitUsbForDebugMode()
        {
            // Debug mode is cleared first. It is switched back on only when no USB device is open
            // and the user confirms with OK.
            this.usb.IsDebugMode = false;

            if (this.usb.IsOpen == false)
            {
                if (MessageBox.Show(START_DBGMD, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    this.usb.IsDebugMode = true;

                    /* USB機器数は1固定 */
                    this.usb.SetDebugDevice(1);

                    // Fixed parameter blocks are written as-is to DeviceD at addresses 4162 and
                    // 4222. The lengths passed come from the arrays, 4 and 6 entries.
                    int[] ConfigurationParameter = new int[] { 2000, 200, 1800, REFLECTION_WAIT_TIME };
                    int[] ConfigurationParameterRw = new int[] { 1300, 40, 0, 0, 0, 0 };

                    this.usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 4162, ConfigurationParameter.Length, ConfigurationParameter);
                    this.usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 4222, ConfigurationParameterRw.Length, ConfigurationParameterRw);
                }
            }
        }

        /// <summary>
        /// 初期表示値を設定する
        /// </summary>
        private void setDefault()
        {
            /// Graph Axis Settingの設定
            if (this.DISPLAY_SETTING.amplitude_InitContentNo == 0)
            {
                // Index 0 of the amplitude list means "Auto"; any other index uses that caption's
                // text. The index is in range because readSettingFile clamped it.
                this.ds.ScaleString = "Auto";
            }
            else
            {
                this.ds.ScaleString = this.DISPLAY_SETTING.amplitude_ContentCaption[this.DISPLAY_SETTING.amplitude_InitContentNo];
            }
            if (this.DISPLAY_SETTING.phase_InitContentNo == 0)
            {
                this.ds.PhaseString = "Auto";
            }
            else
            {
                this.ds.PhaseString = this.DISPLAY_SETTING.phase_ContentCaption[this.DISPLAY_SETTING.phase_InitContentNo];
            }

            /// Global Settingの設定
            this.ds.GraphColor = this.DISPLAY_SETTING.lineColor_Value[this.DISPLAY_SETTING.lineColor_InitialValue];
            // Indexing relies on the start indices having been clamped to the value arrays in
            // readSettingFile.
            this.ds.GraphAreaColor = this.DISPLAY_SETTING.background_Value[this.DISPLAY_SETTING.background_InitialValue];
            // The thickness index maps straight to the LineTypes member with the same number.
            this.ds.LineType = (FrequencyResponseMeasurementDataSet.LineTypes)this.DISPLAY_SETTING.thickness_InitContentNo;
            this.ds.GraphType = default(FrequencyResponseMeasurementDataSet.GraphTypes);
            // Integer n maps to the FftWindowTypes member numbered n.
            this.ds.FftWindowType = (FftWindowTypes)this.GRAPH_SETTING.frameSwitch_ContentValue;

            /// Measure Settingの設定
            this.ds.MinAddAmpSpeed = this.MEASUREMENT_CONDITION.speedInstructionAmount.minValue;
            this.ds.MaxAddAmpSpeed = this.MEASUREMENT_CONDITION.speedInstructionAmount.maxValue;
            this.ds.DegitsAddAmpSpeed = this.MEASUREMENT_CONDITION.speedInstructionAmount.degits;
            this.ds.MinAddAmpOffset = this.MEASUREMENT_CONDITION.offsetAmount.minValue;
            this.ds.MaxAddAmpOffset = this.MEASUREMENT_CONDITION.offsetAmount.maxValue;
            this.ds.DegitsAddAmpOffset = this.MEASUREMENT_CONDITION.offsetAmount.degits;
            this.ds.MinAddAmpTime = this.MEASUREMENT_CONDITION.excitationTime.minValue;
            this.ds.MaxAddAmpTime = this.MEASUREMENT_CONDITION.excitationTime.maxValue;
            this.ds.MinMaxAmp = this.MEASUREMENT_CONDITION.maxSwingingPermit.minValue;
            this.ds.MaxMaxAmp = this.MEASUREMENT_CONDITION.maxSwingingPermit.maxValue;
            this.ds.MinMeasuringTimes = this.MEASUREMENT_CONDITION.measurementFreq.minValue;
            this.ds.MaxMeasuringTimes = this.MEASUREMENT_CONDITION.measurementFreq.maxValue;
			// Each initial value is stored on the property and then passed to its matching Set
			// method.
			this.ds.MaxAmp = this.MEASUREMENT_CONDITION.maxSwingingPermit.initValue;
            this.ds.SetMaxAmp(ds.MaxAmp);
    		this.ds.MeasuringTimes = this.MEASUREMENT_CONDITION.measurementFreq.initValue;
            this.ds.SetMeasuringTimes(ds.MeasuringTimes);
            this.ds.AddAmpSpeed = this.MEASUREMENT_CONDITION.speedInstructionAmount.initValue;
            this.ds.SetAddAmpSpeed(ds.AddAmpSpeed);
            this.ds.AddAmpOffset = this.MEASUREMENT_CONDITION.offsetAmount.initValue;
            this.ds.SetAddAmpOffset(ds.AddAmpOffset);
            this.ds.AddAmpTime = this.MEASUREMENT_CONDITION.excitationTime.initValue;
            this.ds.SetAddAmpTime(ds.AddAmpTime);

            // These fields start equal to the initial values just written into ds.
            this.validAddAmpSpeed = this.MEASUREMENT_CONDITION.speedInstructionAmount.initValue;
            this.validAddAmpOffSet = this.MEASUREMENT_CONDITION.offsetAmount.initValue;
            this.validAddAmpTime = this.MEASUREMENT_CONDITION.excitationTime.initValue;
            this.validMaxAmp = this.MEASUREMENT_CONDITION.maxSwingingPermit.initValue;
            this.validMeasuringTimes = this.MEASUREMENT_CONDITION.measurementFreq.initValue;
        }

        /// <summary>
        /// 振幅比選択コンボコントロールのセットを行う。
        /// 振幅比コントロール表示設定が"0.1"や"Auto"の場合はAutoとする
        /// </summary>
        private void setAmplitudeSelectionComboBox(FrequencyResponseMeasurementDataSet fds)
        {
            ComboBox comboBox = this.amplitudeSelectionComboBox;
            // Index 0 of the amplitude combo box is the Auto entry.
            if (fds.IsAutoScale)
            {
                comboBox.SelectedIndex = 0; //AUTO
            }
            else
            {
                // Assigning Text selects a matching item if one exists. If none matches,
                // SelectedIndex is -1; for example, a scale of 0.3 not in the list falls back to
                // Auto, and the data set is switched to auto scale to agree.
                comboBox.Text = fds.ScaleValue.ToString();
                if (comboBox.SelectedIndex == -1)
                {
                    comboBox.SelectedIndex = 0; //設定外の値はAuto扱いにする
                    fds.SetIsAutoScale(true);
                }
            }
        }

        /// <summary>
        /// 位相選択コントロールのセットを行う
        /// </summary>
        private void setPhaseSelectionComboBox(FrequencyResponseMeasurementDataSet fds)
        {
            ComboBox comboBox = this.phaseSelectionComboBox;
            if (fds.IsAutoPhase)
            {
                comboBox.SelectedIndex = 0; //Auto
            }
            else
            {
                // Same text lookup as the amplitude box. An unmatched phase string switches both
                // the box and the data set to Auto.
                comboBox.Text = fds.PhaseString.ToString();
                if (comboBox.SelectedIndex == -1)
                {
                    comboBox.SelectedIndex = 0; //設定外の値はAuto扱いにする
                    fds.SetIsAutoPhase(true);
                }
            }
        }

        /// <summary>
        /// 色選択コントロールのセットを行う
        /// </summary>
        /// <param name="comboBox">セットするコントロール</param>
        /// <param name="colorList">使用可能な色リスト</param>
        /// <param name="color">設定する色</param>
        private void setColorComboBox(ComboBox comboBox, System.Windows.Media.Color[] colorList, System.Windows.Media.Color color)
        {
            // A linear search picks the first matching color, so duplicate colors always select
            // the earlier entry. No match selects index 0.
            for (int i = 0; i < colorList.Length; i++)
            {
                if (colorList[i] == color)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
            // idxが範囲外なら0
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 整数値選択コントロールのセットを行う
        /// </summary>
        /// <param name="comboBox">セットするコントロール</param>
        /// <param name="dic">コントロールに設定した値と内部の値の変換用辞書</param>
        /// <param name="sel">選択する内部の値</param>
        private void setIntComboBox(ComboBox comboBox, Dictionary<int, int> dic, int sel)
        {
            // dic maps combo index to internal value. The first key whose value equals sel in the
            // dictionary's enumeration order is selected; no match gives 0.
            foreach (int key in dic.Keys)
            {
                if (dic[key] == sel)
                {
                    comboBox.SelectedIndex = key;
                    return;
                }
            }
            // idxが範囲外なら0
            comboBox.SelectedIndex = 0;
        }
        #endregion
        
        #region 通信処理
        /// <summary>
        /// メジャメントシステムに対するUsb周波数情報を取得処理を行う
        /// </summary>
        private void getDeviceInfomation()
        {
            //今のところ固定
            clockBaseTime = 100;

            //メジャメントのUsb周波数情報取得
            try
            {
                // On a UsbException the error is only logged: analysisFreq keeps its previous
                // value and the table below is still built from it.
                analysisFreq = usb.ReciveAnalysisFrequency();
            }
            catch (UsbException eUSB)
            {
                Logger.ErrorException(LOG_EVENT_ID, eUSB);
            }

            // clockBaseTime set above is overwritten inside this call from the analysis frequency.
            CreateMeasurementFrequencyComboBox(analysisFreq);
        }

        /// <summary>
        /// 受信データから解析周波数を読み出し、ベースタイムテーブルを作成する。
        /// 最小分解能とベースタイムから測定周波数テーブルを作成する
        /// </summary>
        /// <param name="analisysFrequency">解析周波数[Hz]</param>
        private void CreateMeasurementFrequencyComboBox(int analisysFrequency)
        {
            // 最小分解能計算
            clockBaseTime = ZalroRo.Application.Usb.Usb.CalculateFrequencyMinCycle(analisysFrequency);

            // 指定ベースタイムより最小分解能の周波数を算出
            //パワープラス用ベースタイムの場合に備えてリスト化してある。
            List<int> baseTimesList = new List<int>() { 5, 4, 3, 2, 1 };

            // これらはそれぞれ同じ要素数。
            maxFrequencyDictionary.Clear();
            // Both dictionaries are rebuilt from scratch each call, keyed 0 to 4 to match the
            // combo box items.
            baseTimesDictionary.Clear();

            this.isEditing = true;
            // The current selection is read before Items.Clear. With nothing selected it defaults
            // to Count - 2 = 3, which is base time 2.
            int currentIndex = measurementFreqSelectionComboBox.SelectedIndex;
            if (currentIndex < 0) currentIndex = baseTimesList.Count - 2; //未選択の場合は後ろから2番目を選ぶ
            measurementFreqSelectionComboBox.Items.Clear();

            //Dictionaryは作成したが、このようにリストの順序で作成している。
            for (int index = 0; index < baseTimesList.Count; index++)
            {
                // Index i maps to base time list[i], e.g. index 0 to 5 and index 4 to 1. The same
                // index is used for the frequency dictionary and the combo item.
                int baseTime = baseTimesList[index];
                baseTimesDictionary.Add(index, baseTime);

                int freq = ZalroRo.Application.Usb.Usb.CalculateMeasurementFrequency(analisysFrequency, baseTime);
                maxFrequencyDictionary.Add(index, freq);

                measurementFreqSelectionComboBox.Items.Add(freq);
            }

            // The selected index is restored on the combo box, and the data set's maximum
            // frequency and baseTimes follow it.
            measurementFreqSelectionComboBox.SelectedIndex = currentIndex;
            // The data set's maximum frequency follows the restored index. It must be 0 to 4, the
            // only keys just added.
            ds.MaxFrequency = maxFrequencyDictionary[currentIndex];
			ds.SetMaxFrequency(ds.MaxFrequency);
            this.isEditing = false;

            // The base time for later measurement uses the same index, so it always pairs with the
            // frequency shown in the combo box.
            baseTimes = baseTimesDictionary[currentIndex]; //V1PlusターゲットDebug対応
        }
		#endregion

    }
}
