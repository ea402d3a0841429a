namespace ConvertTool_VPHtoVPV.Utility
{
    public static class UtilityGeneral
    {
        /// <summary>
        /// 小数部を指定桁数まで0埋めした数値文字列を返す（"12", "5", 3 → "12.500"）
        /// </summary>
        public static string ZeroPad(string integerPart, string decimalPart, int digit)
        {
            return integerPart + "." + decimalPart.PadRight(digit, '0');
        }
    }
}
