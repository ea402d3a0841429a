/*
 * Maps an XML document rooted at settings onto a list of ServoDriver records. The records are read
 * from device elements nested inside a single devices wrapper element, and the list field starts
 * out null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using ZalroRo.Application.Data.Files.Device;

namespace ZalroRo.Application.Data.Files.Device
{
    [XmlRoot("settings")]
    public class ServoDriverConfig : ConfigBase
    {
        #region メンバー
        // サーボドライバ設定
        private List<ServoDriver> drivers_;
        #endregion

        #region プロパティ
        /// <summary>
        /// サーボドライバ設定
        /// </summary>
        [XmlArray("devices")]
        [XmlArrayItem("device")]
        public List<ServoDriver> Drivers
        {
            get { return drivers_; }
            set { this.drivers_ = value; }
        }
        #endregion
    }
}
