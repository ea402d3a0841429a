/*
 * Holds a unit as a caption, a list of selectable options and an optional Reference. CopyTo fills
 * the caption if dst left it unspecified, merges the options by DeviceValue and merges or clones
 * the reference; Copy applies this to a fresh instance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     値の単位を保持するクラスです。
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// Caption starts empty so a unit without a caption attribute has an empty string rather
        /// than null.
        /// </summary>
        public Unit()
        {
            Caption = string.Empty;
        }

        /// <summary>
        ///     表示文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        ///     表示文言が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        ///     単位候補のリストを取得・設定します。
        /// </summary>
        [XmlArray("options")]
        [XmlArrayItem("option")]
        public List<Option> OptionList { get; set; }

        /// <summary>
        ///     参照による単位情報を取得・設定します。
        /// </summary>
        [XmlElement("reference")]
        public Reference Reference { get; set; }

        /// <summary>
        ///     このインスタンスの設定内容を、指定されたインスタンスにコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Unit クラスのインスタンス</param>
        public void CopyTo(Unit dst)
        {
            if (!dst.CaptionSpecified) dst.Caption = Caption;

            CopyOptionListTo(dst);
            CopyReferenceTo(dst);
        }

        /// <summary>
        ///     このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Unit クラスのインスタンス</returns>
        public Unit Copy()
        {
            var clone = new Unit();
            CopyTo(clone);

            return clone;
        }

        private List<Option> CopyOptionList()
        {
            var options = new List<Option>();
            foreach (var option in OptionList) options.Add(option.Copy());
            return options;
        }

        /// <summary>
        /// Options are paired by DeviceValue; a source option with no partner is not added, unlike
        /// Item's data list. A null dst list first receives clones of every option, so the pairing
        /// loop then only rewrites them with the same values; an empty but non-null dst list stays
        /// empty. For example, source options 1 and 2 against dst option 2 fill only that option.
        /// </summary>
        private void CopyOptionListTo(Unit dst)
        {
            if (OptionList == null) return;

            if (dst.OptionList == null) dst.OptionList = CopyOptionList();

            foreach (var srcOption in OptionList)
            foreach (var dstOption in dst.OptionList)
                if (srcOption.DeviceValue == dstOption.DeviceValue)
                    srcOption.CopyTo(dstOption);
        }


        private void CopyReferenceTo(Unit dst)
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
