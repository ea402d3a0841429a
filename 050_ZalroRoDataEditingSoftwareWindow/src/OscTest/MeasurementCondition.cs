namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// 測定条件情報を保持
    /// </summary>
    public class MeasurementCondition {
        /// <summary>
        /// 静止状態のサンプリング時間を取得・設定します。
        /// </summary>
        [XmlAttribute("quiet_interval")]
        public int QuietInterval { get; set; }

        /// <summary>
        /// 急速変化状態のサンプリング時間を取得・設定します。
        /// </summary>
        [XmlAttribute("rush_interval")]
        public int RushInterval { get; set; }

        /// <summary>
        /// 待機状態のサンプリング時間算出の係数を取得・設定します。
        /// </summary>
        [XmlAttribute("wait_interval_coefficient")]
        public double WaitIntervalCoefficient { get; set; }

        /// <summary>
        /// 待機状態のサンプリング時間が最長の場合に変更する空状態のサンプリング時間を取得・設定します。
        /// </summary>
        [XmlAttribute("empty_interval")]
        public int EmptyInterval { get; set; }

        /// <summary>
        /// グラフ内で格納する最大の時間を取得・設定します。
        /// </summary>
        [XmlAttribute("max_storage_time")]
        public double MaxStorageTime { get; set; }

        /// <summary>
        /// グラフの描画間隔を取得・設定します。
        /// </summary>
        [XmlAttribute("draw_timer_interval")]
        public int DrawTimerInterval { get; set; }

        /// <summary>
        /// 急速変化状態判定の収束リミットを取得・設定します。
        /// </summary>
        [XmlAttribute("Rise_Coefficient")]
        public double RiseCoefficient { get; set; }

        /// <summary>
        /// 負荷率計算の上限座標を取得・設定します。
        /// </summary>
        [XmlAttribute("Load_Max")]
        public double Load_Max { get; set; }

        /// <summary>
        /// 負荷率を計算する際に考慮する周期の最大数を取得・設定します
        /// </summary>
        [XmlAttribute("Cycle_Load_Max")]
        public int CycleLoadMax { get; set; }

        /// <summary>
        /// 波形データの取込間隔を取得・設定します
        /// </summary>
        [XmlAttribute("Get_Osc_timer_num")]
        public int GetOsctimernum { get; set; }

        /// <summary>
        /// NaTestRun有効化デバイス値を取得・設定します
        /// </summary>
        [XmlAttribute("TestRun_EnableValue")]
        public int TestRunEnableValue { get; set; }

        /// <summary>
        /// 流用同定動作時間を取得・設定します。
        /// </summary>
        [XmlAttribute("inertia_identify")]
        public int InertiaIdentify { get; set; }

        /// <summary>
        /// 流用同定の測定終了確認時間を取得・設定します。
        /// </summary>
        [XmlAttribute("end_check_time")]
        public int EndCheckTime { get; set; }

        /// <summary>
        /// 流用同定のオシロ情報取得タイムアウト時間を取得・設定します。
        /// </summary>
        [XmlAttribute("osc_timeout")]
        public int OscTimeout { get; set; }

        /// <summary>
        /// 流用同定の同じ値を取得した最大回数を取得・設定します。
        /// </summary>
        [XmlAttribute("end_count")]
        public int EndCount { get; set; }

        /// <summary>
        /// 流用同定の最大共振周波数を取得・設定します。
        /// </summary>
        [XmlAttribute("allow_freq")]
        public double AllowFreq { get; set; }

        /// <summary>
        /// フィルタ設定を取得・設定します。
        /// </summary>
        [XmlAttribute("fbfilter_setting")]
        public int FBfilterSetting { get; set; }

        /// <summary>
        /// 帯域制限を取得・設定します。
        /// </summary>
        [XmlAttribute("fbfilter_freq")]
        public int FBfilterFreq { get; set; }

        /// <summary>
        /// オシロ自動保存の有無を取得・設定します。
        /// </summary>
        [XmlAttribute("osc_auto_save")]
        public int OscAutoSave { get; set; }

        /// <summary>
        /// 推奨制御パラメータ作成の最大調整回数を取得・設定します
        /// </summary>
        [XmlAttribute("adjustment_count_limit")]
        public int adjustCountLimit { get; set; }

        /// <summary>
        /// 推奨制御パラメータの目安を取得・設定します
        /// </summary>
        [XmlAttribute("gain_limit")]
        public int GainLimit { get; set; }
    }

}
