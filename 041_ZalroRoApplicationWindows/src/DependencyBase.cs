/*
 * Gives DependencyObject subclasses a null-checked way to raise plain EventHandler events and a
 * way to read a member name from a lambda.
 */
namespace ZalroRo.Application.Windows
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;

    /// <summary>
    /// 依存プロパティベース
    /// </summary>
    public abstract class DependencyBase : DependencyObject
    {
        /// <summary>
        /// 値変更通知
        /// </summary>
        /// <param name="handler">ハンドラ</param>
        protected void RaiseEvent(EventHandler handler)
        {
            // A null handler means nobody subscribed, so nothing is raised; subscribers receive
            // this object as sender and a fresh EventArgs.
            if (handler != null)
            {
                handler.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// プロパティ名取得
        /// </summary>
        /// <typeparam name="T">プロパティの型</typeparam>
        /// <param name="e">プロパティ名取得したいプロパティのラムダ式</param>
        /// <returns>プロピティ名</returns>
        public string GetName<T>(Expression<Func<T>> e)
        {
            // The lambda body must be a direct member access: () => Count yields "Count", while a
            // body such as () => Count + 1 makes the cast throw InvalidCastException.
            return ((MemberExpression)e.Body).Member.Name;
        }
    }
}
