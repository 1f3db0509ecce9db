using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telratix.UI.Tree
{
	/// <summary>
	/// One row of a TreeList. Tag holds the row's data; Children are shown below the node while it
	/// is expanded. Top-level nodes hang under the tree's hidden root, so every shown node has a
	/// Parent.
	/// </summary>
	public class TreeNode : INotifyPropertyChanged {
		readonly TreeList _tree;
		bool _isExpanded;

		public TreeNode(object tag) {
			Tag = tag;
			Children = new NodeCollection(this);
		}

		internal TreeNode(TreeList tree) : this((object)null) {
			_tree = tree;
			_isExpanded = true;
		}

		public object Tag { get; set; }
		public TreeNode Parent { get; private set; }
		public Collection<TreeNode> Children { get; }
		public TreeList Tree { get { return Parent != null ? Parent.Tree : _tree; } }
		/// <summary>
		/// Depth below the hidden root: 0 for top-level nodes.
		/// </summary>
		public int Level { get { return Parent == null ? -1 : Parent.Level + 1; } }
		public bool IsExpandable { get { return Children.Count > 0; } }

		/// <summary>
		/// Expanding puts the shown descendants into the tree's rows right after this node;
		/// collapsing takes them out.
		/// </summary>
		public bool IsExpanded {
			get { return _isExpanded; }
			set {
				if (value == _isExpanded) return;
				if (!value && Tree != null) Tree.HideRows(this, 1);
				_isExpanded = value;
				if (value && Tree != null) Tree.ShowRows(this, 1);
				OnPropertyChanged("IsExpanded");
			}
		}

		/// <summary>
		/// This node's descendants that are rows while it and they are expanded, in row order.
		/// </summary>
		internal IEnumerable<TreeNode> ShownDescendants() {
			if (!_isExpanded) yield break;
			foreach (TreeNode child in Children) {
				yield return child;
				foreach (TreeNode node in child.ShownDescendants()) yield return node;
			}
		}

		/// <summary>
		/// True for the root and for a node whose ancestors are all expanded.
		/// </summary>
		internal bool IsShown { get { return Parent == null ? _tree != null : Parent._isExpanded && Parent.IsShown; } }

		public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string name) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Sets Parent on the nodes added and keeps the tree's rows in step with adds and removes.
		/// </summary>
		class NodeCollection : Collection<TreeNode> {
			readonly TreeNode _owner;
			public NodeCollection(TreeNode owner) { _owner = owner; }

			protected override void InsertItem(int index, TreeNode item) {
				item.Parent = _owner;
				base.InsertItem(index, item);
				if (_owner.Tree != null) _owner.Tree.ShowRows(item, 0);
				if (Count == 1) _owner.OnPropertyChanged("IsExpandable");
			}

			protected override void RemoveItem(int index) {
				TreeNode item = this[index];
				if (_owner.Tree != null) _owner.Tree.HideRows(item, 0);
				base.RemoveItem(index);
				item.Parent = null;
				if (Count == 0) _owner.OnPropertyChanged("IsExpandable");
			}

			protected override void SetItem(int index, TreeNode item) {
				RemoveItem(index);
				InsertItem(index, item);
			}

			protected override void ClearItems() {
				while (Count > 0) RemoveItem(Count - 1);
			}
		}
	}
}
