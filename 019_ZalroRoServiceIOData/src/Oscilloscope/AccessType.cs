/*
 * Access type names kept as string constants, for comparing with this namespace's
 * Channel.AccessType.
 */
namespace ZalroRo.Service.IOData.Oscilloscope
{
    /// <summary>
    /// アクセスタイプ
    /// </summary>
    public static class AccessType
    {
        public const string NORMAL = "Normal";

        public const string BIT = "Bit";

        public const string WORD = "Word";

        public const string LONG = "Long";
    }
}
