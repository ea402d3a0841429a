/*
 * Lets an element push one of its bindings to the source when Enter is pressed, with the attached
 * value naming which dependency property's binding to update. Setting the value hooks
 * PreviewKeyDown on the element. Once the element is loaded, a handler on its window's Closed
 * event unhooks the key handler and clears the attached value, so these static handlers drop the
 * element when its window goes away. For example, with TextBox.TextProperty as the value, Enter
 * commits the typed text without waiting for focus loss.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZalroRo.Common.Mvvm.View.Behavior
{
    /// <summary>
    /// テキストボックスなどでEnterキー押下時に束縛を更新するための振る舞いクラス
    /// </summary>
    public static class EnterKeyUpdateSourceBehavior
    {
        /// <summary>
        /// Bindingを更新させたいプロパティ（DependencyProperty型。このプロパティの束縛情報で更新を行います）
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceProperty =
            DependencyProperty.RegisterAttached("UpdatePropertySource", typeof(DependencyProperty),
                typeof(EnterKeyUpdateSourceBehavior), new UIPropertyMetadata(null, OnUpdatePropertySourceChanged));

        /// <summary>
        /// 依存プロパティ変更時の処理
        /// </summary>
        /// <param name="dpObj">コントロール</param>
        /// <param name="e">依存プロパティ変更引数</param>
        private static void OnUpdatePropertySourceChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            if (!(dpObj is FrameworkElement element))
                return;

            // Removing first keeps the handler subscribed at most once when the value changes from
            // one property to another, and leaves it removed when the new value is null.
            element.PreviewKeyDown -= Target_PreviewKeyDown;

            if (e.NewValue != null)
            {
                element.PreviewKeyDown += Target_PreviewKeyDown;

                // Declared before assignment so the lambda can refer to itself and remove its own
                // Closed subscription.
                Action<object, EventArgs> closedHandler = null;
                closedHandler = (sender1, e1) =>
                {
                    if (sender1 is Window w && closedHandler != null)
                    {
                        w.Closed -= closedHandler.Invoke;
                        closedHandler = null;
                    }

                    element.PreviewKeyDown -= Target_PreviewKeyDown;
                    BindingOperations.ClearBinding(element, UpdatePropertySourceProperty);
                    // Setting null re-enters this change handler with a null new value, which only
                    // unsubscribes the key handler again.
                    SetUpdateSourceProperty(element, null);
                    element = null;
                };

                Action<object, RoutedEventArgs> loadedHandler = null;
                loadedHandler = (sender, re) =>
                {
                    FrameworkElement owner = sender as FrameworkElement;
                    if (owner != null && loadedHandler != null)
                    {
                        owner.Loaded -= loadedHandler.Invoke;
                        loadedHandler = null;
                    }

                    // The window can only be found once the element sits in a loaded visual tree,
                    // which is why this runs from Loaded.
                    if (Window.GetWindow(owner) is Window window)
                    {
                        window.Closed += closedHandler.Invoke;
                    }
                };

                // An element that is already loaded will not raise Loaded again, so the handler
                // runs directly with the element as sender.
                if (!element.IsLoaded)
                    element.Loaded += loadedHandler.Invoke;
                else
                    loadedHandler(element, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// プロパティ取得処理
        /// </summary>
        /// <param name="obj">コントロール</param>
        /// <returns>Bindingを更新させたいプロパティ（DependencyProperty型。このプロパティの束縛情報で更新を行います）</returns>
        public static DependencyProperty GetUpdateSourceProperty(DependencyObject obj)
        {
            return (DependencyProperty)obj.GetValue(UpdatePropertySourceProperty);
        }

        /// <summary>
        /// プロパティ設定処理
        /// </summary>
        /// <param name="obj">コントロール</param>
        /// <param name="value">Bindingを更新させたいプロパティ（DependencyProperty型。このプロパティの束縛情報で更新を行います）</param>
        public static void SetUpdateSourceProperty(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdatePropertySourceProperty, value);
        }

        /// <summary>
        /// プレビューキーダウンイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">キーダウンイベント引数</param>
        private static void Target_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement target = sender as FrameworkElement;
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                // The property is read from the event's source, while the binding is looked up on
                // the element that registered the handler, so nothing happens unless the source
                // carries the attached value.
                DependencyProperty p = GetUpdateSourceProperty(e.Source as DependencyObject);

                if (p != null)
                {
                    BindingExpression bindingExpression = BindingOperations.GetBindingExpression(target, p);

                    if (bindingExpression != null)
                    {
                        bindingExpression.UpdateSource();
                        // The event is marked handled only after a binding was updated, so Enter
                        // keeps its normal effect on elements without such a binding.
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
