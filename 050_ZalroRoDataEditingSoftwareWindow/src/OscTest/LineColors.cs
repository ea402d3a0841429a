/*
 * Holds the line color list and the number of the initial color, and merges a shared instance into
 * a more specific one. CopyTo copies InitNo only when the target's InitNoSpecified is false. It
 * clones every entry when the target list is empty, and otherwise merges entries with equal No
 * through LineColor.CopyTo.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 線色情報を保持
    /// </summary>
    public class LineColors {
        /// <summary>
        /// 初期値の線色のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 初期値の線色のNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// 線色をリストで取得・設定します。
        /// </summary>
        [XmlElement("line_color")]
        public List<LineColor> ValueList { get; set; }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="lineColors">コピー先のインスタンス</param>
        public void CopyTo(LineColors lineColors) {
            if (lineColors == null) {
                return;
            }
            if (!lineColors.InitNoSpecified) {
                lineColors.InitNo = InitNo;
            }
            var valueList = lineColors.ValueList;
            if (valueList == null) {
                valueList = new List<LineColor>();
            }
            // A null target list is replaced by a new list filled with copies; this path reads
            // this.ValueList without a null check.
            if (valueList.Count == 0) {
                foreach (var t in this.ValueList) {
                    var value = new LineColor();
                    t.CopyTo(value);
                    valueList.Add(value);
                }
                lineColors.ValueList = valueList;
            } else {
                // Existing entries are neither removed nor added here. If several source entries
                // share a No, each is applied in turn, and the last one wins for unspecified
                // fields because CopyTo leaves the flags unchanged.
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
            // Sets InitNo to 0, so an absent init_no attribute ends up as 0 when this callback is
            // run.
            this.InitNo = 0;
        }
    }

}
