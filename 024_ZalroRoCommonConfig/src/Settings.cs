/*
 * Provides process-wide, string-keyed access to one injected ApplicationSettingsBase object. The
 * many public constants are the property names that callers pass as keys. Initialize must run once
 * with a non-null settings object before any other method, because every other method dereferences
 * the shared static field. GetValue and ContainsName find a key by scanning the property list.
 * SetValue writes a value only when its runtime type matches the stored value's type, and it can
 * persist the change at once through Save, which logs configuration failures instead of rethrowing
 * them.
 */
using System;
using System.Configuration;
using ZalroRo.Common.Utility;

namespace ZalroRo.Common.Config
{
    public class Settings
    {
        /// <summary>
        /// Event id handed to Logger.ErrorException when Save catches a ConfigurationException.
        /// </summary>
        private const int LOG_EVENT_ID = 311;

        /// <summary>
        /// Each constant's string value, not its C# name, is the key. GetValue and ContainsName
        /// compare it with the property name using case-sensitive string equality, so this
        /// lower-case key matches only a property spelled exactly "currentdirectory".
        /// </summary>
        public const string CURRENT_DIRECTORY = "currentdirectory";
        /// <summary>
        /// The trailing "X" is part of the key text and must also appear in the settings property
        /// name for a lookup to succeed.
        /// </summary>
        public const string DEVICE_SERIES_APPCONFIG = "DeviceSeriesX";
        public const string DEVICE_SUB_SERIES_APPCONFIG = "DeviceSubSeriesX";
        public const string DEVICE_FUNCTION_APPCONFIG = "DeviceFunctionX";
        public const string DEVICE_LATEST_VER_APPCONFIG = "DeviceLatestVersionCheckX";
        public const string DEVICE_INPUTVOLTAGE_APPCONFIG = "DeviceInputVoltageX";
        public const string DEVICE_OUTPUTCAPA_APPCONFIG = "DeviceOutputCapacityX";
        public const string MAIN_POWER_SUPPLY_TYPE = "MainPowerSupplyTypeX";
        public const string MOTOR_CLASSIFICATION_APPCONFIG = "MotorClassificationX";
        public const string MOTOR_ENCODER_RESOLUTION_APPCONFIG = "EncoderResolutionX";
        public const string ENCODER_INPUT_DIRECTION_VALUE_APPCONFIG = "EncoderInputDirectionValueX";
        public const string POLE_SENSOR_TYPE_APPCONFIG = "PoleSensorTypeValueX";
        public const string MOTOR_ENCODER_APPCONFIG = "MotorEncoderX";
        public const string MOTOR_TYPE_APPCONFIG = "MotorTypeX";
        public const string DEVICE_SJNO_APPCONFIG = "DeviceSJNoX";
        public const string DEVICE_MOTORNO_APPCONFIG = "DeviceMotorNoX";
        public const string SCALE_RESOLUTION_APPCONFIG = "ScaleResolutionX";
        public const string SCALE_PITCH_APPCONFIG = "ScalePitchX";
        public const string SCALE_PITCH_PER_PULSE_APPCONFIG = "ScalePitchPerPulseX";
        public const string SCALE_SET_RADIUS_APPCONFIG = "ScaleSetRadiusX";
        public const string MOTOR_MAX_SPEED = "MotorMaxSpeedX";
        public const string POLE_SENSOR_OFFSET = "PoleSensorOffsetX";
        public const string SELECTDEVICE_MOTOR_MODE_MODEL = "SelectDeviceMotorModeModel";
        public const string DEVICE_OPTION_APPCONFIG = "DeviceOption";
        public const string PARAMETER_DETAILS_ZOOM_SIZE = "ParameterDetailsZoomSize";

        //波形优化 Add BEGIN 2013-10-04
        public const string CH1_VALID_C = "OscilloCH1ValidC";
        /// <summary>
        /// The keys for CH1 through CH4 use the same nine suffixes and differ only in the channel
        /// digit.
        /// </summary>
        public const string CH1_ITEM_NO_C = "OscilloCH1ItemNoC";
        public const string CH1_MAX_VALUE_C = "OscilloCH1MaxValueC";
        public const string CH1_DEVICE_TYPE_C = "OscilloCH1DeviceTypeC";
        public const string CH1_DEVICE_NO_C = "OscilloCH1DeviceNoC";
        public const string CH1_SCALE_VALUE_C = "OscilloCH1ScaleValueC";
        public const string CH1_OFFSET_VALUE_C = "OscilloCH1OffsetValueC";
        public const string CH1_LINE_COLOR_C = "OscilloCH1LineColorC";
        public const string CH1_ORIGINAL_UNIT_C = "OscilloCH1OriginalUnitC";
        public const string CH2_VALID_C = "OscilloCH2ValidC";
        public const string CH2_ITEM_NO_C = "OscilloCH2ItemNoC";
        public const string CH2_MAX_VALUE_C = "OscilloCH2MaxValueC";
        public const string CH2_DEVICE_TYPE_C = "OscilloCH2DeviceTypeC";
        public const string CH2_DEVICE_NO_C = "OscilloCH2DeviceNoC";
        public const string CH2_SCALE_VALUE_C = "OscilloCH2ScaleValueC";
        public const string CH2_OFFSET_VALUE_C = "OscilloCH2OffsetValueC";
        public const string CH2_LINE_COLOR_C = "OscilloCH2LineColorC";
        public const string CH2_ORIGINAL_UNIT_C = "OscilloCH2OriginalUnitC";
        public const string CH3_VALID_C = "OscilloCH3ValidC";
        public const string CH3_ITEM_NO_C = "OscilloCH3ItemNoC";
        public const string CH3_MAX_VALUE_C = "OscilloCH3MaxValueC";
        public const string CH3_DEVICE_TYPE_C = "OscilloCH3DeviceTypeC";
        public const string CH3_DEVICE_NO_C = "OscilloCH3DeviceNoC";
        public const string CH3_SCALE_VALUE_C = "OscilloCH3ScaleValueC";
        public const string CH3_OFFSET_VALUE_C = "OscilloCH3OffsetValueC";
        public const string CH3_LINE_COLOR_C = "OscilloCH3LineColorC";
        public const string CH3_ORIGINAL_UNIT_C = "OscilloCH3OriginalUnitC";
        public const string CH4_VALID_C = "OscilloCH4ValidC";
        public const string CH4_ITEM_NO_C = "OscilloCH4ItemNoC";
        public const string CH4_MAX_VALUE_C = "OscilloCH4MaxValueC";
        public const string CH4_DEVICE_TYPE_C = "OscilloCH4DeviceTypeC";
        public const string CH4_DEVICE_NO_C = "OscilloCH4DeviceNoC";
        public const string CH4_SCALE_VALUE_C = "OscilloCH4ScaleValueC";
        public const string CH4_OFFSET_VALUE_C = "OscilloCH4OffsetValueC";
        public const string CH4_LINE_COLOR_C = "OscilloCH4LineColorC";
        public const string CH4_ORIGINAL_UNIT_C = "OscilloCH4OriginalUnitC";
        /// <summary>
        /// These oscilloscope keys are not tied to a channel, so there is one of each rather than
        /// four.
        /// </summary>
        public const string DRAWING_ORDER_C = "OscilloDrawingOrderC";
        public const string DATA_RESOLVE_C = "OscilloDataResolveC";
        public const string TIME_MESUREMENT_C = "OscilloTimeMesurementC";
        public const string CURSOR_A_COLOR_C = "OscilloCursorAColorC";
        public const string CURSOR_B_COLOR_C = "OscilloCursorBColorC";
        public const string TRIGGER_THRESHOLD_COLOR_C = "OscilloTriggerThresholdColorC";
        public const string TIME_SPAN_C = "OscilloTimeSpanC";
        public const string TRIGGER_VALID_C = "OscilloTriggerValidC";
        public const string TRIGGER_CH_C = "OscilloTriggerCHC";
        public const string TRIGGER_THRESHOLD_C = "OscilloTriggerThresholdC";
        public const string TRIGGER_DELAY_TIME_C = "OscilloTriggerDelayTimeC";
        public const string TRIGGER_SWITCH_C = "OscilloTriggerSwitchC";

        /// <summary>
        /// Groups A, B and C each have the same seven keys. The FREQUECY_SPECTRUM_* constants look
        /// up "FreqSpectrum*", so searching for the constant's wording will not find the stored
        /// name.
        /// </summary>
        public const string SPECTRUM_AMPLITUDE_A = "SpectrumAmplitudeA";
        public const string SPECTRUM_LINE_COLOR_A = "SpectrumLineColorA";
        public const string SPECTRUM_GRAPH_AREA_COLOR_A = "SpectrumGraphAreaColorA";
        public const string SPECTRUM_LINE_TYPE_A = "SpectrumLineTypeA";
        public const string SPECTRUM_GRAPH_TYPE_A = "SpectrumGraphTypeA";
        public const string SPECTRUM_MESUREMENT_A = "SpectrumMesurementA";
        public const string FREQUECY_SPECTRUM_A = "FreqSpectrumA";
        public const string SPECTRUM_AMPLITUDE_B = "SpectrumAmplitudeB";
        public const string SPECTRUM_LINE_COLOR_B = "SpectrumLineColorB";
        public const string SPECTRUM_GRAPH_AREA_COLOR_B = "SpectrumGraphAreaColorB";
        public const string SPECTRUM_LINE_TYPE_B = "SpectrumLineTypeB";
        public const string SPECTRUM_GRAPH_TYPE_B = "SpectrumGraphTypeB";
        public const string SPECTRUM_MESUREMENT_B = "SpectrumMesurementB";
        public const string FREQUECY_SPECTRUM_B = "FreqSpectrumB";
        public const string SPECTRUM_AMPLITUDE_C = "SpectrumAmplitudeC";
        public const string SPECTRUM_LINE_COLOR_C = "SpectrumLineColorC";
        public const string SPECTRUM_GRAPH_AREA_COLOR_C = "SpectrumGraphAreaColorC";
        public const string SPECTRUM_LINE_TYPE_C = "SpectrumLineTypeC";
        public const string SPECTRUM_GRAPH_TYPE_C = "SpectrumGraphTypeC";
        public const string SPECTRUM_MESUREMENT_C = "SpectrumMesurementC";
        public const string FREQUECY_SPECTRUM_C = "FreqSpectrumC";
        /// <summary>
        /// Groups A, B and C each hold twelve keys. The MESUREMENT_COUNT constants resolve to names
        /// spelled "Msurement", for example SpectrumResponseMsurementCountA, and that exact
        /// spelling is what must exist in the settings.
        /// </summary>
        public const string SPECTRUM_RESPONSE_AMPLITUDE_A = "SpectrumResponseAmplitudeA";
        public const string SPECTRUM_RESPONSE_PHASE_A = "SpectrumResponsePhaseA";
        public const string SPECTRUM_RESPONSE_LINE_COLOR_A = "SpectrumResponseLineColorA";
        public const string SPECTRUM_RESPONSE_GRAPH_AREA_COLOR_A = "SpectrumResponseGraphAreaColorA";
        public const string SPECTRUM_RESPONSE_LINE_TYPE_A = "SpectrumResponseLineTypeA";
        public const string SPECTRUM_RESPONSE_GRAPH_TYPE_A = "SpectrumResponseGraphTypeA";
        public const string SPECTRUM_RESPONSE_FREQ_SPECTRUM_A = "SpectrumResponseFreqSpectrumA";
        public const string SPECTRUM_RESPONSE_SPEED_INSTRUCTION_A = "SpectrumResponseSpeedInstructionA";
        public const string SPECTRUM_RESPONSE_OFFSET_A = "SpectrumResponseOffsetA";
        public const string SPECTRUM_RESPONSE_EXCITATION_TIME_A = "SpectrumResponseExcitationTimeA";
        public const string SPECTRUM_RESPONSE_PERMISSIBLE_MAX_SWING_A = "SpectrumResponsePermissibleMaxSwingA";
        public const string SPECTRUM_RESPONSE_MESUREMENT_COUNT_A = "SpectrumResponseMsurementCountA";
        public const string SPECTRUM_RESPONSE_AMPLITUDE_B = "SpectrumResponseAmplitudeB";
        public const string SPECTRUM_RESPONSE_PHASE_B = "SpectrumResponsePhaseB";
        public const string SPECTRUM_RESPONSE_LINE_COLOR_B = "SpectrumResponseLineColorB";
        public const string SPECTRUM_RESPONSE_GRAPH_AREA_COLOR_B = "SpectrumResponseGraphAreaColorB";
        public const string SPECTRUM_RESPONSE_LINE_TYPE_B = "SpectrumResponseLineTypeB";
        public const string SPECTRUM_RESPONSE_GRAPH_TYPE_B = "SpectrumResponseGraphTypeB";
        public const string SPECTRUM_RESPONSE_FREQ_SPECTRUM_B = "SpectrumResponseFreqSpectrumB";
        public const string SPECTRUM_RESPONSE_SPEED_INSTRUCTION_B = "SpectrumResponseSpeedInstructionB";
        public const string SPECTRUM_RESPONSE_OFFSET_B = "SpectrumResponseOffsetB";
        public const string SPECTRUM_RESPONSE_EXCITATION_TIME_B = "SpectrumResponseExcitationTimeB";
        public const string SPECTRUM_RESPONSE_PERMISSIBLE_MAX_SWING_B = "SpectrumResponsePermissibleMaxSwingB";
        public const string SPECTRUM_RESPONSE_MESUREMENT_COUNT_B = "SpectrumResponseMsurementCountB";
        public const string SPECTRUM_RESPONSE_AMPLITUDE_C = "SpectrumResponseAmplitudeC";
        public const string SPECTRUM_RESPONSE_PHASE_C = "SpectrumResponsePhaseC";
        public const string SPECTRUM_RESPONSE_LINE_COLOR_C = "SpectrumResponseLineColorC";
        public const string SPECTRUM_RESPONSE_GRAPH_AREA_COLOR_C = "SpectrumResponseGraphAreaColorC";
        public const string SPECTRUM_RESPONSE_LINE_TYPE_C = "SpectrumResponseLineTypeC";
        public const string SPECTRUM_RESPONSE_GRAPH_TYPE_C = "SpectrumResponseGraphTypeC";
        public const string SPECTRUM_RESPONSE_FREQ_SPECTRUM_C = "SpectrumResponseFreqSpectrumC";
        public const string SPECTRUM_RESPONSE_SPEED_INSTRUCTION_C = "SpectrumResponseSpeedInstructionC";
        public const string SPECTRUM_RESPONSE_OFFSET_C = "SpectrumResponseOffsetC";
        public const string SPECTRUM_RESPONSE_EXCITATION_TIME_C = "SpectrumResponseExcitationTimeC";
        public const string SPECTRUM_RESPONSE_PERMISSIBLE_MAX_SWING_C = "SpectrumResponsePermissibleMaxSwingC";
        public const string SPECTRUM_RESPONSE_MESUREMENT_COUNT_C = "SpectrumResponseMsurementCountC";

        /// <summary>
        /// Only groups A and C are defined here, with no B. The LIVEL constants look up names
        /// containing "Level".
        /// </summary>
        public const string AUTO_NOTCH_LOW_LIMIT_FREQ_A = "AutoNotchLowLimitFreqA";
        public const string AUTO_NOTCH_INITIAL_BAND_A = "AutoNotchInitialBandA";
        public const string AUTO_NOTCH_LOW_LIMIT_LIVEL_A = "AutoNotchLowLimitLevelA";
        public const string AUTO_NOTCH_LOW_LIMIT_FREQ_C = "AutoNotchLowLimitFreqC";
        public const string AUTO_NOTCH_INITIAL_BAND_C = "AutoNotchInitialBandC";
        public const string AUTO_NOTCH_LOW_LIMIT_LIVEL_C = "AutoNotchLowLimitLevelC";
        
        public const string FB_FILTER_SETTING = "FBFilterSetting";
        //波形優化 Add END 2013-10-04

        public const string CURRENT_CULTURE = "CurrentCulture";
        public const string REBOOT_CULTURE = "RebootCulture";

        /// <summary>
        /// There are three motor-selection keys and two encoder-selection keys. The numeric suffix
        /// belongs to the key text.
        /// </summary>
        public const string MOTOR_SELECTED_1 = "SelectMotorEncoderMotorSelected1";
        public const string MOTOR_SELECTED_2 = "SelectMotorEncoderMotorSelected2";
        public const string MOTOR_SELECTED_3 = "SelectMotorEncoderMotorSelected3";
        public const string ENCODER_SELECTED_1 = "SelectMotorEncoderEncoderSelected1";
        public const string ENCODER_SELECTED_2 = "SelectMotorEncoderEncoderSelected2";

        public const string ABS_DATA_CHECK_VALID = "AbsDataCheckValid";
        public const string INDEX_TABLE = "IndexTableCheckC";

        /// <summary>
        /// This field is shared by all static methods. It stays null until Initialize stores a
        /// settings object, and after that it is never replaced.
        /// </summary>
        private static ApplicationSettingsBase settings_;

        /// <summary>
        /// Accepts the settings object only while the field is null. A second call throws, even
        /// when it passes the same object. Passing null leaves the field null, so a later call can
        /// still succeed.
        /// </summary>
        public static void Initialize(ApplicationSettingsBase settings)
        {
            if (settings_ == null)
            {
                settings_ = settings;
            }
            else
            {
                // A plain Exception is thrown, so callers cannot catch this case by a more
                // specific type.
                throw (new Exception("ZalroRo.Common.Config.Setting is already initialized."));
            }
        }


        /// <summary>
        /// Walks every defined property and compares names, so each call is linear in the number of
        /// properties. It returns null for an unknown key, but also when a known property's current
        /// value is null. Use ContainsName to tell these two cases apart. Calling this before
        /// Initialize fails on the null field.
        /// </summary>
        public static object GetValue(string key)
        {
            foreach (SettingsProperty prop in settings_.Properties)
            {
                if (prop.Name == key)
                {
                    // Reads through the indexer only after the name is confirmed to exist, so an
                    // unknown key returns null instead of reaching the indexer.
                    return settings_[key];
                }
            }

            return null;
        }
        

        /// <summary>
        /// Unlike GetValue, this method does not check the name first; it reads settings_[key]
        /// directly. The types must match exactly, so a derived type is rejected. For example, if
        /// the stored value is the int 5, passing 5L (a long) throws. A null value, or a null
        /// stored value, fails on GetType(). On success the method returns true; it never returns
        /// false.
        /// </summary>
        public static bool SetValue(string key, object value, bool savaFlg = false)
        {
            if (settings_[key].GetType() == value.GetType())
            {
                settings_[key] = value;
                // The new value is assigned before it is saved, so if Save fails, the in-memory
                // setting keeps the new value.
                if (savaFlg)
                {
                    Save();
                }
                return true;
            }
            else
            {
                // The message names the expected runtime type, taken from the value currently
                // stored under the key.
                throw (new Exception("value must be type of \"" + settings_[key].GetType().ToString() + "\""));
            }
        }


        /// <summary>
        /// Uses the same scan as GetValue but returns only whether the name exists. This lets
        /// callers tell a missing key from a key whose value is null. Calling it before Initialize
        /// fails on the null field.
        /// </summary>
        public static bool ContainsName(string name)
        {
            foreach (SettingsProperty prop in settings_.Properties)
            {
                if (prop.Name == name)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Writes the settings through ApplicationSettingsBase.Save.
        /// </summary>
        public static void Save()
        {
            try
            {
                settings_.Save();
            }
            catch (ConfigurationException e)
            {
                Logger.ErrorException(LOG_EVENT_ID, e);
            }
        }
    }
}
