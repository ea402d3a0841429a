namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    /// <summary>
    /// エンコーダ種別（Encoder.Kind の値。画面側の EncoderKinds と同じ値）
    /// </summary>
    public enum EncoderKind : byte
    {
        PulseEncoder = 0,
        SerialINCEncoder = 1,
        SerialABSEncoder = 2,
    }
}
