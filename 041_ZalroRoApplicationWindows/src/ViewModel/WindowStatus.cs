/*
 * Record kept for each managed window. It holds either a Window or a view model, depending on
 * which constructor was used, plus a device-communication flag that can change later.
 */
using System.Windows;

using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// 指定の画面のシステム管理情報データです。
    /// </summary>
    public class WindowStatus
    {
        /// <summary>
        /// 管理している画面インスタンス。
        /// </summary>
        private Window managedWindow_;
        /// <summary>
        /// 管理しているViewModelインスタンス。
        /// </summary>
        private Common.Mvvm.ViewModel.ViewModel managedViewModel_;
        /// <summary>
        /// デバイスに通信中かどうか。
        /// </summary>
        private bool isDuringCommunication_;

        #region Constructor

        /// <summary>
        /// ウインドウ状態管理クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="win">表示中の対象画面。</param>
        public WindowStatus(Window win)
        {
            // Only the window is stored; ManagedViewModel stays null for a status built this way.
            this.managedWindow_ = win;
        }

        /// <summary>
        /// ウインドウ状態管理クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="vm">表示中の対象ViewModel。</param>
        public WindowStatus(Common.Mvvm.ViewModel.ViewModel vm)
        {
            // Only the view model is stored; ManagedWindow stays null, which matters to code that
            // casts ManagedWindow.
            this.managedViewModel_ = vm;
        }
 
        #endregion

        #region Property
        /// <summary>
        /// 管理している画面インスタンスを取得するためのパスです。
        /// </summary>
        public Window ManagedWindow
        {
            get { return this.managedWindow_; }
        }
        /// <summary>
        /// 管理しているViewModelインスタンスを取得するためのパスです。
        /// </summary>
        public Common.Mvvm.ViewModel.ViewModel ManagedViewModel
        {
            get { return this.managedViewModel_; }
        }
        /// <summary>
        /// デバイスに通信中かどうかを取得または設定します。
        /// </summary>
        public bool IsDuringCommunication
        {
            get { return this.isDuringCommunication_; }
            // The only value that can change after construction; ViewModelBase sets it through
            // CommunicationToDeviceOn and CommunicationToDeviceOff.
            set { this.isDuringCommunication_ = value; }
        }

        #endregion
    }
}
