using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZalroRo.Common.Windows
{
    public partial class SimpleDialog
    {
        /// <summary>
        /// Follow-up text of the dialog being shown by the overload below (one dialog per thread at a time).
        /// </summary>
        [ThreadStatic]
        private static Tuple<string, Color> pendingSubMessage_;

        /// <summary>
        /// Shows message and, on a new line, subMessage in subMessageColor.
        /// </summary>
        public static SimpleDialogResult Show(string title, string message, string subMessage, Color subMessageColor, SimpleDialogType type, Window owner)
        {
            pendingSubMessage_ = Tuple.Create(subMessage, subMessageColor);
            try
            {
                return ShowDialog(owner, title, message, type);
            }
            finally
            {
                pendingSubMessage_ = null;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (pendingSubMessage_ != null && !string.IsNullOrEmpty(pendingSubMessage_.Item1))
            {
                this.MainText.Inlines.Add(new LineBreak());
                this.MainText.Inlines.Add(new Run(pendingSubMessage_.Item1) { Foreground = new SolidColorBrush(pendingSubMessage_.Item2) });
            }
        }
    }
}
