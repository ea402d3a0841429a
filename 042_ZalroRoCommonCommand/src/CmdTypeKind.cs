namespace ZalroRo.Common.Command
{
    /// <summary>
    /// Command types of CommandExec; only values between NONE and MAX are run
    /// </summary>
    public enum CmdTypeKind
    {
        NONE,
        SET_CONTENTS_INFO,
        SET_LOG_PV_ACQUISITION,
        MAX
    }
}
