/*
 * Wraps a model object so that dynamic member access reads and writes the model's properties by
 * name through reflection. Each lookup searches the model type first and then the interfaces it
 * implements, so explicitly implemented interface properties can also be reached. A successful
 * write raises PropertyChanged with the member name, so bindings on the wrapper refresh.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Reflection;

namespace ZalroRo.Common.Mvvm.ViewModel
{
	/// <summary>
	/// マルチバインドにおける DynamicObject の親として Model にアクセスすることをサポートするのに使用します。
	/// </summary>
	/// <remarks>
	/// Model は名前付きのプロパティを持っていなければならないことに注意してください。
	/// </remarks>
	/// <typeparam name="T">Model 型</typeparam>
	public class DynamicViewModel<T> : DynamicObject, INotifyPropertyChanged where T : class
	{
		private T model_;

		public T Model => this.model_;

		public DynamicViewModel( T model )
		{
			this.model_ = model;
		}

		#region INotifyPropertyChanged のメンバ

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// プロパティ変更通知を送る、仮想関数。
		/// 派生クラスでオーバーライドすることによって、プロパティ変更の追加アクションを実装することが出来る。
		/// </summary>
		/// <param name="name">変更されたプロパティ名</param>
		[System.Diagnostics.DebuggerStepThrough]
		protected virtual void OnPropertyChanged( string name )
		{
			var h = this.PropertyChanged;
			if ( h != null ) h( this, new PropertyChangedEventArgs( name ) );
		}
		#endregion

		/// <summary>
		/// Returning false for an unknown name hands the failure back to the dynamic binder instead
		/// of producing a value.
		/// </summary>
		public override bool TryGetMember( GetMemberBinder binder, out object result )
		{
			string propertyName = binder.Name;
			PropertyInfo property = GetReadableProperty( typeof (T), propertyName );
			if ( property == null )
			{
				result = null;
				return false;
			}
			result = property.GetValue( this.model_, null );
			return true;
		}

		/// <summary>
		/// Checks type T first and requires CanRead there. It then returns the first interface
		/// property with that name, without checking CanRead.
		/// </summary>
		private PropertyInfo GetReadableProperty( Type t, string propertyName )
		{
			PropertyInfo property = t.GetProperty( propertyName );
			if ( property != null && property.CanRead ) return property;
			foreach ( var type in t.GetInterfaces() )
			{
				property = type.GetProperty( propertyName );
				if ( property != null ) return property;
			}
			return null;
		}

		/// <summary>
		/// PropertyChanged is raised after every successful write, even when the new value equals
		/// the old one, and never when no property matches.
		/// </summary>
		public override bool TrySetMember( SetMemberBinder binder, object value )
		{
			string propertyName = binder.Name;
			PropertyInfo property = GetWriteableProperty( typeof (T), propertyName );
			if ( property == null )
			{
				return false;
			}

			// The value is passed without conversion, so it must already be assignable to the
			// property's type or reflection throws.
			property.SetValue( this.model_, value, null );
			this.OnPropertyChanged( propertyName );
			return true;
		}

		/// <summary>
		/// Same search order as GetReadableProperty, but the CanWrite check applies only to the
		/// property found on T itself.
		/// </summary>
		private PropertyInfo GetWriteableProperty( Type t, string propertyName )
		{
			PropertyInfo property = t.GetProperty( propertyName );
			if ( property != null && property.CanWrite ) return property;
			foreach ( var type in t.GetInterfaces() )
			{
				property = type.GetProperty( propertyName );
				if ( property != null ) return property;
			}
			return null;
		}
	}
}
