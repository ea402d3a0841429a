/*
 * Describes one device parameter: its number, name, limits, current and initial value, candidate
 * values and display attributes, with T as the type of every value-like member.
 */
using System.Collections.Generic;

namespace ZalroRo.Service
{
    public class DeviceParameter<T>
    {
        public string ParameterNo { get; set; }
        public string DeviceNo { get; set; }
        public T MaxValue { get; set; }
        public T MinValue { get; set; }
        public T Value { get; set; }
        public string Name { get; set; }
        public T InitValue { get; set; }
        public bool IsHidden { get; set; }
        public bool IsEditable { get; set; }
        public int Group { get; set; }
        public int Reflection { get; set; }
        public string ValueType { get; set; }
        public string Unit { get; set; }
        public string Precision { get; set; }
        public IList<T> CandidateValue { get; set; }
        public IList<string> CandidateCaption { get; set; }
        public int StartPos { get; set; }
        public int EndPos { get; set; }

        /// <summary>
        /// Strings and both candidate lists start empty instead of null, so callers can read or add
        /// to them at once; T members and numeric fields keep their defaults, e.g. 0 for int.
        /// </summary>
        public DeviceParameter()
        {
            ParameterNo = string.Empty;
            DeviceNo = string.Empty;
            Name = string.Empty;
            ValueType = string.Empty;
            Unit = string.Empty;
            Precision = string.Empty;
            CandidateValue = new List<T>();
            CandidateCaption = new List<string>();
        }
    }
}
