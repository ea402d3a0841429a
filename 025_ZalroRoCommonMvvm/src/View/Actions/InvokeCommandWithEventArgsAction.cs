/*
 * Lets an XAML trigger run an ICommand with the parameter that the trigger passes to Invoke, which
 * for an event trigger is the event's args. Assigning Command goes through the property-changed
 * callback, which moves the CanExecuteChanged subscription from the old command to the new one.
 * Each firing then goes through Invoke. A RoutedCommand is executed against CommandTarget, and any
 * other command is called directly.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// コマンドをEventArgsパラメータ付きで実行するアクション
    /// </summary>
    public sealed class InvokeCommandWithEventArgsAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// コマンド
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        /// <summary>
        /// CommandTarget
        /// </summary>
        private static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register(nameof(CommandTarget), typeof(object), typeof(InvokeCommandWithEventArgsAction), new PropertyMetadata(default(object)));
        
        /// <summary>
        /// コマンドターゲット
        /// </summary>
        public IInputElement CommandTarget
        {
            get => (IInputElement)GetValue(CommandTargetProperty);
            set => SetValue(CommandTargetProperty, value);
        }

        /// <summary>
        /// Command
        /// </summary>
        private static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandWithEventArgsAction), new PropertyMetadata(null, CommandChanged));
        /// <summary>
        /// Commandが変更された時に呼ばれるCallback関数
        /// </summary>
        static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InvokeCommandWithEventArgsAction)d).HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }


        /// <summary>
        /// Called from the Command property-changed callback with the previous and new values. The
        /// unsubscribe step must run first so that replacing the command never leaves a handler on
        /// the old one.
        /// </summary>
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }
            // Runs even when the old command is null, so the first assignment still subscribes.
            // Assigning null subscribes nothing.
            AddCommand(oldCommand, newCommand);
        }

        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            var handler = new EventHandler(CanExecuteCommandChanged);
            // A new delegate for the same method on the same instance compares equal to the one
            // added in AddCommand, so this removes that earlier subscription.
            oldCommand.CanExecuteChanged -= handler;
        }

        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            var handler = new EventHandler(CanExecuteCommandChanged);
            // Guards against Command being set to null, which reaches here as newCommand.
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += handler;
            }
        }

        /// <summary>
        /// Raised by the bound command's CanExecuteChanged. It re-queries CanExecute using the same
        /// routed or plain split as Invoke, and the answer is not stored.
        /// </summary>
        private void CanExecuteCommandChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                if (this.Command is RoutedCommand command)
                {
                    // A RoutedCommand needs a target to route from, so the plain ICommand overload
                    // is not used for it.
                    command.CanExecute(null, this.CommandTarget);
                }
                else
                {
                    this.Command.CanExecute(null);
                }
            }
        }
        
        /// <summary>
        /// The trigger's parameter is forwarded unchanged, so the command receives the EventArgs
        /// rather than a bound CommandParameter. Nothing happens while Command is null.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (this.Command != null)
            {
                if (this.Command is RoutedCommand command)
                {
                    // The routed command is executed from CommandTarget. When CommandTarget is
                    // null, WPF routes from the element that has keyboard focus.
                    command.Execute(parameter, this.CommandTarget);
                }
                else
                {
                    this.Command.Execute(parameter);
                }
            }
        }

        protected override void OnAttached()
        {
            // No setup is needed on attach, because the command subscription is made only through
            // the Command callback.
            base.OnAttached();
        }
    }
}
