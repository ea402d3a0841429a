// Stand-in for Prism 4 (Microsoft.Practices.Prism.dll), which NuGet does not serve here. Only the
// members the project calls: interaction requests, which hand a notification and a callback to
// whatever listens to Raised (in the view, a trigger and its actions).
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Notification
    {
        public string Title { get; set; }
    }

    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        public Notification Context { get; private set; }

        /// <summary>
        /// Called by the listener when the interaction is done.
        /// </summary>
        public Action Callback { get; private set; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequest<T> : IInteractionRequest where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            this.Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            this.Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback(context)));
        }
    }
}
