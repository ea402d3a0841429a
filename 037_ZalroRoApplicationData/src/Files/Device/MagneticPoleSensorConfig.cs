/*
 * Maps an XML document whose root element is pole_keys onto a list of MagneticPoleSensor entries.
 * There is one entry per pole_key element placed directly under the root, with no wrapping
 * element, and the list field starts out null.
 */
using ZalroRo.Application.Data.Files.Device;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
    [XmlRoot("pole_keys")]
    public class MagneticPoleSensorConfig : ConfigBase
    {
        #region メンバー
        // 磁極センサ設定
        private List<MagneticPoleSensor> magneticPoleSensors_;
        #endregion

        #region プロパティ
        /// <summary>
        /// 磁極センサ設定
        /// </summary>
        [XmlElement("pole_key")]
        public List<MagneticPoleSensor> MagneticPoleSensors
        {
            get { return magneticPoleSensors_; }
            set { this.magneticPoleSensors_ = value; }
        }
        #endregion

    }
}
