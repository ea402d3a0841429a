/*
 * Closes every application window except the one bound to Myself when a Prism interaction request
 * fires, and reports the result through the request's Confirmation. Invoke runs CloseAllWindow
 * first, and that pass stops at the first WindowBase that refuses ForcedQuit. Only when the pass
 * finishes does ExistApplicationWindow look for remaining windows other than Myself and the two
 * printer window types. Confirmed ends true only when the pass finished and no such window is
 * left; the callback runs after Confirmed is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

using Microsoft.Practices.Prism.Interactivity.InteractionRequest;


using ZalroRo.Application.Windows;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>強制終了アクションクラス</summary>
    public class ForcedQuitAction : TriggerAction<DependencyObject>
    {
        #region TargetProperty関連
        /// <summary>
        /// 閉じる対象から除く自身のウィンドウを取得または設定します。
        /// </summary>
        public Window Myself
        {
            get { return (Window)GetValue(MyselfProperty); }
            set { SetValue(MyselfProperty, value); }
        }

        /// <summary>
        /// 自身のウィンドウの依存プロパティを取得します。
        /// </summary>
        public static readonly DependencyProperty MyselfProperty =
            DependencyProperty.Register("Myself", typeof(Window), typeof(ForcedQuitAction), new PropertyMetadata(null));
        #endregion TargetProperty関連

        /// <summary>
        /// Showイベントが呼び出された時に実行されるメソッド
        /// </summary>
        /// <param name="parameter"></param>
        protected override void Invoke(Object parameter)
        {
            // 送られてきたパラメータ情報を取得します。
            InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;

            // 送られてきたコンテキスト情報を戻り値付のダイアログ情報として受け取ります。
            Confirmation confirmation = args.Context as Confirmation;

            // 全てのウィンドウを閉じます
            confirmation.Confirmed = CloseAllWindow();

            // A finished pass can still end as false here, for example when a window whose Close
            // threw is still listed.
            if (confirmation.Confirmed == true)
            {
                // 他にウィンドウが開いていないか確認
                confirmation.Confirmed = (ExistApplicationWindow() == false);
            }

            // コールバックによって処理が完了していることを通知します
            args.Callback();
        }

        /// <summary>
        /// 全てのウィンドウを閉じる処理を行います。
        /// </summary>
        /// <returns>成功・失敗結果</returns>
        private Boolean CloseAllWindow()
        {
            // アプリケーションの開いているウィンドウを１つ１つ取得します。
            List<Window> windows = new List<Window>();
            // Closing windows inside the loop below cannot change this separate list while it is
            // being iterated.
            foreach(Window target in System.Windows.Application.Current.Windows)
            {
                windows.Add(target);
            }
            // Windows are closed starting from the last entry of the application's collection.
            windows.Reverse();
            foreach (Window target in windows)
            {
                // 自身のウィンドウの場合は閉じません
                if (target == Myself)
                {
                    continue;
                }
                // If ForcedQuit returns false, the whole pass stops at once. This window and any
                // later ones stay open, while earlier ones stay closed.
                WindowBase window = target as WindowBase;
                ViewModel model = null;
                // クローズできるもののみ処理する
                if (window != null)
                {
                    // ウィンドウを閉じます。
                    if (!window.ForcedQuit())
                    {
                        // false終了の場合は中止
                        return false;
                    }
                }
                else
                {
                    // ビューモデルを取得
                    model = target.DataContext as ViewModel;
                    // Other window types are not asked whether they may close. Their ViewModel,
                    // when the DataContext is one, is flagged IsForcedQuit before Close.
                    if (model != null)
                    {
                        model.IsForcedQuit = true;
                    }
                }

                // ウィンドウを閉じます
                try
                {
                    // Exceptions from Close are discarded and the loop moves on, so the result is
                    // not turned to false here.
                    target.Close();
                }
                catch
                {
                    // 例外は握りつぶす。
                }
            }
            // 成功
            return true;
        }

        /// <summary>
        /// 他のウィンドウが存在するか。
        /// </summary>
        /// <returns>True：存在する、false：存在しない</returns>
        private bool ExistApplicationWindow()
        {
            foreach (Window target in System.Windows.Application.Current.Windows)
            {
                if ((target != Myself))
                {
                    // PrinterWindow and PrinterModeSelectionWindow instances do not count as
                    // remaining windows.
                    if (!(target is PrinterWindow) && !(target is PrinterModeSelectionWindow))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
