/*
 * Loads the frequency response window's display, measurement and graph settings from the XML
 * settings file into the shared DISPLAY_SETTING, MEASUREMENT_CONDITION and GRAPH_SETTING
 * structures. When the window loads, it applies those settings to the data set and controls.
 * readSettingFile must succeed before WindowBase_Loaded runs, because setDefault indexes the
 * arrays it fills using the clamped initial indices it stores. On load, the window either replays
 * a saved measurement file in viewer mode or queries the USB device for its analysis frequency,
 * builds the measurement frequency list and creates a 15 ms reception timer. The remaining helpers
 * sync combo boxes back from the data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using System.Windows.Threading;
using ZalroRo.Application.Controls;
using ZalroRo.Common.Graph;
using System.Windows.Controls.Primitives;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.GraphDataConverter;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Response;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Service;

namespace ZalroRo.Application.Windows
{
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// Returns false after showing an error dialog when the file cannot be opened or a required
        /// list is missing or inconsistent. Otherwise it returns true, even when some values were
        /// replaced by defaults; in that case one ordinary error dialog is shown at the end.
        /// isDefaultUsed records any such substitution and also decides which dialog the failure
        /// handler shows.
        /// </summary>
        bool readSettingFile()
        {
            // Set whenever a value is clamped, defaulted or found malformed. A later throw with
            // this flag set reports the ordinary error message rather than the critical one.
            bool isDefaultUsed = false;

            XmlNode graph_setting_frame_switch;
            XmlNode display_setting_amplitude;
            XmlNode display_setting_phase;
            XmlNode display_setting_line_color;
            XmlNode display_setting_background;
            XmlNode display_setting_thickness;
            XmlNode display_setting_screen_switch;
            XmlNode measurement_condition_measurement_gain_no;
            XmlNode measurement_condition_measurement_frequency;
            XmlNode measurement_condition_speed_instruction_amount;
            XmlNode measurement_condition_offset_amount;
            XmlNode measurement_condition_excitation_time;
            XmlNode measurement_condition_max_swinging_permit;
            XmlNode measurement_condition_measurement_freq;

            // Only the load and the node lookups are guarded here. A missing element leaves its
            // node null, and that only surfaces later as an exception when the node's Attributes
            // are read.
            try
            {
                XmlDocument document = XmlDocuments.GetXmlDocument(SETTING_FILE);
                graph_setting_frame_switch = document.SelectSingleNode("spectrumresponsedata/graph_setting/frame_switch");
                display_setting_amplitude = document.SelectSingleNode("spectrumresponsedata/display_setting/amplitude");
                display_setting_phase = document.SelectSingleNode("spectrumresponsedata/display_setting/phase");
                display_setting_line_color = document.SelectSingleNode("spectrumresponsedata/display_setting/line_color");
                display_setting_background = document.SelectSingleNode("spectrumresponsedata/display_setting/background");
                display_setting_thickness = document.SelectSingleNode("spectrumresponsedata/display_setting/thickness");
                display_setting_screen_switch = document.SelectSingleNode("spectrumresponsedata/display_setting/screen_switch");
                measurement_condition_measurement_gain_no = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_gain_number");
                measurement_condition_measurement_frequency = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_frequency");
                measurement_condition_speed_instruction_amount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/speed_instruction_amount");
                measurement_condition_offset_amount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/offset_amount");
                measurement_condition_excitation_time = document.SelectSingleNode("spectrumresponsedata/measurement_condition/excitation_time");
                measurement_condition_max_swinging_permit = document.SelectSingleNode("spectrumresponsedata/measurement_condition/max_swinging_permit");
                measurement_condition_measurement_freq = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_freq");
            }
            catch (Exception) // ファイル読み込みに失敗した場合
            {
                // A file that cannot be read or parsed stops loading with the critical message,
                // and none of the setting structures are touched.
                MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            // Everything in this block is mandatory: any exception, including one caused by a null
            // node, aborts the whole read and returns false, whatever the earlier entries already
            // stored.
            try
            {
                #region display_setting_amplitude
                // Captions are a pipe-separated list, so "Auto|10|20" gives three entries. An
                // empty first entry, as produced by an empty attribute, is treated as fatal.
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_amplitude.Attributes["content_caption"]);
                DISPLAY_SETTING.amplitude_ContentCaption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.amplitude_ContentCaption.Length < 1 ||
                    DISPLAY_SETTING.amplitude_ContentCaption[0] == "")
                {
                    // A bare Exception thrown before any default has been flagged makes the
                    // handler below show the critical message.
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_amplitude.Attributes["init_content_no"]);
                int temp;
                if (int.TryParse(commonXmlValue, out temp))
                {
                    // An out-of-range initial index is clamped rather than rejected. With three
                    // captions, -2 becomes 0 and 7 becomes 2, and both cases mark a default as
                    // used. Text that does not parse falls back to 0.
                    if (0 <= temp && temp < DISPLAY_SETTING.amplitude_ContentCaption.Length)
                    {
                        DISPLAY_SETTING.amplitude_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.amplitude_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.amplitude_InitContentNo = DISPLAY_SETTING.amplitude_ContentCaption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    DISPLAY_SETTING.amplitude_InitContentNo = 0;
                }
                #endregion

                #region display_setting_phase
                // Phase captions follow the same rules as amplitude captions. setDefault treats
                // index 0 of this list as the automatic entry.
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_phase.Attributes["content_caption"]);
                DISPLAY_SETTING.phase_ContentCaption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.phase_ContentCaption.Length < 1 ||
                    DISPLAY_SETTING.phase_ContentCaption[0] == "")
                {
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_phase.Attributes["init_content_no"]);
                if (int.TryParse(commonXmlValue, out temp))
                {
                    if (0 <= temp && temp < DISPLAY_SETTING.phase_ContentCaption.Length)
                    {
                        DISPLAY_SETTING.phase_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.phase_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.phase_InitContentNo = DISPLAY_SETTING.phase_ContentCaption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    DISPLAY_SETTING.phase_InitContentNo = 0;
                }
                #endregion

                #region display_setting_line_color
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_line_color.Attributes["value"]);
                Color[] colors;
                // Line colors must parse. A failure is flagged as a default before throwing, so it
                // produces the ordinary message rather than the critical one.
                if (getColorListFromString(commonXmlValue, out colors))
                {
                    DISPLAY_SETTING.lineColor_Value = colors;
                }
                else
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_line_color.Attributes["caption"]);
                DISPLAY_SETTING.lineColor_Caption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.lineColor_Caption.Length < 1 ||
                    DISPLAY_SETTING.lineColor_Caption[0] == "")
                {
                    throw new Exception();
                }
                // Every caption needs a color, so fewer colors than captions is fatal. Extra
                // colors beyond the captions are accepted without a flag.
                if (DISPLAY_SETTING.lineColor_Value.Length < DISPLAY_SETTING.lineColor_Caption.Length)
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }

                #endregion

                #region display_setting_background
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_background.Attributes["value"]);
                if (getColorListFromString(commonXmlValue, out colors))
                {
                    DISPLAY_SETTING.background_Value = colors;
                }
                else
                {
                    // A background color list that fails to parse throws without flagging, so it
                    // gives the critical message unless something earlier was already defaulted.
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_background.Attributes["caption"]);
                DISPLAY_SETTING.background_Caption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.background_Caption.Length < 1 ||
                    DISPLAY_SETTING.background_Caption[0] == "")
                {
                    throw new Exception();
                }
                // Any count mismatch is flagged first. Only fewer colors than captions then
                // throws; surplus colors are kept and remain selectable through
                // background_InitialValue.
                if (DISPLAY_SETTING.background_Value.Length != DISPLAY_SETTING.background_Caption.Length)
                {
                    isDefaultUsed = true;
                    if (DISPLAY_SETTING.background_Value.Length < DISPLAY_SETTING.background_Caption.Length)
                    {
                        throw new Exception();
                    }
                }
                #endregion

                #region display_setting_thickness
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_thickness.Attributes["content_caption"]);
                int[] temps;
                // Thickness entries are integers. A parse failure throws without setting the flag.
                if (getIntListFromString(commonXmlValue, out temps))
                {
                    DISPLAY_SETTING.thickness_ContentCaption = temps;
                }
                else
                {
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_thickness.Attributes["caption"]);
                DISPLAY_SETTING.thickness_Caption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.thickness_Caption.Length < 1 ||
                    DISPLAY_SETTING.thickness_Caption[0] == "")
                {
                    throw new Exception();
                }
                // Unlike the color lists, thickness values and captions must match one for one.
                if (DISPLAY_SETTING.thickness_ContentCaption.Length != DISPLAY_SETTING.thickness_Caption.Length)
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_thickness.Attributes["init_content_no"]);
                if (int.TryParse(commonXmlValue, out temp))
                {
                    // The initial thickness index is clamped against the value list. setDefault
                    // later casts it straight to a line type.
                    if (0 <= temp && temp < DISPLAY_SETTING.thickness_ContentCaption.Length)
                    {
                        DISPLAY_SETTING.thickness_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.thickness_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.thickness_InitContentNo = DISPLAY_SETTING.thickness_ContentCaption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    DISPLAY_SETTING.thickness_InitContentNo = 0;
                }
                #endregion

                #region display_setting_screen_switch
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_screen_switch.Attributes["content_caption"]);
                DISPLAY_SETTING.screenSwitch_ContentCaption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.screenSwitch_ContentCaption.Length < 1 ||
                    DISPLAY_SETTING.screenSwitch_ContentCaption[0] == "")
                {
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_screen_switch.Attributes["caption"]);
                DISPLAY_SETTING.screenSwitch_Caption = commonXmlValue.Split('|');
                if (DISPLAY_SETTING.screenSwitch_Caption.Length < 1 ||
                    DISPLAY_SETTING.screenSwitch_Caption[0] == "")
                {
                    throw new Exception();
                }
                // Screen switch contents and captions must also be equal in count, so clamping the
                // initial index against the caption count is the same as clamping it against the
                // contents.
                if (DISPLAY_SETTING.screenSwitch_ContentCaption.Length != DISPLAY_SETTING.screenSwitch_Caption.Length)
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_screen_switch.Attributes["init_content_no"]);
                if (int.TryParse(commonXmlValue, out temp))
                {
                    if (0 <= temp && temp < DISPLAY_SETTING.screenSwitch_Caption.Length)
                    {
                        DISPLAY_SETTING.screenSwitch_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.screenSwitch_InitContentNo = DISPLAY_SETTING.screenSwitch_Caption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
                }
                #endregion

                #region measurement_condition_measurement_gain_no
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_gain_no.Attributes["content_caption"]);
                List<int> intList = new List<int>();
                // Gain numbers and their content values are parsed as two separate pipe-separated
                // integer lists. Either one failing to parse is fatal, and the two lists are not
                // compared for length here.
                if (StringManipulations.ToIntValueList(commonXmlValue, out intList, '|'))
                {
                    MEASUREMENT_CONDITION.measurementGainNo_ContentCaption = intList.ToArray();
                }
                else
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                // ToArray already made a copy, so clearing the list leaves the stored captions
                // intact. The next call reassigns intList through its out parameter.
                intList.Clear();
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_gain_no.Attributes["content_value"]);
                if (StringManipulations.ToIntValueList(commonXmlValue, out intList, '|'))
                {
                    MEASUREMENT_CONDITION.measurementGainNo_ContentValue = intList.ToArray();
                }
                else
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_gain_no.Attributes["init_content_no"]);
                if (int.TryParse(commonXmlValue, out temp))
                {
                    // The initial gain index is clamped against the caption count in the same way
                    // as the display indices.
                    if (0 <= temp && temp < MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length)
                    {
                        MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
                }
                // The device_no attribute holds a combined device code, which SplitDeviceCode
                // writes straight into the type and number fields. A code it rejects is fatal.
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_gain_no.Attributes["device_no"]);
                if (!Usb.Usb.SplitDeviceCode(commonXmlValue, out MEASUREMENT_CONDITION.measurementGainNo_DeviceType, out MEASUREMENT_CONDITION.measurementGainNo_DeviceNo))
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                #endregion

                #region measurement_condition_measurement_frequency
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_frequency.Attributes["content_caption"]);
                // Measurement frequency entries are parsed here. WindowBase_Loaded later uses the
                // clamped initial index to preselect the measurement frequency combo box.
                if (getIntListFromString(commonXmlValue, out temps))
                {
                    MEASUREMENT_CONDITION.measurementFrequency_ContentCaption = temps;
                }
                else
                {
                    isDefaultUsed = true;
                    throw new Exception();
                }
                commonXmlValue = LanguageXmlSettings.getTranslatedValue(measurement_condition_measurement_frequency.Attributes["init_content_no"]);
                if (int.TryParse(commonXmlValue, out temp))
                {
                    if (0 <= temp && temp < MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length)
                    {
                        MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length - 1;
                    }
                }
                else
                {
                    isDefaultUsed = true;
                    MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
                }
                #endregion

                #region measurement_condition_speed_instruction_amount
                // Each numeric range is filled by getValueRangeStruct from its node plus the fixed
                // arguments given here. Unlike the list settings, a false result only flags a
                // default and loading continues. setDefault later copies the struct's minValue,
                // maxValue, degits and initValue into the data set.
                if (!getValueRangeStruct(measurement_condition_speed_instruction_amount, out MEASUREMENT_CONDITION.speedInstructionAmount,
                    int.MinValue, int.MaxValue, 1, int.MinValue, int.MaxValue, 2000, 0, int.MaxValue, 0))
                {
                    isDefaultUsed = true;
                }
                #endregion

                #region measurement_condition_offset_amount
                if (!getValueRangeStruct(measurement_condition_offset_amount, out MEASUREMENT_CONDITION.offsetAmount,
                    int.MinValue, int.MaxValue, -100, int.MinValue, int.MaxValue, 100, 0, int.MaxValue, 0))
                {
                    isDefaultUsed = true;
                }
                #endregion

                #region measurement_condition_excitation_time
                if (!getValueRangeStruct(measurement_condition_excitation_time, out MEASUREMENT_CONDITION.excitationTime,
                    int.MinValue, int.MaxValue, 500, int.MinValue, int.MaxValue, 5000, 0, int.MaxValue, 0))
                {
                    isDefaultUsed = true;
                }
                #endregion

                #region measurement_condition_max_swinging_permit
                if (!getValueRangeStruct(measurement_condition_max_swinging_permit, out MEASUREMENT_CONDITION.maxSwingingPermit,
                    int.MinValue, int.MaxValue, 0, int.MinValue, int.MaxValue, 999999, 0, int.MaxValue, 0))
                {
                    isDefaultUsed = true;
                }
                #endregion

                #region measurement_condition_measurement_freq

                if (!getValueRangeStruct(measurement_condition_measurement_freq, out MEASUREMENT_CONDITION.measurementFreq,
                    int.MinValue, int.MaxValue, 1, int.MinValue, int.MaxValue, 100, 0, int.MaxValue, 0))
                {
                    isDefaultUsed = true;
                }
                #endregion

                // The notch filters come from a second, separate read of the same settings file
                // through FrequencyResponseReader. A failure there also aborts through the
                // handlers below.
                FrequencyResponse frequency = FrequencyResponseReader.LoadSettingsFile(SETTING_FILE);
                notchFilter_ = frequency.NotchFilters;
                // ノッチフィルタ
            }
            catch (ZalroRoException)
            {
                // A ZalroRoException always gets the ordinary message and is not logged.
                MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged. The dialog is the ordinary one when a default was
                // flagged before the throw or the exception's Source is "error", and the critical
                // one otherwise.
                Logger.ErrorException(LOG_EVENT_ID, ex);

                if (isDefaultUsed || ex.Source == "error")
                {
                    MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return false;
            }

            // The remaining graph and initial-value settings are optional, and each is read in its
            // own try. Any exception, such as one from a null frame_switch node, installs the
            // default without flagging it.
            try
            {
                #region graph_setting_frame_switch - framecolor_amplitude_phase
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(graph_setting_frame_switch.Attributes["framecolor_amplitude_phase"]);
                Color color;
                if (getColorFromString(commonXmlValue, out color))
                {
                    GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = color;
                }
                else
                {
                    // An empty attribute means "use the default" and is not flagged. Only
                    // non-empty text that fails to parse sets the flag.
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    // The fallback frame color is RGB 192, 255, 255. The amplitude-only frame
                    // color below uses the same fallback.
                    GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = Color.FromRgb(192, 255, 255);
                }
                #endregion
            }
            catch (Exception)
            {
                GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = Color.FromRgb(192, 255, 255);
            }

            try
            {
                #region graph_setting_frame_switch - framecolor_amplitude
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(graph_setting_frame_switch.Attributes["framecolor_amplitude"]);
                Color color;
                if (getColorFromString(commonXmlValue, out color))
                {
                    GRAPH_SETTING.frameSwitch_FrameColorAmplitude = color;
                }
                else
                {
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    GRAPH_SETTING.frameSwitch_FrameColorAmplitude = Color.FromRgb(192, 255, 255);
                }
                #endregion
            }
            catch (Exception)
            {
                GRAPH_SETTING.frameSwitch_FrameColorAmplitude = Color.FromRgb(192, 255, 255);
            }

            try
            {
                #region graph_setting_frame_switch - content_value
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(graph_setting_frame_switch.Attributes["content_value"]);
                int temp;
                // No range check is made here, but setDefault casts this integer directly to
                // FftWindowTypes.
                if (int.TryParse(commonXmlValue, out temp))
                {
                    GRAPH_SETTING.frameSwitch_ContentValue = temp;
                }
                else
                {
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    GRAPH_SETTING.frameSwitch_ContentValue = 0;
                }
                #endregion
            }
            catch (Exception)
            {
                GRAPH_SETTING.frameSwitch_ContentValue = 0;
            }

            try
            {
                #region graph_setting_frame_switch - frequency_range
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(graph_setting_frame_switch.Attributes["frequency_range"]);
                double dtemp;
                // double.TryParse without a culture argument uses the current culture, so the
                // decimal separator follows the system settings. On failure the range falls back
                // to INIT_PEAK_RANGE.
                if (double.TryParse(commonXmlValue, out dtemp))
                {
                    GRAPH_SETTING.frameSwitch_FrequencyRange = dtemp;
                }
                else
                {
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
                }
                #endregion
            }
            catch (Exception)
            {
                GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
            }

            try
            {
                #region display_setting_line_color
                // This runs after the mandatory block, so lineColor_Value already holds at least
                // one color. The index is clamped into it: with four colors, 9 becomes 3, which
                // guarantees setDefault can index the array.
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_line_color.Attributes["initial_value"]);
                if (int.TryParse(commonXmlValue, out int temp))
                {
                    if (0 <= temp && temp < DISPLAY_SETTING.lineColor_Value.Length)
                    {
                        DISPLAY_SETTING.lineColor_InitialValue = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.lineColor_InitialValue = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.lineColor_InitialValue = DISPLAY_SETTING.lineColor_Value.Length - 1;
                    }
                }
                else
                {
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    DISPLAY_SETTING.lineColor_InitialValue = 0;
                }

                #endregion
            }
            catch (Exception)
            {
                DISPLAY_SETTING.lineColor_InitialValue = 0;
            }

            try
            {
                #region display_setting_background
                string commonXmlValue = LanguageXmlSettings.getTranslatedValue(display_setting_background.Attributes["initial_value"]);
                // Clamped the same way against the background colors, including any surplus colors
                // beyond the captions.
                if (int.TryParse(commonXmlValue, out int temp))
                {
                    if (0 <= temp && temp < DISPLAY_SETTING.background_Value.Length)
                    {
                        DISPLAY_SETTING.background_InitialValue = temp;
                    }
                    else if (temp < 0)
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.background_InitialValue = 0;
                    }
                    else
                    {
                        isDefaultUsed = true;
                        DISPLAY_SETTING.background_InitialValue = DISPLAY_SETTING.background_Value.Length - 1;
                    }
                }
                else
                {
                    if (commonXmlValue != "")
                    {
                        isDefaultUsed = true;
                    }
                    DISPLAY_SETTING.background_InitialValue = 0;
                }

                #endregion
            }
            catch (Exception)
            {
                DISPLAY_SETTING.background_InitialValue = 0;
            }

            // Reaching this point means every required setting loaded. The dialog only reports
            // that one or more values were replaced, and the method still returns true.
            if (isDefaultUsed)
            {
                MessageBox.Show(SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return true;
        }

        private void WindowBase_SourceInitialized(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Applies the loaded settings to the data set first, then branches. A
        /// FrequencyResponseMeasurementViewer replays the file in openXmlFile, while the measuring
        /// window prepares its device-dependent controls. Both paths then prepare the data set and
        /// create the reception timer.
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            setDefault();

            if (this is FrequencyResponseMeasurementViewer)
            {
                try
                {
                    // If the file cannot be read, the error is logged, a translated message is
                    // shown and the window closes. Returning here skips the timer setup and leaves
                    // isLoadFlg unset.
                    Read_Xmlfile(openXmlFile);
                }
                catch (Exception ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    string message = LanguageXmlSettings.getValue("commonOpenFileError");
                    this.ShowErrorMessage(message);
                    this.Close();
                    return;
                }

                // The window title gains only the file name, without its folder.
                this.Title += "- " + System.IO.Path.GetFileName(this.openXmlFile);
                isEditing = true;
                // The combo box text is set from the file's maximum frequency while isEditing is
                // raised for the assignment. The same text is then parsed to align the graphs' x
                // scale.
                measurementFreqSelectionComboBox.Text = ds.MaxFrequency.ToString();
                isEditing = false;
                closeButton.Focus();
                try
                {
                    // A parse failure is ignored and the x scale stays as it was.
                    double maxFreqency = double.Parse(measurementFreqSelectionComboBox.Text);
                    SyncXScale(maxFreqency);
                }
                catch
                { }
            }
            else
            {
                beginningAndStopButton.InitDispaly();
                // Preselecting here matters because CreateMeasurementFrequencyComboBox reads
                // SelectedIndex before clearing the items and restores it afterwards. The index
                // therefore survives the rebuild done inside getDeviceInfomation.
                measurementFreqSelectionComboBox.SelectedIndex = MEASUREMENT_CONDITION.measurementFrequency_InitContentNo;

                getDeviceInfomation();
                ds.SetMaxFrequency(ds.MaxFrequency);

                isFftDataValid = false;

                // Device-specific configuration is chosen by the series string. Any series other
                // than these three loads none.
                if (series == "VC2")
                {
                    LoadAppconfigVC2();
                }
                else if (series == "VPS")
                {
                    LoadAppconfigVPS();
                }
                else if (series == "VPH")
                {
                    LoadAppconfigVPH();
                }
            }

            // Both modes prepare the data set for measurement once their own setup is done.
            ds.SetMeasurePrepare();

            if (!(this is FrequencyResponseMeasurementViewer))
            {
                // Cursor x positions are in log10 of frequency. A notch filter minimum of 10 Hz
                // places all four cursors at x = 1.
                double defaultNf = Math.Log10(notchFilterVm_.MinFrequency.Model.Value);
                amplitudePanel.GetCursor(0).Location = new Point(defaultNf, 0);
                amplitudePanel.GetCursor(1).Location = new Point(defaultNf, 0);
                phasePanel.GetCursor(0).Location = new Point(defaultNf, 0);
                phasePanel.GetCursor(1).Location = new Point(defaultNf, 0);

                // Only measuring windows are registered with WindowManager, which hands back the
                // serial number stored in serialNumber_.
                WindowManager.Instance.AddManagedWindow(WindowManager.Types.FrequencyResponse, new WindowStatus(this), out this.serialNumber_);
            }

            // 通信スレッド
            DataReceptionTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // The timer is created and wired to DataReceptionTimerTick here but not started. isRun
            // is cleared alongside it.
            DataReceptionTimer.Tick += new EventHandler(DataReceptionTimerTick);
            DataReceptionTimer.Interval = new TimeSpan(0, 0, 0, 0, 15); // 通信待ち時間(ミリ秒)
            isRun = false;

            // isLoadFlg is set last, only after every step above has finished; the viewer's
            // failure path returns before reaching it.
            this.isLoadFlg = true;
        }



        #region フレーム枠線の引き方

        /// <summary>
        /// Debug mode is switched off first, so it stays off when the USB link is already open or
        /// the user cancels. Only an OK on the warning dialog selects the virtual device and
        /// preloads its data.
        /// </summary>
        private void InitUsbForDebugMode()
        {
            usb.IsDebugMode = false;

            if (!usb.IsOpen)
            {
                if (MessageBox.Show(START_DBGMD, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    usb.IsDebugMode = true;
                    usb.SetDebugDevice(1);     // 仮想デバイスを適用

                    int[] indata = { 2000, 200, 1800, 50 };
                    int[] outdata = { 1300, 40, 0, 0, 0, 0 };

                    // Two fixed integer blocks are written to the virtual device's DeviceD area at
                    // the given addresses, each sized by its own array length.
                    usb.WriteLongData(Usb.Usb.DeviceTypes.DeviceD, 4162, indata.Length, indata);
                    usb.WriteLongData(Usb.Usb.DeviceTypes.DeviceD, 4222, outdata.Length, outdata);
                }
            }
        }

        /// <summary>
        /// Must run after a successful readSettingFile, because it indexes the caption and color
        /// arrays by the stored initial indices. Index 0 of the amplitude and phase lists always
        /// means automatic scaling, whatever its caption says.
        /// </summary>
        private void setDefault()
        {
            #region 描画切り替えコンボボックス

            if (DISPLAY_SETTING.amplitude_InitContentNo == 0)
            {
                ds.ScaleString = "Auto";
            }
            else
            {
                ds.ScaleString = DISPLAY_SETTING.amplitude_ContentCaption[DISPLAY_SETTING.amplitude_InitContentNo];
            }
            if (DISPLAY_SETTING.phase_InitContentNo == 0)
            {
                ds.PhaseString = "Auto";
            }
            else
            {
                ds.PhaseString = DISPLAY_SETTING.phase_ContentCaption[DISPLAY_SETTING.phase_InitContentNo];
            }
            #endregion

            ds.GraphColor = DISPLAY_SETTING.lineColor_Value[DISPLAY_SETTING.lineColor_InitialValue];
            ds.GraphAreaColor = DISPLAY_SETTING.background_Value[DISPLAY_SETTING.background_InitialValue];
            // The thickness index and the frame switch value are cast straight to LineTypes and
            // FftWindowTypes. Their numeric order in the settings file must therefore follow those
            // enums.
            ds.LineType = (FrequencyResponseMeasurementDataSet.LineTypes)DISPLAY_SETTING.thickness_InitContentNo;
            ds.GraphType = FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase;

            // Graph Setting
            ds.FftWindowType = (FftWindowTypes)GRAPH_SETTING.frameSwitch_ContentValue;

            // Measurement Condition
            ds.MinAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.minValue;
            ds.MaxAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.maxValue;
            ds.DegitsAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.degits;

            ds.MinAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.minValue;
            ds.MaxAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.maxValue;
            ds.DegitsAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.degits;

            ds.MinAddAmpTime = MEASUREMENT_CONDITION.excitationTime.minValue;
            ds.MaxAddAmpTime = MEASUREMENT_CONDITION.excitationTime.maxValue;

            ds.MinMaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.minValue;
            ds.MaxMaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.maxValue;

            ds.MinMeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.minValue;
            ds.MaxMeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.maxValue;

            // All the limits above are assigned before any initial value is applied through its
            // Set method.
            ds.MaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.initValue;
            ds.SetMaxAmp(ds.MaxAmp);

            ds.MeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.initValue;
            ds.SetMeasuringTimes(ds.MeasuringTimes);

            ds.AddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.initValue;
            ds.SetAddAmpSpeed(ds.AddAmpSpeed);

            ds.AddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.initValue;
            ds.SetAddAmpOffset(ds.AddAmpOffset);

            ds.AddAmpTime = MEASUREMENT_CONDITION.excitationTime.initValue;
            ds.SetAddAmpTime(ds.AddAmpTime);

            // The valid* fields start out equal to the initial values from the settings file.
            this.validAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.initValue;
            this.validAddAmpOffSet = MEASUREMENT_CONDITION.offsetAmount.initValue;
            this.validAddAmpTime = MEASUREMENT_CONDITION.excitationTime.initValue;
            this.validMaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.initValue;
            this.validMeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.initValue;
        }

        /// <summary>
        /// Syncs the scale combo box from the data set. Auto scale selects entry 0; otherwise the
        /// numeric scale is written to Text. If that text selects no entry, the box falls back to
        /// entry 0 and the data set is switched to auto scale so the two agree.
        /// </summary>
        private void setAmplitudeSelectionComboBox(FrequencyResponseMeasurementDataSet cd)
        {
            ComboBox comboBox = amplitudeSelectionComboBox;

            if (cd.IsAutoScale)
            {
                comboBox.SelectedIndex = 0;
            }
            else
            {
                comboBox.Text = cd.ScaleValue.ToString();

                if (comboBox.SelectedIndex == -1)
                {
                    comboBox.SelectedIndex = 0;
                    cd.SetIsAutoScale(true);
                }
            }
        }

        /// <summary>
        /// Works like the amplitude version, but matches the box by PhaseString instead of a
        /// numeric value.
        /// </summary>
        private void setPhaseSelectionComboBox(FrequencyResponseMeasurementDataSet cd)
        {
            ComboBox comboBox = phaseSelectionComboBox;

            if (cd.IsAutoPhase)
            {
                comboBox.SelectedIndex = 0;
            }
            else
            {
                comboBox.Text = cd.PhaseString.ToString();

                if (comboBox.SelectedIndex == -1)
                {
                    comboBox.SelectedIndex = 0;
                    cd.SetIsAutoPhase(true);
                }
            }
        }

        /// <summary>
        /// Selects the first index whose color equals color, so duplicate colors resolve to the
        /// earliest one. A color that is not in the list selects entry 0.
        /// </summary>
        private void setColorComboBox(ComboBox comboBox, Color[] colorList, Color color)
        {
            for (int i = 0; i < colorList.Length; i++)
            {
                if (colorList[i] == color)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// dic maps a combo index to its value, so this is a reverse lookup. The first key, in the
        /// dictionary's enumeration order, whose value equals sel becomes the selection; no match
        /// selects 0.
        /// </summary>
        private void setIntComboBox(ComboBox comboBox, Dictionary<int, int> dic, int sel)
        {
            foreach (int key in dic.Keys)
            {
                if (dic[key] == sel)
                {
                    comboBox.SelectedIndex = key;
                    return;
                }
            }

            comboBox.SelectedIndex = 0;
        }

        #endregion

        /// <summary>
        /// The 100 stored in clockBaseTime is replaced when CreateMeasurementFrequencyComboBox
        /// recomputes it from analysisFreq. A UsbException is only logged, so analysisFreq keeps
        /// its previous value and the combo box is still built from it.
        /// </summary>
        private void getDeviceInfomation()
        {
            clockBaseTime = 100;

            try
            {
                // [Hz]
                analysisFreq = usb.ReciveAnalysisFrequency();
            }
            catch (UsbException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            this.CreateMeasurementFrequencyComboBox(this.analysisFreq);
        }

        /// <summary>
        /// 測定周波数コンボボックスを生成します。
        /// </summary>
        /// <param name="analisysFrequency">解析周波数[Hz]</param>
        private void CreateMeasurementFrequencyComboBox(int analisysFrequency)
        {
            // [μS]　  time＝1/  freq
            // 1/解析周波数 ＝ 解析周期
            this.clockBaseTime = Usb.Usb.CalculateFrequencyMinCycle(analisysFrequency);

            // The entries are base times from 5 down to 1. The combo box shows the maximum
            // measurement frequency each one gives, so the items and both dictionaries share the
            // same index.
            List<int> Frequencies = new List<int> { 5, 4, 3, 2, 1 };

            maxFrequencyDictionary.Clear();
            baseTimesDictionary.Clear();
            this.isEditing = true;
            int selectedIndex = measurementFreqSelectionComboBox.SelectedIndex;
            // With no current selection the default is index Count - 2 = 3, which is base time 2.
            if (selectedIndex < 0)
            {
                selectedIndex = Frequencies.Count - 2;
            }

            // Clearing the items drops the selection, which is why the index was captured first
            // and is reapplied after the rebuild.
            measurementFreqSelectionComboBox.Items.Clear();
            for (int i = 0; i < Frequencies.Count; i++)
            {
                int baseTime = Frequencies[i];
                baseTimesDictionary.Add(i, baseTime);
                // 最大測定周波数から生成
                int maxFrequency = Usb.Usb.CalculateMeasurementFrequency(analisysFrequency, baseTime);
                maxFrequencyDictionary.Add(i, maxFrequency);
                this.measurementFreqSelectionComboBox.Items.Add(maxFrequency);
            }
            // The one index picks ds.MaxFrequency and baseTimes from the two dictionaries, keeping
            // the box, the data set and the base time consistent. isEditing stays raised while the
            // selection changes.
            this.measurementFreqSelectionComboBox.SelectedIndex = selectedIndex;
            ds.MaxFrequency = maxFrequencyDictionary[selectedIndex];
            ds.SetMaxFrequency(ds.MaxFrequency);
            this.isEditing = false;
            this.baseTimes = baseTimesDictionary[selectedIndex];
        }
    }
}
