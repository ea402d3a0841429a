using System;

namespace ZalroRo.Common.Data
{
    /// <summary>
    /// Base class for all data classes.
    /// </summary>
    public abstract class DataSet
    {
        /// <summary>
        /// Handler that is dispatched when the data has a significant change.
        /// </summary>
        public EventHandler<DataChangedEventArgs> DataChanged;

        /// <summary>
        /// Boolean if the dispatching of the ChangeEvent is locked or not.
        /// Set this bool to true if you're making a lot of edits and only need to be updated at the end.
        /// This way the dataevent is only dispatched when you set this variable back to false.
        /// </summary>
        private bool editMode_;

        /// <summary>
        /// Boolean if the dispatching of the ChangeEvent is locked or not.
        /// Set this bool to true if you're making a lot of edits and only need to be updated at the end.
        /// This way the dataevent is only dispatched when you set this variable back to false.
        /// </summary>
        /// <value><c>true</c> if edit mode; otherwise, <c>false</c>.</value>
        public bool EditMode
        {
            get
            {
                return this.editMode_;
            }

            set
            {
                // The flag is stored before firing, so FireDataChangedEvent sees edit mode off and
                // dispatches. Setting false always fires, even if edit mode was already off.
                this.editMode_ = value;

                if (!value)
                {
                    // Passing null tells listeners that everything may have changed, since
                    // individual edits made during edit mode were not reported.
                    this.FireDataChangedEvent(null);
                }
            }
        }

        /// <summary>
        /// Dispatch the DataChangedEvent.
        /// </summary>
        /// <param name="chgVar">Changed variable (null if all).</param>
        protected void FireDataChangedEvent(object chgVar)
        {
            // While edit mode is on, changes are dropped rather than queued; the single
            // notification comes when EditMode is set back to false.
            if (!this.EditMode)
            {
                // Copying the delegate to a local keeps a handler removed on another thread from
                // turning it null between the check and the call.
                EventHandler<DataChangedEventArgs> handler = this.DataChanged;

                if (handler != null)
                {
                    var e = new DataChangedEventArgs(this, chgVar);

                    handler(this, e);
                }
            }
        }
    }
}
