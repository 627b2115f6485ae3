using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Intel.SBA.Common.UI
{
    /// <summary>
    /// Base of the view models: tells bound views which property changed.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly bool _throwOnInvalidPropertyName;

        public ViewModelBase()
            : this(false)
        {
        }

        /// <param name="throwOnInvalidPropertyName">Throw when a change is raised for a property this object does not have.</param>
        public ViewModelBase(bool throwOnInvalidPropertyName)
        {
            _throwOnInvalidPropertyName = throwOnInvalidPropertyName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (_throwOnInvalidPropertyName && TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                throw new ArgumentException("Invalid property name: " + propertyName, "propertyName");
            }
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>Raises the change of the property named by the expression, e.g. () => Name.</summary>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            NotifyPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
