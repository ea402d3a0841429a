namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// data_typeで定義されるグループの値を定義します。
    /// </summary>
    public enum GroupTypes
    {
        /// <summary>
        /// ステータス
        /// </summary>
        Status = 0,

        /// <summary>
        /// 警報
        /// </summary>
        Alarm = 1,

        /// <summary>
        /// デバイス
        /// </summary>
        Device = 2,

        /// <summary>
        /// エンコーダー
        /// </summary>
        Encoder = 3,

        /// <summary>
        /// モーター
        /// </summary>
        Motor = 4,
        SYSTEM = 5,
        USER_CUSTOM = 6,
        // The operation status group
        OperationStatus = Status,
        DeviceStatus = Device, AlarmWarning = Alarm, ALARMMESG = Alarm, EncoderStatus = Encoder, MotorStatus = Motor,
    }

    /// <summary>
    /// data_typeで定義される表示形式を定義します。
    /// </summary>
    public enum FormatTypes
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// エラー
        /// </summary>
        Error = 1,

        /// <summary>
        /// データ
        /// </summary>
        Data = 2,

        /// <summary>
        /// 符合無し
        /// </summary>
        Unsigned = 3,

        /// <summary>
        /// ASCII
        /// </summary>
        ASCII = 4,

        /// <summary>
        /// 符号有り
        /// </summary>
        // Alarm/warning items, decimal (normal), hex (unsigned), code execution (signed, shown as decimal)
        AlarmWarning = Error, Decimal = Normal, Hex = Unsigned, CodeExecution = Signed,
        Signed = 5,
    }

    /// <summary>
    /// data_typeで定義される変換形式を定義します。
    /// </summary>
    public enum ConvertTypes
    {
        /// <summary>
        /// Default
        /// </summary>
        Default = 0,

        /// <summary>
        /// 1文字 
        /// </summary>
        OneDigit = 1,

        /// <summary>
        /// 下位8bit
        /// </summary>
        Lower8bit = 2,

        /// <summary>
        /// 上位8bit
        /// </summary>
        // Last digit, low byte, high byte
        RotationSpeed = OneDigit, SmallByteValueData = Lower8bit, LargeByteValueData = Upper8bit,
        Upper8bit = 3,
    }

    /// <summary>
    /// data_typeで定義されるアラーム番号の形式を定義します。
    /// </summary>
    public enum AlarmNoFormats
    {
        /// <summary>
        /// 10進
        /// </summary>
        Decimal = 0,

        /// <summary>
        /// 16進
        /// </summary>
        Hexadecimal = 1,
    }

    /// <summary>
    /// data_typeで定義されるアスキーで読んだデータを数値に変換する際の基数を定義します。
    /// </summary>
    public enum ASCIIBaseTypes
    {
        /// <summary>
        /// 10進
        /// </summary>
        Decimal = 0,

        /// <summary>
        /// 16進
        /// </summary>
        // Hexadecimal
        Hex = Hexadecimal,
        Hexadecimal = 1,
    }
}
