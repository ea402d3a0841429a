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
        /// <summary>バイト型</summary>
        ByteValue,
        // ワード（2 バイト）型とロング（倍長、32 ビット）型の呼び名
        WORD = Word, Address2 = Word, DWord = Long, LongWordSigned = Long, INT = Long, U32 = Long,
    }
}
