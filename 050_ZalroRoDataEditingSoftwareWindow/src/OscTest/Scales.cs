/*
 * Holds the scale entries and the number of the initial one, and exposes the position of that
 * entry. CopyTo merges the channel-level scales into a graph's own list, keeping values the graph
 * specified.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// スケールのリストを保持
    /// </summary>
    public class Scales {
        /// <summary>
        /// 初期値のScaleのNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 初期値のScaleのNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// スケールをリストで取得・設定します。
        /// </summary>
        [XmlElement("scale")]
        public List<Scale> ValueList { get; set; }

        /// <summary>
        /// 初期値のインデックスを取得します。
        /// </summary>
        [XmlIgnore]
        public int InitIndex {
            // Finds the first entry whose No equals InitNo and returns its index, or -1 when the
            // list is null or nothing matches. Example: InitNo 3 with Nos 1, 3 gives 1.
            get {
                if (ValueList == null) {
                    return -1;
                }
                return ValueList.FindIndex(delegate(Scale s) {
                    return s.No == InitNo;
                });
            }
        }
        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="scales">コピー先のインスタンス</param>
        public void CopyTo(Scales scales) {
            // A null target is ignored, so a graph without a scales element stays unchanged.
            if (scales == null) {
                return;
            }
            if (!scales.InitNoSpecified) {
                scales.InitNo = InitNo;
            }
            var valueList = scales.ValueList;
            if (valueList == null) {
                valueList = new List<Scale>();
            }
            // An empty or null target list gets a copy of every source entry, and this.ValueList
            // must then be non-null.
            if (valueList.Count == 0) {
                foreach (var t in this.ValueList) {
                    var value = new Scale();
                    t.CopyTo(value);
                    valueList.Add(value);
                }
                scales.ValueList = valueList;
            } else {
                // A non-empty list keeps its size: each entry is merged from the source entries
                // with the same No, and unmatched source entries are not added.
                for (var i = 0; i < valueList.Count; i++) {
                    foreach (var t in this.ValueList) {
                        if (valueList[i].No == t.No) {
                            t.CopyTo(valueList[i]);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// デシリアルライズする前の処理
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        /// <remarks>このメソッドは、共通モジュールから呼ばれる。</remarks>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context) {
            // Resets InitNo before filling, so a missing init_no attribute leaves 0.
            this.InitNo = 0;
        }

    }
}
