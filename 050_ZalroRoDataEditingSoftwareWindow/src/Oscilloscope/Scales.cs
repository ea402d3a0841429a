/*
 * Defines scale entries and their list, and merges a shared scale list into another one.
 * Scales.CopyTo clones all source entries into an empty target. Otherwise it matches entries by No
 * and lets Scale.CopyTo fill only the attributes the target's XML did not set.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// スケールの詳細定義を行うクラスです。
    /// </summary>
    public class Scale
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
        /// A field is overwritten only when its Specified flag is false, and the flag stays false
        /// afterwards.
        /// </summary>
        public void CopyTo(Scale scale)
        {
            if (!scale.NoSpecified) { scale.No = this.No; }
            if (!scale.CaptionSpecified) { scale.Caption = this.Caption; }
            if (!scale.ValueSpecified) { scale.Value = this.Value; }
        }
    }

    /// <summary>
    /// スケールの詳細定義のリストを定義するクラスです。
    /// </summary>
    public class Scales
    {
        /// <summary>
        /// 起動時に使用される設定の固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// スケールの詳細定義のリストを取得、または設定します。
        /// </summary>
        [XmlElement("scale")]
        public List<Scale> ValueList { get; set; }

        [XmlIgnore]
        public int InitIndex
        {
            get
            {
                if (ValueList == null) { return -1; }

                // FindIndex gives the first entry whose No equals InitNo, or -1. For example,
                // entries numbered 4 and 7 with InitNo 7 give 1.
                return ValueList.FindIndex(s => s.No == InitNo);
            }
        }

        public void CopyTo(Scales scales)
        {
            if (scales == null) { return; }

            // An init_no given in the target's XML is kept; otherwise the source's startup number
            // is used.
            if (!scales.InitNoSpecified) 
            {
                scales.InitNo = this.InitNo;
            }

            var to = scales.ValueList;
            if (to == null) { to = new List<Scale>(); }

            // A target with no entries gets a full copy of the source list as new objects, so
            // later edits to the target do not reach the source entries.
            if (to.Count == 0)
            {
                foreach (var from in this.ValueList)
                {
                    var dst = new Scale();
                    from.CopyTo(dst);
                    to.Add(dst);
                }

                scales.ValueList = to;
                return;
            }

            // A non-empty target is merged by matching No. Entries found only in the source are
            // dropped, and entries found only in the target stay as read.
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
