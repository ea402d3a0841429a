using System;
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// InteractionRequestの通知をDispatcherのスレッドで処理するTriggerActionの基底クラス
    /// </summary>
    public abstract class DispatcherTriggerAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Runs OnInvoked with the request's notification on this action's Dispatcher and waits for
        /// it, then calls the request's callback.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null) return;

            this.Dispatcher.Invoke(new Action(() => this.OnInvoked(args.Context as InteractionRequestNotification)));
            args.Callback();
        }

        /// <summary>
        /// 通知時の処理
        /// </summary>
        protected abstract void OnInvoked(InteractionRequestNotification n);
    }
}
