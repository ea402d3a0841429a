/*
 * XML-serializable limits for a free-input field: a device address, a position range, a digit
 * count, an initial value and a min/max pair. XmlSerializer creates it through the parameterless
 * constructor and sets only the attributes present in the file. Fields not named in the file keep
 * the defaults assigned below.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    /// <summary>
    /// フリー入力型データ管理クラス
    /// </summary>
    public class TextBoxData
    {
        private string address_ = String.Empty;
        private int startPos_;
        private int endPos_;
        /// <summary>
        /// Digit, StartPos, EndPos and InitValue default to 0 when their attributes are missing.
        /// </summary>
        private int digit_;
        /// <summary>
        /// Min and max default to the full Int32 range, so an entry without MinValue or MaxValue
        /// keeps the bounds -2147483648 to 2147483647.
        /// </summary>
        private int minValue_ = Int32.MinValue;
        private int maxValue_ = Int32.MaxValue;
        private int initValue_;

        public TextBoxData() { }

        /// <summary>
        /// Sets only Address; every other value keeps its field default, including the full-range
        /// min and max.
        /// </summary>
        public TextBoxData(string address)
        {
            Address = address;
        }

        /// <summary>
        /// Gets or sets アドレス
        /// </summary>
        [XmlAttribute("Address")]
        public string Address
        {
            get
            {
                return address_;
            }

            set
            {
                address_ = value;
            }
        }

        [XmlAttribute("StartPos")]
        public int StartPos
        {
            get
            {
                return startPos_;
            }

            set
            {
                startPos_ = value;
            }
        }

        [XmlAttribute("EndPos")]
        public int EndPos
        {
            get
            {
                return endPos_;
            }

            set
            {
                endPos_ = value;
            }
        }

        [XmlAttribute("MinValue")]
        public int MinValue
        {
            get
            {
                return minValue_;
            }

            set
            {
                minValue_ = value;
            }
        }

        [XmlAttribute("MaxValue")]
        public int MaxValue
        {
            get
            {
                return maxValue_;
            }

            set
            {
                maxValue_ = value;
            }
        }

        [XmlAttribute("Digit")]
        public int Digit
        {
            get
            {
                return digit_;
            }

            set
            {
                digit_ = value;
            }
        }

        [XmlAttribute("InitValue")]
        public int InitValue
        {
            get
            {
                return initValue_;
            }

            set
            {
                initValue_ = value;
            }
        }
    }
}
