/*
 * Attached behavior that, once a dependency property is assigned to an element through it, pushes
 * that property's binding back to its source when Enter is pressed. Assigning a non-null property
 * subscribes PreviewKeyDown and, once the element is loaded, hooks the Closed event of its parent
 * Window. Closing that window removes the key handler, clears the attached value and drops the
 * captured element. The two lambdas share captured variables and unsubscribe themselves on their
 * first run.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ZalroRo.Application.Windows.View.Behavior
{
    /// <summary>
    /// Enterキーを押すことでターゲットプロパティのソースを更新する添付ビヘイビア。
    /// </summary>
    public static class EnterKeyUpdateSourceBehavior
    {
        /// <summary>
        /// ターゲットプロパティを取得・設定します。
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceProperty =
            DependencyProperty.RegisterAttached(
                "UpdatePropertySource",
                typeof(DependencyProperty),
                typeof(EnterKeyUpdateSourceBehavior),
                new UIPropertyMetadata(null, OnUpdatePropertySourceChanged));
        /// <summary>
        /// ターゲットプロパティを取得します。
        /// </summary>
        public static DependencyProperty GetUpdateSourceProperty(DependencyObject obj)
        {
            return (DependencyProperty)obj.GetValue(UpdatePropertySourceProperty);
        }
        /// <summary>
        /// ターゲットプロパティを設定します。
        /// </summary>
        public static void SetUpdateSourceProperty(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdatePropertySourceProperty, value);
        }
        /// <summary>
        /// ターゲットプロパティ変更時の処理を行います。
        /// </summary>
        /// <param name="dpObj"></param>
        /// <param name="e"></param>
        private static void OnUpdatePropertySourceChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            // ターゲットがFrameworkElementでないなら無視する。
            FrameworkElement element = dpObj as FrameworkElement;
            if (element == null)
            {
                return;
            }
            // KeyDownイベントを登録
            element.PreviewKeyDown -= Target_PreviewKeyDown;
            if (e.NewValue != null)
            {
                element.PreviewKeyDown += Target_PreviewKeyDown;

                System.Action<object, System.EventArgs> closedHandler = null;
                closedHandler = (object sender1, System.EventArgs e1) =>
                {
                    // 親のWindowが閉じられたときに必ず実行することで、要素へのBindingClearを実施する。
                    Window window = sender1 as Window;
                    if (closedHandler != null)
                    {
                        // The handler removes itself from Closed and nulls its own reference, so
                        // the window no longer holds this closure.
                        window.Closed -= closedHandler.Invoke;
                        closedHandler = null;
                    }
                    // KeyDownのイベント解除
                    element.PreviewKeyDown -= Target_PreviewKeyDown;
                    // element接続のBinding解除
                    BindingOperations.ClearBinding(element, UpdatePropertySourceProperty);
                    SetUpdateSourceProperty(element, null);
                    element = null;
                };

                System.Action<object, RoutedEventArgs> loadedHandler = null;
                loadedHandler = (object sender, RoutedEventArgs re) =>
                {
                    // Viewに対して実行する。
                    FrameworkElement view = sender as FrameworkElement;
                    if (loadedHandler != null)
                    {
                        view.Loaded -= loadedHandler.Invoke;
                        loadedHandler = null;
                    }
                    // targetに到達する前にViewを閉じた場合を考慮して、上位ウィンドウを関知してクリアする。多分2重クリアの可能性もある。
                    Window parentWindow = Window.GetWindow(view);
                    if (parentWindow != null)
                    {
                        parentWindow.Closed += closedHandler.Invoke;
                    }
                };

                // 読み込み時に親ウィンドウのClosedイベントを登録する
                if (!element.IsLoaded)
                {
                    element.Loaded += loadedHandler.Invoke;
                }
                else
                {   // 既に読み込み済みなので直接実行する
                    // Called directly with the element as sender, so the Loaded removal inside
                    // does nothing and the Closed hook is added straight away.
                    loadedHandler.Invoke(element, new RoutedEventArgs());
                }
            }
        }
        /// <summary>
        /// Enterキー押下時にターゲットプロパティのソースを更新します。
        /// <para>
        /// KeyDownのイベントがエリア内に入ってきたら。
        /// </para>
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private static void Target_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // The property is read from e.Source, and PreviewKeyDown tunnels, so e.Source can
                // be a child. A child without the attached value gives null, and nothing is
                // updated. The binding itself is looked up on the element that holds the handler.
                DependencyProperty prop = GetUpdateSourceProperty(e.Source as DependencyObject);
                if (prop != null)
                {
                    BindingExpression binding = BindingOperations.GetBindingExpression(element, prop);
                    if (binding != null)
                    {
                        binding.UpdateSource();
                        // Marking the event handled stops Enter from reaching later handlers,
                        // including the bubbling KeyDown. The key is left unhandled when no
                        // binding exists.
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
