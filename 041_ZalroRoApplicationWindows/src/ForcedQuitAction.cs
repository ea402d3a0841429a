/*
 * Runs when a Prism interaction request fires, to force-quit the application's windows and report
 * back whether that worked. The request's Context is a Confirmation that Invoke fills in.
 * CloseAllWindow closes every window except Myself, newest first, and asks each WindowBase through
 * ForcedQuit whether it may go. ExistApplicationWindow then checks the live window list again.
 * Confirmed ends up true only if every window was closed and no window is left other than Myself
 * and the printer windows. CheckExistsMVVMWindow and CheckCloseMVVMWindow sort windows by their
 * exact runtime type.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.View;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 強制終了処理アクション
    /// </summary>
    class ForcedQuitAction : TriggerAction<DependencyObject>
    {
        /// <summary>自身プロパティー</summary>
        public static readonly DependencyProperty MyselfProperty =
            DependencyProperty.Register(
                  "Myself",
                  typeof(Window),
                  typeof(ForcedQuitAction));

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
        protected override void Invoke(object parameter)
        {
            // The parameter must be an InteractionRequestedEventArgs whose Context is a
            // Confirmation; with any other type, ira or confirmation becomes null and the next
            // dereference throws.
            var ira = parameter as InteractionRequestedEventArgs;
            Confirmation confirmation = ira.Context as Confirmation;

            // Confirmed first takes the sweep's result, which is false when Myself is unset or a
            // window's ForcedQuit refused.
            confirmation.Confirmed = CloseAllWindow();

            if (confirmation.Confirmed)
            {
                // A window's Close can leave it open, so a successful sweep is checked again
                // against the windows that actually remain.
                confirmation.Confirmed = !ExistApplicationWindow();
            }

            // Callback runs on every path that gets here, so the requester always receives the
            // Confirmation.
            ira.Callback();
        }

        /// <summary>
        /// ダイアログ以外のウィンドウをすべて閉じる
        /// </summary>
        /// <returns>処理結果</returns>
        private bool CloseAllWindow()
        {
            // Without Myself there is no window to keep, so nothing is closed and the result is
            // false.
            if (Myself == null)
            {
                return false;
            }

            // 後に開いたウィンドウから閉じるため、後開き順にならんだリストオブジェクトを用意
            List<Window> windows = new List<Window>();
            // The windows are copied into a List so the order can be reversed before closing.
            foreach (Window win in System.Windows.Application.Current.Windows)
            {
                windows.Add(win);
            }
            windows.Reverse();

            // 自分自身以外のウィンドウを沈める
            foreach (Window window in windows)
            {
                if (window == Myself)
                {
                    continue;
                }

                // Only WindowBase-derived windows are asked. A false from ForcedQuit stops the
                // loop at once: windows already closed stay closed and the rest stay open.
                WindowBase wb = window as WindowBase;
                if (wb != null && wb.ForcedQuit() == false)
                {
                    return false;
                }

                // An exception from Close is swallowed so the sweep goes on. That window still
                // counts as closed here, and ExistApplicationWindow checks it again afterwards.
                try
                {
                    window.Close();
                }
                catch
                {
                }
            }

            // 閉じずみとして返却
            return true;
        }

        /// <summary>
        /// ダイアログ以外のウィンドウが存在するかをチェックする
        /// </summary>
        /// <returns>True:ダイアログ以外のウィンドウが存在する</returns>
        private bool ExistApplicationWindow()
        {
            // アプリケーションウィンドウが存在するか確認
            foreach (Window win in System.Windows.Application.Current.Windows)
            {
                // The first window that is not Myself and not one of the two printer window types
                // makes the result true, which Invoke turns into Confirmed = false.
                if (win != Myself && !(win is PrinterWindow) && !(win is PrinterModeSelectionWindow))
                {
                    // Currentから取得できるウィンドウ一覧には自身と、
                    // 印刷用のウィンドウが含まれるが、それは除外する
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 遷移先スクリーンがExitを呼び出す、必要なスクリーンなのかどうかを判断する
        /// </summary>
        /// <param name="win">チェック対象のウィンドウ</param>
        /// <param name="mySelf">遷移先のウィンドウ</param>
        private bool CheckExistsMVVMWindow(Window win, Window mySelf)
        {
            // Compares exact types with GetType, so subclasses fall through to the final else. The
            // result is true for FileOpenWizardWindow and OptionSettingWindow and false for every
            // other type.
            bool isCheck = true;

            // ビジネス系Window
            if (win.GetType() == typeof(FileOpenWizardWindow))
            {
                isCheck = true;
            }

            // 操作系Window
            else if (win.GetType() == typeof(MainToolBarWindow))
            {
                isCheck = false;
            }
            else if (win.GetType() == typeof(SelectMotorEncoderWindow))
            {
                isCheck = false;
            }

            // 設定系Window
            else if (win.GetType() == typeof(OptionSettingWindow))
            {
                isCheck = true;
            }

            // ビジネス系以外はすべてExitをチェックしないで終了する
            else
            {
                isCheck = false;
            }

            return isCheck;
        }

        /// <summary>
        /// 遷移先スクリーンがExitを呼び出す、必要なスクリーンなのかどうかを判断する
        /// </summary>
        /// <param name="win">チェック対象のウィンドウ</param>
        /// <param name="mySelef">遷移先のウィンドウ</param>
        private bool CheckCloseMVVMWindow(Window win, Window mySelef)
        {
            // For the MainToolBar and SelectMotorEncoder cases the result is the inverse of the
            // view model's ForcedQuit: a false from ForcedQuit gives true.
            bool isClose = true;

            // ビジネス系Window
            if (win.GetType() == typeof(FileOpenWizardWindow))
            {
                // A FileOpenWizardWindow's model ForcedQuit still runs here. After that, the
                // second if-chain's final else sets isClose to true.
                if (((win.DataContext as ZalroRo.Application.Windows.ViewModel.FileOpenWizardViewModel).fileOpenWizardModelInstance.ForcedQuit()) == false)
                {
                    isClose = true;
                }
                else
                {
                    isClose = false;
                }
            }

            // 操作系Window
            if (win.GetType() == typeof(MainToolBarWindow))
            {
                if (((win.DataContext as ZalroRo.Application.Windows.ViewModel.MainToolBarViewModel).ForcedQuit()) == false)
                {
                    isClose = true;
                }
                else
                {
                    isClose = false;
                }
            }
            else if (win.GetType() == typeof(SelectMotorEncoderWindow))
            {
                if (((win.DataContext as ZalroRo.Application.Windows.ViewModel.SelectMotorEncoderViewModel).ForcedQuit()) == false)
                {
                    isClose = true;
                }
                else
                {
                    isClose = false;
                }
            }

            // 設定系Window
            else if (win.GetType() == typeof(OptionSettingWindow))
            {
                // isClose starts as true, so an OptionSettingWindow yields true whether or not its
                // DataContext is an OptionSettingViewModel.
                if (((win.DataContext as ZalroRo.Application.Windows.ViewModel.OptionSettingViewModel)) != null)
                {
                    isClose = true;
                }
            }

            // ビジネス系以外はすべてExitをチェックしないで終了する
            else
            {
                isClose = true;
            }

            return isClose;
        }
    }
}
