using System;

namespace ZalroRo.Common.Data
{
    /// <summary>
    /// <see cref="DataSet"/>'s DataChanged event data class.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Data storage of what <see cref="DataSet" /> got updated.
        /// </summary>
        private DataSet data_;

        /// <summary>
        /// What exactly got updated (null if all).
        /// </summary>
        private object chgVar_;

        /// <summary>
        /// Data storage of what <see cref="DataSet" /> got updated.
        /// </summary>
        /// <value>Changed data set</value>
        public DataSet Data
        {
            get
            {
                return this.data_;
            }
        }

        /// <summary>
        /// What exactly got updated (null if all).
        /// </summary>
        /// <value>Update data</value>
        public object ChangedVariable
        {
            get
            {
                return this.chgVar_;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataChangedEventArgs"/> class.
        /// </summary>
        /// <param name="data">Changed data set.</param>
        /// <param name="chgVar">Changed variable (null if all).</param>
        public DataChangedEventArgs(DataSet data, object chgVar)
        {
            // The data set is the sender itself, so listeners of several data sets can tell which
            // one raised the event.
            this.data_ = data;
            // A null value here means the whole data set should be treated as changed, as sent
            // when edit mode ends.
            this.chgVar_ = chgVar;
        }
    }
}
