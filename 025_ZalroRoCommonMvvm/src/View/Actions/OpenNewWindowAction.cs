/*
 * Shows a window when the trigger fires. It takes settings from the incoming
 * OpenNewWindowNotification first, then from the action's own dependency properties, and otherwise
 * keeps the window's existing values. The window is either the bound TargetWindow or a new
 * instance of ShowWindowType. It must be among the application's windows, and when multiple
 * windows are not allowed, an existing window of the same type is activated instead. After a modal
 * dialog closes, its final title, size, position and related values are copied back into both the
 * notification and the action. The next invocation then starts from them.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// 新しいWindowを開く
    /// </summary>
    public class OpenNewWindowAction : DispatcherTriggerAction
    {
        /// <summary>
        /// Every nullable property is registered with a null default. Null means "not specified",
        /// which lets the ?? chains fall through to the next source.
        /// </summary>
        private static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register(nameof(TargetWindow), typeof(Window), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty OwnerWindowProperty =
            DependencyProperty.Register(nameof(OwnerWindow), typeof(Window), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty ShowWindowTypeProperty =
            DependencyProperty.Register(nameof(ShowWindowType), typeof(Type), typeof(OpenNewWindowAction),
                new UIPropertyMetadata());
        private static readonly DependencyProperty IsModelessProperty =
            DependencyProperty.Register(nameof(IsModeless), typeof(bool?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty IsMultiWindowProperty =
            DependencyProperty.Register(nameof(IsMultiWindow), typeof(bool?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(double?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty TopProperty =
            DependencyProperty.Register(nameof(Top), typeof(double?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty LeftProperty =
            DependencyProperty.Register(nameof(Left), typeof(double?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register(nameof(Opacity), typeof(double?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(nameof(Visibility), typeof(Visibility?), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty TagProperty =
            DependencyProperty.Register(nameof(Tag), typeof(object), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        /// <summary>
        /// The only non-nullable setting. It defaults to true and controls whether OwnerWindow
        /// stays enabled after the window is shown.
        /// </summary>
        private static readonly DependencyProperty IsOwnerEnabledProperty =
            DependencyProperty.Register(nameof(IsOwnerEnabled), typeof(bool), typeof(OpenNewWindowAction),
                new PropertyMetadata(true));
        private static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.Register(nameof(WindowStartupLocation), typeof(WindowStartupLocation?),
                typeof(OpenNewWindowAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register(nameof(DataContext), typeof(object), typeof(OpenNewWindowAction),
                new PropertyMetadata(null));

        /// <summary>
        /// 表示対象ウィンドウ
        /// </summary>
        public Window TargetWindow
        {
            get => (Window)GetValue(TargetWindowProperty);
            set => SetValue(TargetWindowProperty, value);
        }

        /// <summary>
        /// 表示元ウィンドウ
        /// </summary>
        public Window OwnerWindow
        {
            get => (Window)GetValue(OwnerWindowProperty);
            set => SetValue(OwnerWindowProperty, value);
        }

        /// <summary>
        /// 表示対象ウィンドウの型
        /// </summary>
        public Type ShowWindowType
        {
            get => (Type)GetValue(ShowWindowTypeProperty);
            set => SetValue(ShowWindowTypeProperty, value);
        }

        /// <summary>
        /// 表示対象ウィンドウをモードレスで表示する（trueの場合）
        /// </summary>
        public bool? IsModeless
        {
            get => (bool?)GetValue(IsModelessProperty);
            set => SetValue(IsModelessProperty, value);
        }

        /// <summary>
        /// 同じ型のウィンドウの複数表示を許可する
        /// </summary>
        public bool? IsMultiWindow
        {
            get => (bool?)GetValue(IsMultiWindowProperty);
            set => SetValue(IsMultiWindowProperty, value);
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// 横サイズ
        /// </summary>
        public double? Width
        {
            get => (double?)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        /// <summary>
        /// 縦サイズ
        /// </summary>
        public double? Height
        {
            get => (double?)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// 上位置
        /// </summary>
        public double? Top
        {
            get => (double?)GetValue(TopProperty);
            set => SetValue(TopProperty, value);
        }

        /// <summary>
        /// 左位置
        /// </summary>
        public double? Left
        {
            get => (double?)GetValue(LeftProperty);
            set => SetValue(LeftProperty, value);
        }

        /// <summary>
        /// 透過
        /// </summary>
        public double? Opacity
        {
            get => (double?)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        /// <summary>
        /// 表示状態
        /// </summary>
        public Visibility? Visibility
        {
            get => (Visibility?)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        /// <summary>
        /// 任意保持オブジェクト
        /// </summary>
        public object Tag
        {
            get => GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        /// <summary>
        /// IsOwnerEnabled
        /// </summary>
        public bool IsOwnerEnabled
        {
            get => (bool)GetValue(IsOwnerEnabledProperty);
            set => SetValue(IsOwnerEnabledProperty, value);
        }

        /// <summary>
        /// WindowStartupLocation
        /// </summary>
        public WindowStartupLocation? WindowStartupLocation
        {
            get => (WindowStartupLocation?)GetValue(WindowStartupLocationProperty);
            set => SetValue(WindowStartupLocationProperty, value);
        }

        /// <summary>
        /// DataContext
        /// </summary>
        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }

        protected override void OnInvoked(InteractionRequestNotification n)
        {
            // Any other notification type is replaced by a fresh one whose settings are all null.
            // The action's own properties then decide everything, and the results written later do
            // not reach the caller.
            var openNewWindowNotification = n as OpenNewWindowNotification ?? new OpenNewWindowNotification();
            // Returns with Confirmed set to false when there is neither a window instance nor a
            // type to create one from.
            if (TargetWindow == null && ShowWindowType == null)
            {
                // 表示するべきWindowがない時
                openNewWindowNotification.Confirmed = false;
                return;
            }

            var window = TargetWindow;
            
            if (window == null)
            {
                // Requires a public parameterless constructor. A type that is not a Window gives
                // null here, which makes the membership check below fail.
                window = Activator.CreateInstance(ShowWindowType) as Window;

                // 動的生成したWindowをローカルのアプリケーションが保持していない場合に終了する
                var isApplicationWindow = false;
                // The new window counts only if it appears in Application.Current.Windows. A null
                // window never matches, so this path returns without touching Confirmed.
                foreach (Window appWindow in System.Windows.Application.Current.Windows)
                {
                    if (window == appWindow)
                    {
                        isApplicationWindow = true;
                        break;
                    }
                }

                if (!isApplicationWindow)
                {
                    return;
                }
            }

            // A closed window cannot be shown again, so once the target window closes the next
            // call creates a new window of its type.
            window.Closed += (sender, e) =>
            {
                // Clears TargetWindow only if it still points at this window. The ??= keeps a
                // ShowWindowType that was set explicitly and fills it in from the window's type
                // otherwise.
                if (TargetWindow == window)
                {
                    ShowWindowType ??= window.GetType();
                    TargetWindow = null;
                }
            };
            
            // Precedence runs from the notification, to the action, to true. For example, if the
            // notification gives null and IsMultiWindow is false, the result is false and the
            // single-window check below runs.
            var isMulti = openNewWindowNotification.IsMultiWindow ?? IsMultiWindow ?? true;
            if (isMulti == false)
            {
                foreach (Window appWindow in System.Windows.Application.Current.Windows)
                {
                    // Another open window of the same type wins. It is activated and this window
                    // is closed; if this window was TargetWindow, its Closed handler clears
                    // TargetWindow so that a later call creates a fresh instance.
                    if (appWindow.GetType() == window.GetType() && appWindow != window)
                    {
                        appWindow.Activate();
                        window.Close();
                        openNewWindowNotification.Confirmed = false;
                        return;
                    }
                }
            }

            // Defaults to a modal dialog when neither the notification nor the action specifies a
            // mode.
            var isModeless = openNewWindowNotification.IsModeless ?? IsModeless ?? false;
            
            // Values are applied before showing, so Owner and WindowStartupLocation take effect
            // when the window first appears.
            ApplyMessagePropertyeValues(openNewWindowNotification, window);
            
            // On unload the window's DataContext is cleared and the owner is re-enabled. This
            // undoes the IsOwnerEnabled setting applied after a modeless Show.
            window.Unloaded += (sender, e) =>
            {
                window.DataContext = null;
                if (OwnerWindow != null)
                {
                    OwnerWindow.IsEnabled = true;
                }
            };
            
            // A nullable comparison, so only an explicit true reaches Show. Show returns at once,
            // which is why no results are read back on this path.
            if (isModeless == true)
            {
                window.Show();
            }
            else
            {
                // ShowDialog blocks until the window closes. Result holds its DialogResult, and
                // the values read back afterwards are the window's final state.
                openNewWindowNotification.Result = window.ShowDialog();
                ApplyWindowPropertyValues(openNewWindowNotification, window);
            }
            
            if (OwnerWindow != null)
            {
                // On the modeless path this runs while the new window is open. With IsOwnerEnabled
                // false, the owner stays disabled until the Unloaded handler sets it back to true.
                OwnerWindow.IsEnabled = IsOwnerEnabled;
            }

            // Reports the mode that was actually used, after the notification and property values
            // have been resolved.
            openNewWindowNotification.IsModeless = isModeless;
        }

        /// <summary>
        /// Each value is taken from the notification, else the action's property, else the window's
        /// current value. For example, if n.Width is null and Width is 300, the window gets 300; if
        /// both are null, it keeps its own width. Owner comes only from OwnerWindow, and
        /// WindowStartupLocation is changed only when it has a value.
        /// </summary>
        protected virtual void ApplyMessagePropertyeValues(OpenNewWindowNotification n, Window window)
        {
            if (n != null && window != null)
            {
                window.Title = n.Title ?? Title ?? window.Title;
                window.Width = n.Width ?? Width ?? window.Width;
                window.Height = n.Height ?? Height ?? window.Height;
                window.Top = n.Top ?? Top ?? window.Top;
                window.Left = n.Left ?? Left ?? window.Left;
                window.Opacity = n.Opacity ?? Opacity ?? window.Opacity;
                window.Visibility = n.Visibility ?? Visibility ?? window.Visibility;
                window.Tag = n.Tag ?? Tag ?? window.Tag;
                window.DataContext = n.DataContext ?? DataContext ?? window.DataContext;
                window.Owner = OwnerWindow ?? window.Owner;
                if (WindowStartupLocation.HasValue)
                {
                    window.WindowStartupLocation = WindowStartupLocation.Value;
                }
            }
        }

        /// <summary>
        /// Each chained assignment copies a window value into the action property and then the
        /// notification. If the user resized a dialog to 640 wide, Width becomes 640, and the next
        /// open without a notification width reuses 640. DataContext is not copied back.
        /// </summary>
        protected virtual void ApplyWindowPropertyValues(OpenNewWindowNotification n, Window window)
        {
            if (n != null && window != null)
            {
                n.Title = Title = window.Title;
                n.Width = Width = window.Width;
                n.Height = Height = window.Height;
                n.Top = Top = window.Top;
                n.Left = Left = window.Left;
                n.Opacity = Opacity = window.Opacity;
                n.Visibility = Visibility = window.Visibility;
                n.Tag = Tag = window.Tag;
            }
        }
    }
}
