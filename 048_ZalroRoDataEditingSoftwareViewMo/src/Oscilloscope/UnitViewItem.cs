/*
 * Describes one unit choice for a measured value: caption, precision, unit type, suffix and
 * whether it stands for the shared reference unit. It is optionally backed by a Unit from the
 * settings, which supplies No and RefUnitNo. It can be built empty, from a Unit alone, or from a
 * Unit plus a UnitProvider whose caption and precision are used instead of the unit's.
 * ToOutputData turns it into the text written to output files.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 単位行クラス
    /// </summary>
    public class UnitViewItem : NotificationBase
    {
        /// <summary>
        /// 同一基準単位参照用単位No
        /// </summary>
        public const string REFERENCE_COMMON_UNIT = "P161";
        /// <summary>
        /// 単位データ
        /// </summary>
        private Unit unit_ = null;

        /// <summary>
        /// 単位Noプロパティ
        /// </summary>
        public int No
        {
            get
            {
                // An item made by the default constructor has no Unit and reports -1, as RefUnitNo
                // does.
                if (unit_ != null) { return unit_.No; }
                return -1;
            }
        }

        private string caption_ = string.Empty;

        /// <summary>
        /// キャプションプロパティ
        /// </summary>
        public String Caption
        {
            get
            {
                return caption_;
            }
            set
            {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// 精度プロパティ
        /// </summary>
        public double Precision { get; set; }

        /// <summary>
        /// 単位タイププロパティ
        /// </summary>
        public UnitTypes UnitType { get; set; }

        /// <summary>
        /// 基準単位かどうかプロパティ
        /// </summary>
        public Boolean IsReference { get; set; }

        /// <summary>
        /// 単位のサフィックスプロパティ
        /// </summary>
        public String Suffix { get; set; }

        /// <summary>
        /// 参照単位Noプロパティ
        /// </summary>
        public int RefUnitNo
        {
            get
            {
                if (unit_ != null) { return unit_.RefUnitNo; }
                return -1;
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public UnitViewItem()
        {
            // A precision of 1.0 means ToOutputData adds no precision part.
            Caption = string.Empty;
            Precision = 1.0;
            UnitType = UnitTypes.None;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UnitViewItem(Unit unit)
        {
            unit_ = unit;
            // Caption and precision come from the unit alone, while Suffix stays null and
            // IsReference stays false.
            this.Caption = LanguageXmlSettings.getTranslatedValue(unit.Caption);
            this.Precision = unit.Precision;
            this.UnitType = (UnitTypes)unit.Type;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="unit">単位</param>
        /// <param name="unitProvider">単位プロバイダー</param>
        public UnitViewItem(Unit unit, UnitProvider unitProvider, bool isReference = false)
        {
            unit_ = unit;
            this.Suffix = LanguageXmlSettings.getTranslatedValue(unit.Suffix);
            // Caption is the provider's translated caption followed by the unit's translated
            // suffix, the same joining that Update repeats later.
            this.Caption = LanguageXmlSettings.getTranslatedValue(unitProvider.Caption) + this.Suffix;
            this.Precision = unitProvider.Precision;
            this.UnitType = (UnitTypes)unit.Type;
            this.IsReference = isReference;
        }

        #region public methods

        /// <summary>
        /// 単位のコピー
        /// </summary>
        /// <returns>自信のディープコピー</returns>
        public UnitViewItem Copy()
        {
            // The Unit object is shared, not copied, so No and RefUnitNo match the source.
            return new UnitViewItem
            {
                Caption = this.Caption,
                Precision = this.Precision,
                UnitType = this.UnitType,
                Suffix = this.Suffix,
                IsReference = this.IsReference,
                unit_ = this.unit_,
            };
        }

        /// <summary>
        /// 単位のディープコピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public void CopyFrom(UnitViewItem src)
        {
            // Unlike Copy, this does not take over unit_, so No and RefUnitNo keep reporting this
            // item's own Unit.
            this.Caption = src.Caption;
            this.Precision = src.Precision;
            this.UnitType = src.UnitType;
            this.Suffix = src.Suffix;
            this.IsReference = src.IsReference;
        }

        public string ToOutputData()
        {
            // A reference unit is written as the fixed constant only, whatever its caption or
            // precision.
            if (IsReference)
            {
                return REFERENCE_COMMON_UNIT;
            }
            string ret = this.Caption;
            // Precision is appended only when it is below one: caption "rpm" with precision 0.01
            // gives "rpm=0.01", while precision 1 gives just "rpm". The number is formatted with
            // the current culture.
            if (1 > this.Precision)
            {
                // 出力ファイルYYYY-out.grdでは、「Unit=へ成形していますので、半角「=」を間に入れます。
                // 全角にすると、対象データの成形名にそのまま成るので絶対に半角「=」
                ret = string.Format("{0}={1}", ret, this.Precision);
            }
            return ret;
        }
        
        /// <summary>
        /// キャプションと精度の更新
        /// </summary>
        /// <param name="caption">キャプション</param>
        /// <param name="precision">精度</param>
        public void Update(string caption, double precision)
        {
            // The stored Suffix is appended again, so caption should be passed without it; a null
            // Suffix adds nothing.
            this.Caption = caption + this.Suffix;
            this.Precision = precision;
        }

        #endregion public methods
    }
}
