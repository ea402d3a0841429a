/*
 * Fixes integer positions for two indexed lists. ConnectingMotorValues numbers the slots of the
 * selected-device list from 0 (DriverFunction) to 20 (PoleSensorOffset). DeviceParameterKeys maps
 * each motor parameter name to its parameter number.
 */
namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// 接続機器の選択内容一覧の並び（DeviceConnectService.SelectDevice が読む順）
    /// </summary>
    public enum ConnectingMotorValues
    {
        DriverFunction,
        DriverSubSeries,
        DriverSeries,
        /// <summary>サービスはこの位置をドライババージョンとして読む（空はどのバージョンにも一致）</summary>
        EncoderType,
        DriverPowerInputVoltage,
        DriverOutputCapacity,
        MainPowerType,
        MotorNo,
        MotorClassification,
        MotorSJNo,
        MotorType,
        MotorEncoder,
        EncoderResolution,
        EncoderInputDirection,
        ScaleResolution,
        ScalePitch,
        ScalePitchPerPulse,
        ScaleSetRadius,
        MotorMaxSpeed,
        PoleSensor,
        PoleSensorOffset,
        /// <summary>
        /// Declared last, so its value, 21, equals the number of slots above it. A new slot must go
        /// before it, or the list length will not count it.
        /// </summary>
        ValuesMaxCount
    }

    /// <summary>
    /// モータのパラメータ番号（GlobalVariableSet.ParameterValues.ParameterKeys と同じ値）
    /// </summary>
    public enum DeviceParameterKeys
    {
        P001 = 1,
        P002 = 2,
        P013 = 13,
        P060 = 60,
        /// <summary>
        /// Members with no value count up from the previous one, so P061 to P069 are 61 to 69, and
        /// P081 is 81.
        /// </summary>
        P061,
        P062,
        P063,
        P064,
        P065,
        P066,
        P067,
        P068,
        P069,
        P080 = 80,
        P081,
        /// <summary>モータのパラメータ配列（ServoMotor.Parameters）の大きさ、パラメータ番号 0～899</summary>
        ParameterMaxCount = 900
    }
}
