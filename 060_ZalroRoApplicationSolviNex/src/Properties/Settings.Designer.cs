using System.Configuration;

namespace ZalroRo.Application.SolviNex.Properties {

    /// <summary>
    /// The settings App() binds to ZalroRo.Common.Config.Settings: every name the screens read and write
    /// through Settings.GetValue/SetValue/ContainsName, with the type they cast to and a plain default.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string currentdirectory { get { return ((string)(this["currentdirectory"])); } set { this["currentdirectory"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentCulture { get { return ((string)(this["CurrentCulture"])); } set { this["CurrentCulture"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastUsedSoftwareVersion { get { return ((string)(this["LastUsedSoftwareVersion"])); } set { this["LastUsedSoftwareVersion"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public string AbsDataCheckValid { get { return ((string)(this["AbsDataCheckValid"])); } set { this["AbsDataCheckValid"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public string selectOrder { get { return ((string)(this["selectOrder"])); } set { this["selectOrder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceSeriesX { get { return ((string)(this["DeviceSeriesX"])); } set { this["DeviceSeriesX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceSubSeriesX { get { return ((string)(this["DeviceSubSeriesX"])); } set { this["DeviceSubSeriesX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceFunctionX { get { return ((string)(this["DeviceFunctionX"])); } set { this["DeviceFunctionX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceInputVoltageX { get { return ((string)(this["DeviceInputVoltageX"])); } set { this["DeviceInputVoltageX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceOutputCapacityX { get { return ((string)(this["DeviceOutputCapacityX"])); } set { this["DeviceOutputCapacityX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MainPowerSupplyTypeX { get { return ((string)(this["MainPowerSupplyTypeX"])); } set { this["MainPowerSupplyTypeX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MotorClassificationX { get { return ((string)(this["MotorClassificationX"])); } set { this["MotorClassificationX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MotorTypeX { get { return ((string)(this["MotorTypeX"])); } set { this["MotorTypeX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceSJNoX { get { return ((string)(this["DeviceSJNoX"])); } set { this["DeviceSJNoX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DeviceMotorNoX { get { return ((string)(this["DeviceMotorNoX"])); } set { this["DeviceMotorNoX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MotorEncoderX { get { return ((string)(this["MotorEncoderX"])); } set { this["MotorEncoderX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string EncoderResolutionX { get { return ((string)(this["EncoderResolutionX"])); } set { this["EncoderResolutionX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ScaleResolutionX { get { return ((string)(this["ScaleResolutionX"])); } set { this["ScaleResolutionX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ScalePitchX { get { return ((string)(this["ScalePitchX"])); } set { this["ScalePitchX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ScalePitchPerPulseX { get { return ((string)(this["ScalePitchPerPulseX"])); } set { this["ScalePitchPerPulseX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ScaleSetRadiusX { get { return ((string)(this["ScaleSetRadiusX"])); } set { this["ScaleSetRadiusX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MotorMaxSpeedX { get { return ((string)(this["MotorMaxSpeedX"])); } set { this["MotorMaxSpeedX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PoleSensorOffsetX { get { return ((string)(this["PoleSensorOffsetX"])); } set { this["PoleSensorOffsetX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int EncoderInputDirectionValueX { get { return ((int)(this["EncoderInputDirectionValueX"])); } set { this["EncoderInputDirectionValueX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int PoleSensorTypeValueX { get { return ((int)(this["PoleSensorTypeValueX"])); } set { this["PoleSensorTypeValueX"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public string SelectMotorEncoderMotorSelected1 { get { return ((string)(this["SelectMotorEncoderMotorSelected1"])); } set { this["SelectMotorEncoderMotorSelected1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public string SelectMotorEncoderMotorSelected2 { get { return ((string)(this["SelectMotorEncoderMotorSelected2"])); } set { this["SelectMotorEncoderMotorSelected2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public string SelectMotorEncoderMotorSelected3 { get { return ((string)(this["SelectMotorEncoderMotorSelected3"])); } set { this["SelectMotorEncoderMotorSelected3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SelectMotorEncoderEncoderSelectedNo { get { return ((int)(this["SelectMotorEncoderEncoderSelectedNo"])); } set { this["SelectMotorEncoderEncoderSelectedNo"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int MainToolBarSelectedMotorIndex { get { return ((int)(this["MainToolBarSelectedMotorIndex"])); } set { this["MainToolBarSelectedMotorIndex"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int MainToolBarSelectedEncoderIndex { get { return ((int)(this["MainToolBarSelectedEncoderIndex"])); } set { this["MainToolBarSelectedEncoderIndex"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int FBFilterSetting { get { return ((int)(this["FBFilterSetting"])); } set { this["FBFilterSetting"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IndexTableCheckC { get { return ((bool)(this["IndexTableCheckC"])); } set { this["IndexTableCheckC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool HowToUseHide { get { return ((bool)(this["HowToUseHide"])); } set { this["HowToUseHide"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DataCollectAgree { get { return ((bool)(this["DataCollectAgree"])); } set { this["DataCollectAgree"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PositioningTestOperation_IsCheckHcp { get { return ((bool)(this["PositioningTestOperation_IsCheckHcp"])); } set { this["PositioningTestOperation_IsCheckHcp"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PositioningTestOperation_OperationDirection { get { return ((string)(this["PositioningTestOperation_OperationDirection"])); } set { this["PositioningTestOperation_OperationDirection"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PositioningTestOperation_Distance { get { return ((string)(this["PositioningTestOperation_Distance"])); } set { this["PositioningTestOperation_Distance"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PositioningTestOperation_Speed { get { return ((string)(this["PositioningTestOperation_Speed"])); } set { this["PositioningTestOperation_Speed"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PositioningTestOperation_AccelerationAndDeceleration { get { return ((string)(this["PositioningTestOperation_AccelerationAndDeceleration"])); } set { this["PositioningTestOperation_AccelerationAndDeceleration"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PositioningTestOperation_StopTime { get { return ((string)(this["PositioningTestOperation_StopTime"])); } set { this["PositioningTestOperation_StopTime"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int ParameterDetailsZoomSize { get { return ((int)(this["ParameterDetailsZoomSize"])); } set { this["ParameterDetailsZoomSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int quietInterval { get { return ((int)(this["quietInterval"])); } set { this["quietInterval"] = value; } }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int rushInterval { get { return ((int)(this["rushInterval"])); } set { this["rushInterval"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumAmplitudeA { get { return ((int)(this["SpectrumAmplitudeA"])); } set { this["SpectrumAmplitudeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineColorA { get { return ((int)(this["SpectrumLineColorA"])); } set { this["SpectrumLineColorA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphAreaColorA { get { return ((int)(this["SpectrumGraphAreaColorA"])); } set { this["SpectrumGraphAreaColorA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineTypeA { get { return ((int)(this["SpectrumLineTypeA"])); } set { this["SpectrumLineTypeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphTypeA { get { return ((int)(this["SpectrumGraphTypeA"])); } set { this["SpectrumGraphTypeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumMesurementA { get { return ((int)(this["SpectrumMesurementA"])); } set { this["SpectrumMesurementA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int FreqSpectrumA { get { return ((int)(this["FreqSpectrumA"])); } set { this["FreqSpectrumA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumAmplitudeB { get { return ((int)(this["SpectrumAmplitudeB"])); } set { this["SpectrumAmplitudeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineColorB { get { return ((int)(this["SpectrumLineColorB"])); } set { this["SpectrumLineColorB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphAreaColorB { get { return ((int)(this["SpectrumGraphAreaColorB"])); } set { this["SpectrumGraphAreaColorB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineTypeB { get { return ((int)(this["SpectrumLineTypeB"])); } set { this["SpectrumLineTypeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphTypeB { get { return ((int)(this["SpectrumGraphTypeB"])); } set { this["SpectrumGraphTypeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumMesurementB { get { return ((int)(this["SpectrumMesurementB"])); } set { this["SpectrumMesurementB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int FreqSpectrumB { get { return ((int)(this["FreqSpectrumB"])); } set { this["FreqSpectrumB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumAmplitudeC { get { return ((int)(this["SpectrumAmplitudeC"])); } set { this["SpectrumAmplitudeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineColorC { get { return ((int)(this["SpectrumLineColorC"])); } set { this["SpectrumLineColorC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphAreaColorC { get { return ((int)(this["SpectrumGraphAreaColorC"])); } set { this["SpectrumGraphAreaColorC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumLineTypeC { get { return ((int)(this["SpectrumLineTypeC"])); } set { this["SpectrumLineTypeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumGraphTypeC { get { return ((int)(this["SpectrumGraphTypeC"])); } set { this["SpectrumGraphTypeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumMesurementC { get { return ((int)(this["SpectrumMesurementC"])); } set { this["SpectrumMesurementC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int FreqSpectrumC { get { return ((int)(this["FreqSpectrumC"])); } set { this["FreqSpectrumC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseAmplitudeA { get { return ((int)(this["SpectrumResponseAmplitudeA"])); } set { this["SpectrumResponseAmplitudeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponsePhaseA { get { return ((int)(this["SpectrumResponsePhaseA"])); } set { this["SpectrumResponsePhaseA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineColorA { get { return ((int)(this["SpectrumResponseLineColorA"])); } set { this["SpectrumResponseLineColorA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphAreaColorA { get { return ((int)(this["SpectrumResponseGraphAreaColorA"])); } set { this["SpectrumResponseGraphAreaColorA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineTypeA { get { return ((int)(this["SpectrumResponseLineTypeA"])); } set { this["SpectrumResponseLineTypeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphTypeA { get { return ((int)(this["SpectrumResponseGraphTypeA"])); } set { this["SpectrumResponseGraphTypeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseFreqSpectrumA { get { return ((int)(this["SpectrumResponseFreqSpectrumA"])); } set { this["SpectrumResponseFreqSpectrumA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseSpeedInstructionA { get { return ((string)(this["SpectrumResponseSpeedInstructionA"])); } set { this["SpectrumResponseSpeedInstructionA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseOffsetA { get { return ((string)(this["SpectrumResponseOffsetA"])); } set { this["SpectrumResponseOffsetA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseExcitationTimeA { get { return ((string)(this["SpectrumResponseExcitationTimeA"])); } set { this["SpectrumResponseExcitationTimeA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponsePermissibleMaxSwingA { get { return ((string)(this["SpectrumResponsePermissibleMaxSwingA"])); } set { this["SpectrumResponsePermissibleMaxSwingA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseMsurementCountA { get { return ((string)(this["SpectrumResponseMsurementCountA"])); } set { this["SpectrumResponseMsurementCountA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseAmplitudeB { get { return ((int)(this["SpectrumResponseAmplitudeB"])); } set { this["SpectrumResponseAmplitudeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponsePhaseB { get { return ((int)(this["SpectrumResponsePhaseB"])); } set { this["SpectrumResponsePhaseB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineColorB { get { return ((int)(this["SpectrumResponseLineColorB"])); } set { this["SpectrumResponseLineColorB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphAreaColorB { get { return ((int)(this["SpectrumResponseGraphAreaColorB"])); } set { this["SpectrumResponseGraphAreaColorB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineTypeB { get { return ((int)(this["SpectrumResponseLineTypeB"])); } set { this["SpectrumResponseLineTypeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphTypeB { get { return ((int)(this["SpectrumResponseGraphTypeB"])); } set { this["SpectrumResponseGraphTypeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseFreqSpectrumB { get { return ((int)(this["SpectrumResponseFreqSpectrumB"])); } set { this["SpectrumResponseFreqSpectrumB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseSpeedInstructionB { get { return ((string)(this["SpectrumResponseSpeedInstructionB"])); } set { this["SpectrumResponseSpeedInstructionB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseOffsetB { get { return ((string)(this["SpectrumResponseOffsetB"])); } set { this["SpectrumResponseOffsetB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseExcitationTimeB { get { return ((string)(this["SpectrumResponseExcitationTimeB"])); } set { this["SpectrumResponseExcitationTimeB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponsePermissibleMaxSwingB { get { return ((string)(this["SpectrumResponsePermissibleMaxSwingB"])); } set { this["SpectrumResponsePermissibleMaxSwingB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseMsurementCountB { get { return ((string)(this["SpectrumResponseMsurementCountB"])); } set { this["SpectrumResponseMsurementCountB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseAmplitudeC { get { return ((int)(this["SpectrumResponseAmplitudeC"])); } set { this["SpectrumResponseAmplitudeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponsePhaseC { get { return ((int)(this["SpectrumResponsePhaseC"])); } set { this["SpectrumResponsePhaseC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineColorC { get { return ((int)(this["SpectrumResponseLineColorC"])); } set { this["SpectrumResponseLineColorC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphAreaColorC { get { return ((int)(this["SpectrumResponseGraphAreaColorC"])); } set { this["SpectrumResponseGraphAreaColorC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseLineTypeC { get { return ((int)(this["SpectrumResponseLineTypeC"])); } set { this["SpectrumResponseLineTypeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseGraphTypeC { get { return ((int)(this["SpectrumResponseGraphTypeC"])); } set { this["SpectrumResponseGraphTypeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpectrumResponseFreqSpectrumC { get { return ((int)(this["SpectrumResponseFreqSpectrumC"])); } set { this["SpectrumResponseFreqSpectrumC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseSpeedInstructionC { get { return ((string)(this["SpectrumResponseSpeedInstructionC"])); } set { this["SpectrumResponseSpeedInstructionC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseOffsetC { get { return ((string)(this["SpectrumResponseOffsetC"])); } set { this["SpectrumResponseOffsetC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseExcitationTimeC { get { return ((string)(this["SpectrumResponseExcitationTimeC"])); } set { this["SpectrumResponseExcitationTimeC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponsePermissibleMaxSwingC { get { return ((string)(this["SpectrumResponsePermissibleMaxSwingC"])); } set { this["SpectrumResponsePermissibleMaxSwingC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SpectrumResponseMsurementCountC { get { return ((string)(this["SpectrumResponseMsurementCountC"])); } set { this["SpectrumResponseMsurementCountC"] = value; } }
    }
}
