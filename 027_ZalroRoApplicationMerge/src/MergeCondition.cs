using System.Collections.Generic;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Defines condition for merge file.
    /// </summary>
    public class MergeCondition
    {
        /// <summary>
        /// Gets and sets the element name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets and sets the primary key list.
        /// </summary>
        public List<string> PrimaryKeys { get; set; }

        /// <summary>
        /// Gets and sets the sub conditions.
        /// </summary>
        public List<MergeCondition> SubConditions { get; set; }
    }
}
