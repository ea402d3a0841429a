/*
 * Holds one drive-mode entry that XmlSerializer reads from or writes to a "drive_mode" element,
 * carrying an integer number and two optional strings as attributes. XmlSerializer needs the
 * parameterless constructor to create instances while reading; the other constructor sets all
 * three values directly.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    /// <summary>
    /// ドライブモード
    /// </summary>
    [XmlType("drive_mode")]
    public class DriveMode
    {
        /// <summary>
        /// 
        /// </summary>
        public DriveMode()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="no"></param>
        /// <param name="path"></param>
        /// <param name="tooltip"></param>
        public DriveMode(int no, string path = null, string tooltip = null)
        {
            this.no_ = no;
            this.path_ = path;
            this.tooltip_ = tooltip;
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlAttribute("no")]
        public int No
        {
            get { return no_; }
            set { no_ = value; }
        }

        private int no_;

        /// <summary>
        /// 
        /// </summary>
        [XmlAttribute("icon")]
        public string Path
        {
            // Path is stored under the XML attribute name "icon", not "path", so files must use
            // that attribute name.
            get { return path_; }
            set { path_ = value; }
        }

        private string path_;


        /// <summary>
        /// 
        /// </summary>
        [XmlAttribute("tooltip")]
        public string Tooltip
        {
            get { return tooltip_; }
            set { tooltip_ = value; }
        }

        private string tooltip_;

    }
}
