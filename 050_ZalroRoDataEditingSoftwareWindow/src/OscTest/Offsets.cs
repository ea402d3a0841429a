/*
 * Holds the offset entries and the number of the initial one, and exposes the position of that
 * entry. CopyTo merges a shared list into a graph's own list, and values specified in the target
 * stay.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Offsetのリストを保持
    /// </summary>
    public class Offsets {
        /// <summary>
        /// 初期値のOffsetのNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 初期値のOffsetのNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// オフセットの値のリストを取得・設定します。
        /// </summary>
        [XmlElement("offset")]
        public List<Offset> ValueList { get; set; }

        /// <summary>
        /// 初期値のインデックスを取得します。
        /// </summary>
        [XmlIgnore]
        public int InitIndex {
            // Returns the index of the first entry whose No equals InitNo, or -1 when there is no
            // list or no match. Example: InitNo 2 with Nos 1, 2 and 3 gives 1.
            get {
                if (ValueList == null) {
                    return -1;
                }
                return ValueList.FindIndex(delegate(Offset s) {
                    return s.No == InitNo;
                });
            }
        }
        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="offsets">コピー先のインスタンス</param>
        public void CopyTo(Offsets offsets) {
            // Null targets are skipped, so a graph without an offsets element is left as it is.
            if (offsets == null) {
                return;
            }
            if (!offsets.InitNoSpecified) {
                offsets.InitNo = InitNo;
            }
            var valueList = offsets.ValueList;
            if (valueList == null) {
                valueList = new List<Offset>();
            }
            // An empty target list is filled with copies of all entries. A non-empty list only has
            // its matching entries merged and never grows.
            if (valueList.Count == 0) {
                foreach (var t in this.ValueList) {
                    var value = new Offset();
                    t.CopyTo(value);
                    valueList.Add(value);
                }
                offsets.ValueList = valueList;
            } else {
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
            // Resets InitNo before filling, so an absent init_no attribute gives 0.
            this.InitNo = 0;
        }
    }

}
