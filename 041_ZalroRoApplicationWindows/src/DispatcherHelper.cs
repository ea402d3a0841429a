using System.Windows.Threading;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// DoEvents pushes a nested frame that only ends once every queued operation above Background
    /// priority has run, letting pending layout and rendering happen.
    /// </summary>
    public class DispatcherHelper
    {
        /// <summary>
        /// update All UI
        /// </summary>
        /// <remarks>
        /// usage:
        /// textBox.Text = System.DateTime.Now.GetDateTimeFormats('O')[0];
        /// ZalroRo.Application.Windows.DispatcherHelper.DoEvents();
        /// </remarks>
        public static void DoEvents()
        {
            // Create a frame to push.
            DispatcherFrame frame = new DispatcherFrame();
            // Invoke the exit callback at Background priority.
            DispatcherOperation dispatOper = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);           //更新UI最常用的Background
            // Push frames until we're signalled an exit request has been made.
            Dispatcher.PushFrame(frame);
            // If the frame was left before the Background callback ran, the queued callback is
            // aborted so it cannot end a later frame.
            if (dispatOper.Status != DispatcherOperationStatus.Completed)
            {
                dispatOper.Abort();
            }
        }

        // Cache the callback to avoid instantiation each time
        // we do the wireup operation
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        /// <summary>
        /// Ending the frame lets PushFrame return in DoEvents.
        /// </summary>
        private static object ExitFrame(object state)
        {
            (state as DispatcherFrame).Continue = false;
            return null;
        }
    }
}
