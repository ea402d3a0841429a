namespace ZalroRo.Application.Windows {
    /// <summary>
    /// ユーザーパラメータ書込条件クラス(UserParameterWriteConditionForLinear)
    /// </summary>
    public class UserParameterWriteConditionForLinear {
        /// <summary>
        /// 補正範囲
        /// </summary>
        public int CorrectionRange { get; set; }
        /// <summary>
        /// スケール分解能
        /// </summary>
        public int ScaleResolution { get; set; }
        /// <summary>
        /// スタートポイント補正値
        /// </summary>
        public int StartPointOffset { get; set; }
        /// <summary>
        /// ユーザーデータ比較の有無
        /// </summary>
        public bool ComparesUserData { get; set; }
        /// <summary>
        /// 各パラメータ比較の有無
        /// </summary>
        public bool ComparesParameter { get; set; }
        /// <summary>
        /// PCリセット文の送信の有無
        /// </summary>
        public bool SendsAPCRData { get; set; }
    }
}
