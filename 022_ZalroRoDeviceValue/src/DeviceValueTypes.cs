namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// デバイス値データ型
    /// </summary>
    public enum DeviceValueTypes
    {
        /// <summary>ビット型</summary>
        Bit,
        /// <summary>ワード型</summary>
        Word,
        /// <summary>ロング（倍長）型</summary>
        Long,
        // Names 041 Device/DeviceStatus and SelectMenuWindow use for the long (two-word) type
        DWord = Long, LongWordSigned = Long,
        WORD = Word, INT = Long, U32 = Long,
    }
}
