using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Represents the observable base.
    /// </summary>
    [Serializable]
	public abstract class ObservableBase : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members
        /// <summary>
        /// PropertyChanged.
        /// </summary>
		[field: NonSerializedAttribute()]
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged.
        /// </summary>
        /// <param name="e">e.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
            // The handler is copied first so a subscriber removed between the null check and the
            // call cannot cause a null call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
		}

        /// <summary>
        /// RaisePropertyChanged.
        /// </summary>
        /// <typeparam name="T">T.</typeparam>
        /// <param name="propertyExpression">propertyExpression.</param>
		protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			// Takes a lambda like () => this.Name so a renamed property is caught by the compiler,
			// not left as a stale string.
			string propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
			this.RaisePropertyChanged(propertyName);
		}

		/// <summary>
        /// RaisePropertyChanged.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
		#endregion
        /// <summary>
        /// VerifyPropertyName.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
            // look up the property name among the public instance properties of this object
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
            }
		}
	}
}
