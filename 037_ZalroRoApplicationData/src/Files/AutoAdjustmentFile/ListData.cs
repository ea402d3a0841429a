/*
 * XML-serializable entry for a list-type setting: its attributes carry a device address, a
 * position range, an initial value and three '|'-separated strings for candidate labels, values
 * and rates. Each Get method first passes one of those strings through
 * LanguageXmlSettings.getTranslatedValue, then hands the result and a separator to a
 * StringManipulations helper. That helper returns the pieces as strings, ints or doubles.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    /// <summary>
    /// リスト型データ管理クラス
    /// </summary>
    public class ListData
    {
        /// <summary>
        /// Default separator for the three candidate strings; callers may pass another character to
        /// each Get method.
        /// </summary>
        private const char SEPARATER = '|';
        private int startPos_;
        private int endPos_;
        private int initValue_;
        /// <summary>
        /// String fields start as String.Empty, so an attribute missing from the XML reads back as
        /// an empty string rather than null.
        /// </summary>
        private string address_ = String.Empty;
        private string candidate_ = String.Empty;
        private string candidateValue_ = String.Empty;
        private string candidateRate_ = String.Empty;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the object before it
        /// assigns attributes.
        /// </summary>
        public ListData() { }

        /// <summary>
        /// Sets only the four strings; StartPos, EndPos and InitValue stay 0.
        /// </summary>
        public ListData(string address, string candidate, string candidateValue, string candidateRate)
        {
            Address = address;
            Candidate = candidate;
            CandidateValue = candidateValue;
            CandidateRate = candidateRate;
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

        /// <summary>
        /// Read from the StartPos attribute; 0 when the attribute is absent.
        /// </summary>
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

        /// <summary>
        /// 状態候補. 区切り文字「|」
        /// </summary>
        [XmlAttribute("Candidate")]
        public string Candidate
        {
            get
            {
                return candidate_;
            }

            set
            {
                candidate_ = value;
            }
        }

        /// <summary>
        /// 状態候補. 区切り文字「|」
        /// </summary>
        [XmlAttribute("CandidateValue")]
        public string CandidateValue
        {
            get
            {
                return candidateValue_;
            }

            set
            {
                candidateValue_ = value;
            }
        }

        [XmlAttribute("CandidateRate")]
        public string CandidateRate
        {
            get
            {
                return candidateRate_;
            }

            set
            {
                candidateRate_ = value;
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

        /// <summary>
        /// Because listStr is an out argument, the helper assigns it, and the returned list is
        /// whatever ToStringValueList produced from the translated Candidate text split on spl.
        /// </summary>
        public List<string> GetCandidateList(char spl = SEPARATER)
        {
            List<string> listStr = new List<string>();
            StringManipulations.ToStringValueList(LanguageXmlSettings.getTranslatedValue(this.Candidate), out listStr, spl);
            return listStr;
        }

        /// <summary>
        /// Same flow for CandidateValue, with ToIntValueList converting the pieces to ints.
        /// </summary>
        public List<int> GetCandidateValueIntList(char spl = SEPARATER)
        {
            List<int> listInt = new List<int>();
            StringManipulations.ToIntValueList(LanguageXmlSettings.getTranslatedValue(this.CandidateValue), out listInt, spl);
            return listInt;
        }

        public List<double> GetCandidateRateList(char spl = SEPARATER)
        {
            List<double> listDouble = new List<double>();
            StringManipulations.ToDoubleValueList(LanguageXmlSettings.getTranslatedValue(this.CandidateRate), out listDouble, spl);
            return listDouble;
        }
    }
}
