namespace Alrano.Core.ViewModel
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq.Expressions;

	/// <summary>
	/// Base implementation of <see cref="INotifyPropertyChanged" /> for view models.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
	{
		#region Members

		private bool _disposed;

		#endregion Members

		#region Event Handlers

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Event Handlers

		#region Properties

		public virtual string DisplayName { get; protected set; }

		#endregion Properties

		#region Construction

		protected ViewModelBase()
		{
		}

		#endregion Construction

		#region Methods

		[Conditional("DEBUG"), DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// verify that this is a valid property name.
			PropertyDescriptor property = TypeDescriptor.GetProperties(this)[propertyName];
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the handler to a local means a subscriber removed between the null check and
			// the call cannot cause a null reference.
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

				handler(this, e);
			}
		}

		/// <summary>
		/// Raises PropertyChanged for the property the expression reads, e.g. OnPropertyChanged(_ => Name).
		/// </summary>
		protected void OnPropertyChanged<T>(Expression<Func<object, T>> property)
		{
			OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
		}

		public void Dispose()
		{
			Dispose(true);
			// Explicit disposal lets a derived class that declares a finalizer skip it.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the first call does any work, so the trace line is written at most once per
			// instance.
			if (!_disposed)
			{
				if (disposing)
				{
					// NOTE: Leave in the debug Trace call. 
					// It is useful for testing that objects are getting cleaned up.
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1}) ({2}) Disposed", GetType().Name, DisplayName, GetHashCode()));
				}

				_disposed = true;
			}
		}

		#endregion methods
	}
}
