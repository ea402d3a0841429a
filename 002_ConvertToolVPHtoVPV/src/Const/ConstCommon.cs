namespace ConvertTool_VPHtoVPV.Const
{
    public static class ConstCommon
    {
        public const string LogDirectry = "Log";    //Log file save directory (under the working directory)
    }
}
