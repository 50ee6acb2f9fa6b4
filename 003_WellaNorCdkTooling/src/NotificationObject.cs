/*
 * Raises PropertyChanged either from a plain name or from a lambda that reads an instance
 * property, so derived classes can name properties without string literals. The lambda form checks
 * the expression's shape and then passes the property's name to the string form.
 */
namespace WellaNor.Cdk.Tooling
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Reflection;

	/// <summary>
	/// Base of the observable view items and view models: raises PropertyChanged for a property named
	/// by a lambda, as in <c>RaisePropertyChanged(() => Name)</c>.
	/// </summary>
	public abstract class NotificationObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call can't leave a null to invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException("propertyExpression");
			}

			var memberExpression = propertyExpression.Body as MemberExpression;
			if (memberExpression == null)
			{
				throw new ArgumentException(ApplicationResources.PropertySupport_NotMemberAccessExpression_Exception, "propertyExpression");
			}

			var property = memberExpression.Member as PropertyInfo;
			if (property == null)
			{
				throw new ArgumentException(ApplicationResources.PropertySupport_ExpressionNotProperty_Exception, "propertyExpression");
			}

			// Passing true also finds a non-public getter, so a private static property is
			// rejected as well.
			if (property.GetGetMethod(true).IsStatic)
			{
				throw new ArgumentException(ApplicationResources.PropertySupport_StaticExpression_Exception, "propertyExpression");
			}

			RaisePropertyChanged(property.Name);
		}
	}
}
