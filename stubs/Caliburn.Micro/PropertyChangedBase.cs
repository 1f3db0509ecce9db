// Stand-in for Caliburn.Micro 3.x: property change notification raised on the UI thread when
// there is one, with the OnPropertyChanged forms the client calls beside CM's own.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    /// <summary>
    /// An object that raises PropertyChanged and can stop doing so.
    /// </summary>
    public interface INotifyPropertyChangedEx : INotifyPropertyChanged
    {
        bool IsNotifying { get; set; }

        void NotifyOfPropertyChange(string propertyName);

        void Refresh();
    }

    /// <summary>
    /// Base of every view model: raises PropertyChanged through the UI thread.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChangedEx
    {
        public PropertyChangedBase()
        {
            IsNotifying = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsNotifying { get; set; }

        /// <summary>
        /// Tells bindings that every property changed.
        /// </summary>
        public virtual void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            if (IsNotifying && PropertyChanged != null)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(MemberName(property));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            OnUIThread(() => PropertyChanged?.Invoke(this, e));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            NotifyOfPropertyChange(propertyName);
        }

        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(MemberName(property));
        }

        /// <summary>
        /// The <c>this.OnPropertyChanged(_ => X)</c> form; the lambda's parameter is not used.
        /// </summary>
        protected void OnPropertyChanged<TProperty>(Expression<Func<object, TProperty>> property)
        {
            NotifyOfPropertyChange(MemberName(property));
        }

        protected virtual void OnUIThread(System.Action action)
        {
            action.OnUIThread();
        }

        /// <summary>
        /// Stores the value and notifies when it differs from the old one.
        /// </summary>
        /// <returns>true when the value changed</returns>
        public virtual bool Set<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }
            oldValue = newValue;
            NotifyOfPropertyChange(propertyName ?? string.Empty);
            return true;
        }

        private static string MemberName(LambdaExpression property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
