namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// データ反映状態
    /// </summary>
    public enum DataReflectStatus
    {
        /// <summary>
        /// 反映ずみ
        /// </summary>
        Relected,
        /// <summary>
        /// 未反映:パラメータ不備
        /// </summary>
        ParameterUnreflected,
        /// <summary>
        /// 未反映:APCデータ不備
        /// </summary>
        APCDataUnreflected
    }
}
