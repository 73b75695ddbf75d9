/*
 * Base class for view models that tell bound listeners a property changed, taking the property
 * name either as a string or from a lambda such as () => Title.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace IFCout_Cloud_AS
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected ViewModelBase()
		{
		}

		public static string GetPropertyName<T>(Expression<Func<T>> e)
		{
			// A lambda whose body is not a member access, such as () => a + b, fails this cast
			// with an InvalidCastException.
			return ((MemberExpression)e.Body).Member.Name;
		}

		protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			this.RaisePropertyChanged(ViewModelBase.GetPropertyName<T>(propertyExpression));
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			// With no subscribers, nothing is raised.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
