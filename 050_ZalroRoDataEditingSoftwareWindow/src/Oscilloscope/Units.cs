/*
 * Defines display units and their list, and merges a shared unit list into per-target lists.
 * Units.CopyTo either clones every source unit into an empty target or matches units by No.
 * Unit.CopyTo then fills each scalar attribute whose Specified flag shows it was absent, and
 * appends copies of the source's display conditions.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 単位の詳細定義を行うクラスです。
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// 表示captionを取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// 値の表示方法を取得、または設定します。
        /// </summary>
        [XmlAttribute("type")]
        public byte Type { get; set; }

        [XmlIgnore]
        public bool TypeSpecified { get; set; }

        /// <summary>
        /// 桁数を取得、または設定します。
        /// </summary>
        [XmlAttribute("precision")]
        public double Precision { get; set; }

        [XmlIgnore]
        public bool PrecisionSpecified { get; set; }

        /// <summary>
        /// 参照単位の桁数を取得、または設定します。
        /// </summary>
        [XmlAttribute("ref_precision")]
        public string RefPrecision { get; set; }

        [XmlIgnore]
        public bool RefPrecisionSpecified { get; set; }

        /// <summary>
        /// トールチップ表示時の単位文字列部分を取得、または設定します。
        /// </summary>
        [XmlAttribute("suffix")]
        public string Suffix { get; set; }

        [XmlIgnore]
        public bool SuffixSpecified { get; set; }

        /// <summary>
        /// 参照単位番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("ref_unit_no")]
        public byte RefUnitNo { get; set; }

        [XmlIgnore]
        public bool RefUnitNoSpecified { get; set; }

        /// <summary>
        /// 単位毎の表示条件の定義を取得、または設定します。
        /// </summary>
        [XmlArray("display_conditions")]
        [XmlArrayItem("display_condition")]
        public List<DisplayCondition> DisplayConditionList { get; set; }

        /// <summary>
        /// Each of the seven attributes is taken from the source only when the target's XML lacked
        /// it, and the flags stay false afterwards.
        /// </summary>
        public void CopyTo(Unit unit)
        {
            if (!unit.NoSpecified) { unit.No = this.No; }
            if (!unit.CaptionSpecified) { unit.Caption = this.Caption; }
            if (!unit.TypeSpecified) { unit.Type = this.Type; }
            if (!unit.PrecisionSpecified) { unit.Precision = this.Precision; }
            if (!unit.RefPrecisionSpecified) { unit.RefPrecision = this.RefPrecision; }
            if (!unit.SuffixSpecified) { unit.Suffix = this.Suffix; }
            if (!unit.RefUnitNoSpecified) { unit.RefUnitNo = this.RefUnitNo; }

            // Display conditions are handled on their own because they form a list rather than a
            // single value.
            this.CopyDisplayConditionListTo(unit);
        }

        /// <summary>
        /// Appends copies rather than replacing: a target with condition A and a source with B and
        /// C ends with A, B, C. Repeating the copy appends B and C again, and a null source list
        /// leaves the target as it is.
        /// </summary>
        private void CopyDisplayConditionListTo(Unit unit)
        {
            if (this.DisplayConditionList == null) { return; }

            var to = unit.DisplayConditionList;
            // A missing target list is created here and stored back at the end; an existing list
            // is extended in place.
            if (to == null) { to = new List<DisplayCondition>(); }

            foreach (var cond in this.DisplayConditionList)
            {
                // Each condition is copied into a new object, so the two lists hold separate
                // DisplayCondition instances.
                var item = new DisplayCondition();
                cond.CopyTo(item);
                to.Add(item);
            }

            unit.DisplayConditionList = to;
        }
    }

    /// <summary>
    /// 単位の詳細定義のリストを定義するクラスです。
    /// </summary>
    public class Units
    {
        /// <summary>
        /// 起動時に使用される設定の固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// 単位の詳細定義のリストを取得、または設定します。
        /// </summary>
        [XmlElement("unit")]
        public List<Unit> ValueList { get; set; }

        public void CopyTo(Units units)
        {
            if (units == null) { return; }

            // A target that has its own init_no keeps it.
            if (!units.InitNoSpecified)
            {
                units.InitNo = this.InitNo;
            }

            var to = units.ValueList;
            if (to == null) { to = new List<Unit>(); }

            // For an empty or absent target, every source unit is cloned into a new Unit whose
            // flags are all false, so it takes every attribute and all display conditions.
            if (to.Count == 0)
            {
                foreach (var from in this.ValueList)
                {
                    var dst = new Unit();
                    from.CopyTo(dst);
                    to.Add(dst);
                }

                units.ValueList = to;
                return;
            }

            // For a filled target, each unit with a matching No is merged. When several source
            // units share that No, the last one sets the scalars and each of them appends its
            // display conditions.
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

        /// <summary>
        /// InitNo falls back to 0 before reading under serializers that honor OnDeserializing.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitNo = 0;
        }
    }
}
