/*
 * XML-serializable pair of unit strings for inertia and viscous friction. Each defaults to
 * String.Empty, so an absent attribute reads back as empty, not null.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    /// <summary>
    /// 可変単位型データ管理クラス
    /// </summary>
    public class Units
    {
        private string inertiaUnit_ = String.Empty;
        private string viscousFrictionUnit_ = String.Empty;

        /// <summary>
        /// XmlSerializer creates the object through this constructor before assigning the
        /// attributes.
        /// </summary>
        public Units() { }

        [XmlAttribute("InertiaUnit")]
        public string InertiaUnit
        {
            get
            {
                return inertiaUnit_;
            }

            set
            {
                inertiaUnit_ = value;
            }
        }

        [XmlAttribute("ViscousFrictionUnit")]
        public string ViscousFrictionUnit
        {
            get
            {
                return viscousFrictionUnit_;
            }

            set
            {
                viscousFrictionUnit_ = value;
            }
        }
    }
}
