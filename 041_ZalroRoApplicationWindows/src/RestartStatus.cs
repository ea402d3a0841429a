namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 再起動ステータスを表します。
    /// <remarks>再起動要否の優先順位の高い順に並んでいます。</remarks>
    /// </summary>
    public enum RestartStatus
    {
        /// <summary>
        /// 再起動不要
        /// </summary>
        Unnecessary = 0,
        No = Unnecessary,

        /// <summary>
        /// 再起動必要（通常モードへの切り替えのため）
        /// </summary>
        /// <remarks>パラメータDB反映よりも優先されます。</remarks>
        ForSwitchNormalMode = 1,

        /// <summary>
        /// 再起動必要上書きの反映のため
        /// </summary>
        ForReflectParameter = 2,

        /// <summary>
        /// APCデータの反映のため（制限：FW_M）
        /// </summary>
        ForReflectAPCData = 3
    }
}
