namespace ZalroRo.Service.Common
{
    /// <summary>
    /// 再起動・モード切替でデバイスに書き込む値
    /// </summary>
    public enum DeviceValueRestartModes
    {
        /// <summary>再起動</summary>
        Restart = -2,

        /// <summary>再起動前の停止（自己診断モード）</summary>
        HoldState = -1,

        /// <summary>通常運転（シミュレーション状態 0）</summary>
        NomalRun = 0,

        /// <summary>シミュレーションモード（シミュレーション状態 1）</summary>
        SimMode = 1,

        /// <summary>通信モード</summary>
        ChangeController = 4,

        /// <summary>切替後の機能モード（通信モード）</summary>
        MaintenanceMode_PassWord = 4,

        /// <summary>メンテナンスモード</summary>
        MaintenanceMode_Control = 5,
    }
}
