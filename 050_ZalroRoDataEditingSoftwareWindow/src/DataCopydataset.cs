using System;

namespace ZalroRo.DataEditingSoftware.WindowSettings
{
    /// <summary>
    /// データコピー画面のCopyDataSet構造体と同じ物
    /// 既存プロジェクトを参照しました
    /// </summary>
    public class DataCopydataset
    {
        /// <summary>
        /// parameter_no
        /// </summary>
        public string parameter_no { get; set; }
        /// <summary>
        /// device_no
        /// </summary>
        public string device_no { get; set; }
        /// <summary>
        /// min_value
        /// </summary>
        public string min_value { get; set; }
        /// <summary>
        /// max_value
        /// </summary>
        public string max_value { get; set; }
        /// <summary>
        /// value
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// name
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// init_value
        /// </summary>
        public string init_value { get; set; }
        /// <summary>
        /// hidden
        /// </summary>
        public string hidden { get; set; }
        /// <summary>
        /// editable
        /// </summary>
        public string editable { get; set; }
        /// <summary>
        /// group
        /// </summary>
        public string group { get; set; }
        /// <summary>
        /// reflection
        /// </summary>
        public string reflection { get; set; }
        /// <summary>
        /// value_type
        /// </summary>
        public string value_type { get; set; }
        /// <summary>
        /// candidate
        /// </summary>
        public string candidate { get; set; }
        /// <summary>
        /// candidate_value
        /// </summary>
        public string candidate_value { get; set; }
        /// <summary>
        /// start_pos
        /// </summary>
        public string start_pos { get; set; }
        /// <summary>
        /// end_pos
        /// </summary>
        public string end_pos { get; set; }
        /// <summary>
        /// unit
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// precision
        /// </summary>
        public string precision { get; set; }
        /// <summary>
        /// ref_precision
        /// </summary>
        public string ref_precision { get; set; }
        /// <summary>
        /// HB_only
        /// </summary>
        public string HB_only { get; set; }
        /// <summary>
        /// gain0value
        /// </summary>
        public string gain0value { get; set; }
        /// <summary>
        /// gain1value
        /// </summary>
        public string gain1value { get; set; }
        /// <summary>
        /// gain2value
        /// </summary>
        public string gain2value { get; set; }
        /// <summary>
        /// gain3value
        /// </summary>
        public string gain3value { get; set; }
        /// <summary>
        /// sel_4value
        /// </summary>
        public string sel_4value { get; set; }
        /// <summary>
        /// sel_5value
        /// </summary>
        public string sel_5value { get; set; }
        /// <summary>
        /// sel_6value
        /// </summary>
        public string sel_6value { get; set; }
        /// <summary>
        /// sel_7value
        /// </summary>
        public string sel_7value { get; set; }

        /// <summary>
        /// gain0Readvalue
        /// </summary>
        public string gain0Readvalue { get; set; }
        /// <summary>
        /// gain1Readvalue
        /// </summary>
        public string gain1Readvalue { get; set; }
        /// <summary>
        /// gain2Readvalue
        /// </summary>
        public string gain2Readvalue { get; set; }
        /// <summary>
        /// gain3Readvalue
        /// </summary>
        public string gain3Readvalue { get; set; }
        /// <summary>
        /// sel_4Readvalue
        /// </summary>
        public string sel_4Readvalue { get; set; }
        /// <summary>
        /// sel_5Readvalue
        /// </summary>
        public string sel_5Readvalue { get; set; }
        /// <summary>
        /// sel_6Readvalue
        /// </summary>
        public string sel_6Readvalue { get; set; }
        /// <summary>
        /// sel_7Readvalue
        /// </summary>
        public string sel_7Readvalue { get; set; }

        /// <summary>値の差異</summary>
        public Boolean ValueChange1 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange2 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange3 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange4 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange5 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange6 { get; set; }
        /// <summary>値の差異</summary>
        public Boolean ValueChange7 { get; set; }
    }
}
