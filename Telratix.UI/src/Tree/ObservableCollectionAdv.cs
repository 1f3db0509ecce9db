/*
 * Adds bulk insert and remove to ObservableCollection. Each range call edits the underlying list
 * in one step, then raises Count and indexer property changes and a single Reset collection
 * change, in place of one notification per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Telratix.UI.Tree {
	public class ObservableCollectionAdv<T> : ObservableCollection<T> {
		public void RemoveRange(int index, int count) {
			CheckReentrancy();

			// Items is cast to List<T> so its own range method can be used; a failed cast leaves
			// items null.
			List<T> items = (this.Items as List<T>);//Actually List<T>.RemoveRange is much faster than ObservableCollection<T>.RemoveAt)

			items.RemoveRange(index, count);

			OnReset();
		}
		public void InsertRange(int index, IEnumerable<T> collection) {
			CheckReentrancy();

			List<T> items = (this.Items as List<T>);//Actually List<T>.InsertRange is much faster than ObservableCollection<T>.Insert)

			items.InsertRange(index, collection);

			OnReset();
		}
		void OnReset() {
			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			// Reset tells listeners to reread the whole list, since no single Add or Remove event
			// describes a range.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		void OnPropertyChanged(string propertyName) {
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

	}
}
