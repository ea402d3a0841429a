namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// デバイスタイプの定義
    /// 基本的なキーです。
    /// </summary>
    public enum DeviceTypes
    {
        //-----------------------------------------
        /// <summary>ファイルレジスタ</summary>
        D = 0,
        /// <summary>リレー</summary>
        R = 1,
        /// <summary>カウンタ接点</summary>
        CN = 2,
        /// <summary>カウンタ</summary>
        N = 3,
        /// <summary>リンクレジスタ</summary>
        P = 4,
        /// <summary>メモリ</summary>
        Q = 5,
        /// <summary>入力レジスタ</summary>
        X = 0x10,
        /// <summary>タイマ</summary>
        RT = 0x98,
        /// <summary>リンクリレー</summary>
        Z = 0x99
    }
}
