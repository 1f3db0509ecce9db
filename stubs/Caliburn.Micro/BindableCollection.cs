// Stand-in for Caliburn.Micro 3.x: an observable collection whose changes happen on the UI thread.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChangedEx, INotifyCollectionChanged
    {
        void AddRange(IEnumerable<T> items);

        void RemoveRange(IEnumerable<T> items);
    }

    /// <summary>
    /// ObservableCollection that makes its changes on the UI thread and adds or removes many items
    /// with one Reset notification.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        public BindableCollection()
        {
            IsNotifying = true;
        }

        public bool IsNotifying { get; set; }

        public void NotifyOfPropertyChange(string propertyName)
        {
            if (IsNotifying)
            {
                Execute.OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        public void Refresh()
        {
            Execute.OnUIThread(() =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected override void InsertItem(int index, T item)
        {
            Execute.OnUIThread(() => base.InsertItem(index, item));
        }

        protected override void SetItem(int index, T item)
        {
            Execute.OnUIThread(() => base.SetItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            Execute.OnUIThread(() => base.RemoveItem(index));
        }

        protected override void ClearItems()
        {
            Execute.OnUIThread(() => base.ClearItems());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnPropertyChanged(e);
            }
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var notifying = IsNotifying;
                IsNotifying = false;
                foreach (var item in items)
                {
                    base.InsertItem(Count, item);
                }
                IsNotifying = notifying;
                RaiseReset();
            });
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var notifying = IsNotifying;
                IsNotifying = false;
                foreach (var item in items)
                {
                    var index = IndexOf(item);
                    if (index >= 0)
                    {
                        base.RemoveItem(index);
                    }
                }
                IsNotifying = notifying;
                RaiseReset();
            });
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
