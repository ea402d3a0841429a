/*
 * Holds a display precision as a fixed value and, optionally, a Reference describing where the
 * precision is read from. CopyTo fills the value only if dst did not specify it and then merges or
 * clones the reference, so Copy gives a fully separate tree.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実値の表示精度を保持するクラスです。
    /// </summary>
    public class Precision
    {
        /// <summary>
        ///     値の表示精度を表す値を取得・設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }
        /// <summary>
        ///     値の表示精度を表す値が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ValueSpecified { get; set; }

        /// <summary>
        ///     値の表示精度を参照で決める場合の情報を取得・設定します。
        /// </summary>
        [XmlElement("reference")]
        public Reference Reference { get; set; }

        /// <summary>
        ///     このインスタンスの設定内容を、指定されたインスタンスにコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Precision クラスのインスタンス</param>
        public void CopyTo(Precision dst)
        {
            if (!dst.ValueSpecified) dst.Value = Value;

            CopyReferenceTo(dst);
        }

        /// <summary>
        ///     このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Precision クラスのインスタンス</returns>
        public Precision Copy()
        {
            var clone = new Precision();
            CopyTo(clone);

            return clone;
        }

        /// <summary>
        /// A null reference here leaves dst's alone; an existing dst reference is filled field by
        /// field; otherwise dst receives a clone so the two never share one instance.
        /// </summary>
        private void CopyReferenceTo(Precision dst)
        {
            if (Reference == null) return;

            if (dst.Reference != null)
            {
                Reference.CopyTo(dst.Reference);
                return;
            }

            dst.Reference = Reference.Copy();
        }
    }
}
