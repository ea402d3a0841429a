/*
 * Runs on an interaction request when the user goes back to the precondition screen, and closes
 * every window except Myself and any SelectMotorEncoderWindow. Confirmed starts as true. If a
 * window is still visible after Close, the sweep stops and Confirmed becomes false. Any exception
 * ends the sweep silently, and the callback always runs.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.View;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 事前条件画面戻り時解放処理アクション
    /// </summary>
    class GoBackForcedQuitAction : TriggerAction<DependencyObject>
    {
        /// <summary>自身プロパティー</summary>
        public static readonly DependencyProperty MyselfProperty =
            DependencyProperty.Register(
                  "Myself",
                  typeof(Window),
                  typeof(GoBackForcedQuitAction));

        /// <summary>
        /// 自身プロパティー取得／設定
        /// </summary>
        public Window Myself
        {
            get
            {
                return (Window)GetValue(MyselfProperty);
            }
            set
            {
                SetValue(MyselfProperty, value);
            }
        }

        /// <summary>
        /// 実際の強制終了処理処理
        /// </summary>
        /// <param name="parameter">実行パラメータ</param>
        protected override void Invoke(object parameter)
        {
            bool windowVisible = false;

            var ira = parameter as InteractionRequestedEventArgs;
            Confirmation confirmation = ira.Context as Confirmation;

            // The default is true, so an unset Myself, or an exception thrown before any window is
            // found still visible, still reports confirmed.
            confirmation.Confirmed = true;

            if (Myself != null)
            {
                try
                {
                    foreach (Window win in System.Windows.Application.Current.Windows)
                    {
                        // The motor/encoder selection window is kept open along with Myself.
                        if (win != Myself && win.GetType() != typeof(SelectMotorEncoderWindow))
                        {
                            win.Close();
                            // If the window is still visible after Close, its closing did not go
                            // through. The loop breaks, so later windows are not closed.
                            if (win.IsVisible == true)
                            {
                                windowVisible = true;
                                break;
                            }
                        }
                    }

                    if (windowVisible == true)
                    {
                        confirmation.Confirmed = false;
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // Callback runs on every path so the requester always gets the Confirmation back.
            ira.Callback();
        }
    }
}
