namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// 変換器の静的デリゲートで利用するs16を表示用の文字列に変換するデリゲート
    /// </summary>
    public delegate string DeviceValueToCsvValue(short deviceValue);
}
