/*
 * Defines offset entries and their list, and merges a shared offset list into a per-graph one.
 * Offsets.CopyTo clones every source entry when the target has none. Otherwise it matches entries
 * by No and lets Offset.CopyTo fill only the attributes that the target's XML lacked, as tracked
 * by the Specified flags.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// オフセットの詳細定義を行うクラスです。
    /// </summary>
    public class Offset
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// 値を取得、または設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }

        [XmlIgnore]
        public bool ValueSpecified { get; set; }

        /// <summary>
        /// 表示captionを取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// Fields whose Specified flag is true keep their file value. The flags are not set here,
        /// so a later copy can overwrite the values filled in now.
        /// </summary>
        public void CopyTo(Offset offset)
        {
            if (!offset.NoSpecified) { offset.No = this.No; }
            if (!offset.CaptionSpecified) { offset.Caption = this.Caption; }
            if (!offset.ValueSpecified) { offset.Value = this.Value; }
        }
    }

    /// <summary>
    /// オフセットの詳細定義のリストを定義するクラスです。
    /// </summary>
    public class Offsets
    {
        /// <summary>
        /// 起動時に使用される設定の固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// オフセットの詳細定義のリストを取得、または設定します。
        /// </summary>
        [XmlElement("offset")]
        public List<Offset> ValueList { get; set; }

        [XmlIgnore]
        public int InitIndex
        {
            get
            {
                // Returns the position of the entry whose No equals InitNo, or -1 when the list is
                // missing or no entry matches. Example: InitNo 2 with entries numbered 0, 2, 5
                // gives 1.
                if (ValueList == null) { return -1; }

                return ValueList.FindIndex(s => s.No == InitNo);
            }
        }

        public void CopyTo(Offsets offsets)
        {
            if (offsets == null) { return; }

            if (!offsets.InitNoSpecified) 
            {
                offsets.InitNo = this.InitNo;
            }

            var to = offsets.ValueList;
            if (to == null) { to = new List<Offset>(); }

            // An absent or empty target list receives new Offset copies of every source entry. A
            // null list is replaced by the new one, and an empty one is filled in place.
            if (to.Count == 0)
            {
                foreach (var from in this.ValueList)
                {
                    var dst = new Offset();
                    from.CopyTo(dst);
                    to.Add(dst);
                }

                offsets.ValueList = to;
                return;
            }

            // Otherwise only target entries whose No matches a source entry are filled, and source
            // entries without a match are not added. When source numbers repeat, the last match
            // wins, because the flags stay false between copies.
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var from in this.ValueList)
                {
                    if (to[m].No == from.No)
                    {
                        from.CopyTo(to[m]);
                    }
                }
            }
        }

        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitNo = 0;
        }
    }
}
