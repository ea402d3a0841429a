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
    }
}
