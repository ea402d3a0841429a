/*
 * Wraps a Unit for display and output as a caption, precision, type, optional suffix and reference
 * flag. No and RefUnitNo come from the attached Unit and read -1 when none is attached. The
 * provider constructor and Update both build the caption as text plus Suffix. ToOutputData turns
 * the item back into text.
 */
#region Using

using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class UnitViewItem : NotificationBase
    {
        #region column

        /// <summary>
        /// Returned by ToOutputData in place of the caption when the item is a reference unit.
        /// </summary>
        public const string REFERENCE_COMMON_UNIT = "P161";

        #region Private

        /// <summary>
        /// 名称
        /// </summary>
        private string caption_ = string.Empty;

        private Unit unit_;
        #endregion //Private

        #region Public Properties

        public int No
        {
            get
            {
                if (unit_ != null)
                {
                    return this.unit_.No;
                }
                else
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// 表示名
        /// </summary>
        public string Caption
        {
            get
            {
                return this.caption_;
            }
            set
            {
                this.caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        public double Precision { get; set; }

        public UnitTypes UnitType { get; set; }

        public bool IsReference
        {
            get;
            set;
        }

        public string Suffix
        {
            get;
            set;
        }

        public int RefUnitNo
        {
            get
            {
                if (unit_ != null)
                {
                    return this.unit_.RefUnitNo;
                }
                else
                {
                    return -1;
                }
            }
        }

        #endregion //Public Properties

        #endregion //column

        #region Constructor

        public UnitViewItem()
        {
            // Leaves unit_ null, so No and RefUnitNo give -1. A precision of 1 adds no precision
            // part to the output.
            this.Caption = string.Empty;
            this.Precision = 1;
            UnitType = UnitTypes.None;
        }

        public UnitViewItem(Unit unit)
        {
            unit_ = unit;
            // Uses the unit's own caption and precision and leaves Suffix null and IsReference
            // false.
            this.Caption = LanguageXmlSettings.getTranslatedValue(unit.Caption);
            this.Precision = unit.Precision;
            this.UnitType = (UnitTypes)unit.Type;
        }

        public UnitViewItem(Unit unit, UnitProvider unitProvider,bool isReference = false)
        {
            unit_ = unit;
            Suffix= LanguageXmlSettings.getTranslatedValue(unit.Suffix);
            var unitCaption= LanguageXmlSettings.getTranslatedValue(unitProvider.Caption);
            // The translated provider caption and suffix are joined with no separator. The
            // precision comes from the provider, not the unit.
            this.Caption = unitCaption + Suffix;
            this.Precision = unitProvider.Precision;
            this.UnitType = (UnitTypes)unit.Type;
            IsReference = isReference;
        }
        #endregion //Constructor

        public UnitViewItem Copy()
        {
            // Shares the same Unit reference, so No and RefUnitNo match the original.
            return new UnitViewItem()
            {
                Caption = Caption,
                Precision = Precision,
                UnitType = UnitType,
                Suffix = Suffix,
                IsReference = IsReference,
                unit_=this.unit_
            };
        }

        /// <summary>
        /// Unlike Copy, this keeps this item's own Unit, so No and RefUnitNo are not taken from
        /// src.
        /// </summary>
        public void CopyFrom(UnitViewItem src)
        {
            Caption = src.Caption;
            Precision = src.Precision;
            UnitType = src.UnitType;
            Suffix = src.Suffix;
            IsReference = src.IsReference;
        }

        public string ToOutputData()
        { 
            if(IsReference)
            {
                return REFERENCE_COMMON_UNIT;
            }
            var str = Caption;
            // Only a fractional precision is written. With caption "A" and precision 0.01 the
            // result is "A=0.01", in the current culture's number format; a precision of 1 gives
            // just "A".
            if(Precision < 1)
            {
                str = string.Format("{0}={1}", str, Precision);
            }
           
            return str;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(string caption, double precision)
        {
            // Suffix is appended again, so pass the caption without it; with a null Suffix the
            // caption is used as given.
            this.Caption = caption + Suffix;
            this.Precision = precision;
        }
    }
}
