namespace ZalroRo.Application.Data.Const
{
    /// <summary>
    /// 機器アドレスエリア定義クラス
    /// </summary>
    public static class DeviceArea
    {
        public enum DeviceSizes
        {
            None = -1,
            Word = 0,
            Long = 1,
            Bit = 2,
        }

        /// <summary>
        /// 設定単位(現在値)を格納するデバイスのアドレス.
        /// </summary>
        public const string CURRENT_UNIT_ADDRESS = "D0946";
        /// <summary>
        /// 設定単位(現在値)の桁数
        /// </summary>
        public const int CURRENT_SETTING_UNIT_DIGIT = 2;
        /// <summary>
        /// 設定単位(現在値)の桁数
        /// </summary>
        public const int CURRENT_COMMAND_UNIT_DIGIT = 3;

        /// <summary>
        /// 設定単位(プログラム操作情報)を格納するデバイスのアドレス.
        /// </summary>
        public const string PROGRAM_DATAS_UNIT_ADDRESS = "R7514";
        /// <summary>
        /// 設定単位(プログラム操作情報)の桁数
        /// </summary>
        public const int PROGRAM_DATAS_SETTING_UNIT_DIGIT = 2;
        /// <summary>
        /// 設定単位(プログラム操作情報)の桁数
        /// </summary>
        public const int PROGRAM_DATAS_COMMAND_UNIT_DIGIT = 3;

        /// <summary>
        /// 設定単位(間接データ操作情報)を格納するデバイスのアドレス.
        /// </summary>
        public const string INDIRECT_DATAS_UNIT_ADDRESS = "R7516";
        /// <summary>
        /// 設定単位(間接データ)の桁数
        /// </summary>
        public const int INDIRECT_DATAS_SETTING_UNIT_DIGIT = 2;
        /// <summary>
        /// 設定単位(間接データ)の桁数
        /// </summary>
        public const int INDIRECT_DATAS_COMMAND_UNIT_DIGIT = 3;

        /// <summary>
        /// FBフィルタ設定（モータロム）デバイス番号　※定義が存在しない機種も有り
        /// </summary>
        public const int FB_ROM_DEVICE_NO = 7518;

        /// <summary>
        /// FBフィルタ設定（モータラム）デバイス番号　※定義が存在しない機種も有り
        /// </summary>
        public const int FB_RAM_DEVICE_NO = 978;

        /// <summary>
        /// エンコーダタイプの読込に使用するアドレスのデバイス番号
        /// </summary>
        public const int ENC_TYPE_DEVICE_NO = 120;

        /// <summary>
        /// 絶対値位置補正D0208のデバイス番号
        /// </summary>
        public const int ABS_POS_COR_DEVICE_NO = 208;

        /// <summary>
        /// 絶対値位置補正のデバイス
        /// </summary>
        public const string ABS_POS_COR_DEVICE = "R0208";

        /// <summary>
        /// エンコダタイプ(S2アブソ)値
        /// </summary>
        public const int ENC_TYPE_S_ABS2 = 10;

        /// <summary>
        /// エンコダタイプ(S3アブソ)値
        /// </summary>
        public const int ENC_TYPE_S_ABS3 = 13;

        /// <summary>
        /// エンコダタイプ(S4アブソ)値
        /// </summary>
        public const int ENC_TYPE_S_ABS4 = 18;

        /// <summary>
        /// カード側の絶対値位置調整の場合，絶対位置Vpの絶対値位置整定範囲に使用する．
        /// </summary>
        public const int ABS_POS_VPH_DEVICE_NO = 442;

        /// <summary>
        /// カード側の絶対値位置調整の場合に使用する．
        /// </summary>
        public const int ABS_POS_Motor_DEVICE_NO = 486;


    }
}
