/*
 * Holds how a value is shown as ASCII text: a base type stored as a raw byte and exposed as
 * ASCIIBaseTypes through a cast, and a character count. CopyTo fills only the target's unspecified
 * fields, and Copy builds a clone by running CopyTo on a fresh instance.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// ASCII表示で使用する情報を保持するクラスです。
    /// </summary>
    public class ASCIIFormat
    {
        /// <summary>
        /// ASCII表示の基本形式の設定値を取得・設定します。
        /// </summary>
        [XmlAttribute("base_type")]
        public byte BaseTypeValue { get; set; }
        /// <summary>
        /// ASCII表示の基本形式が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool BaseTypeValueSpecified { get; set; }
        /// <summary>
        /// ASCII表示の基本形式を、実際の値の形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public ASCIIBaseTypes BaseType { get { return (ASCIIBaseTypes)this.BaseTypeValue; } }

        /// <summary>
        /// ASCII文字列の表示する文字数を取得・設定します。
        /// </summary>
        [XmlAttribute("length")]
        public byte Length { get; set; }
        /// <summary>
        /// ASCII文字列の表示する文字数が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool LengthSpecified { get; set; }


        /// <summary>
        /// Takes the base type and length from here only where dst did not give its own; dst's
        /// Specified flags are left as they were.
        /// </summary>
        public void CopyTo(ASCIIFormat dst)
        {
            if (!dst.BaseTypeValueSpecified)
            {
                dst.BaseTypeValue = this.BaseTypeValue;
            }

            if (!dst.LengthSpecified)
            {
                dst.Length = this.Length;
            }
        }

        public ASCIIFormat Copy()
        {
            var clone = new ASCIIFormat();
            this.CopyTo(clone);

            return clone;
        }
    }
}
