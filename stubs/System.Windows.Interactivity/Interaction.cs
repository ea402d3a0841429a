// Stand-in for Blend's interactivity library (System.Windows.Interactivity.dll, XML namespace
// http://schemas.microsoft.com/expression/2010/interactivity), which NuGet does not serve here.
// Only the members the project calls: the Interaction.Triggers/Behaviors attached collections,
// which attach their items to the element, triggers that run their actions, and the TriggerAction
// and Behavior bases. Triggers, actions, behaviors and their collections are Freezables, as in the
// real library, so bindings on them see the element's DataContext.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Attached collections of triggers and behaviors. Each collection is created on first read and
    /// attaches what it holds to the element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata());

        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata());

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }

    /// <summary>
    /// A collection whose items are attached to the collection's element, also those added later.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = dependencyObject;
            foreach (T item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (T item in this)
            {
                item.Detach();
            }
            this.AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.AssociatedObject == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    item.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    item.Attach(this.AssociatedObject);
                }
            }
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    /// <summary>
    /// Base of the objects that attach to an element.
    /// </summary>
    public abstract class AttachedObject : Animatable
    {
        public DependencyObject AssociatedObject { get; private set; }

        public virtual void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = dependencyObject;
            this.OnAttached();
        }

        public virtual void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }

    /// <summary>
    /// Adds behaviour to the element it is attached to.
    /// </summary>
    public abstract class Behavior : AttachedObject
    {
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>
    /// Work that a trigger runs, with the parameter the trigger passes (for an event trigger, the
    /// event's arguments).
    /// </summary>
    public abstract class TriggerAction : AttachedObject
    {
        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>
    /// Runs its actions, in order, when it fires. Its actions are attached to the trigger's element.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        protected TriggerBase()
        {
            this.SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)this.GetValue(ActionsPropertyKey.DependencyProperty); }
        }

        public override void Attach(DependencyObject dependencyObject)
        {
            base.Attach(dependencyObject);
            this.Actions.Attach(dependencyObject);
        }

        public override void Detach()
        {
            this.Actions.Detach();
            base.Detach();
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in this.Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Fires on the event named EventName of SourceObject, or of the element when SourceObject is
    /// not set (CLR events, and routed events through their CLR wrappers), passing the event's
    /// arguments to its actions.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new FrameworkPropertyMetadata("Loaded"));

        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger), new FrameworkPropertyMetadata(OnSourceObjectChanged));

        private object source_;
        private Delegate handler_;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            this.EventName = eventName;
        }

        public string EventName
        {
            get { return (string)this.GetValue(EventNameProperty); }
            set { this.SetValue(EventNameProperty, value); }
        }

        public object SourceObject
        {
            get { return this.GetValue(SourceObjectProperty); }
            set { this.SetValue(SourceObjectProperty, value); }
        }

        protected override void OnAttached()
        {
            this.HookEvent(this.SourceObject ?? this.AssociatedObject);
        }

        protected override void OnDetaching()
        {
            this.HookEvent(null);
        }

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject != null)
            {
                trigger.HookEvent(e.NewValue ?? trigger.AssociatedObject);
            }
        }

        private void HookEvent(object source)
        {
            if (this.source_ != null && this.handler_ != null)
            {
                this.source_.GetType().GetEvent(this.EventName).RemoveEventHandler(this.source_, this.handler_);
            }
            this.source_ = source;
            this.handler_ = null;
            // A source without the event (e.g. the element, before a SourceObject binding resolves) is skipped.
            var eventInfo = source?.GetType().GetEvent(this.EventName);
            if (eventInfo == null)
            {
                return;
            }
            this.handler_ = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(this.OnEvent), Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance));
            eventInfo.AddEventHandler(source, this.handler_);
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            this.InvokeActions(eventArgs);
        }
    }
}
