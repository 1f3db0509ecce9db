/*
 * A list row bound to a TreeNode that adds tree keyboard navigation. Right expands a collapsed
 * node or moves to its first child, Left collapses an expanded node or moves to its parent, and
 * Add and Subtract expand or collapse in place. Focus goes to the tree's generated container for
 * the target node; when no container exists yet, the node is stored in the tree's PendingFocusNode
 * instead. Setting Node raises PropertyChanged so bindings follow.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

namespace Telratix.UI.Tree
{
	public class TreeListItem : ListViewItem, INotifyPropertyChanged {

		TreeNode _node;
		public TreeNode Node {
			get { return _node; }
			internal set { _node = value; OnPropertyChanged("Node"); }
		}
		public TreeListItem() { }

		protected override void OnKeyDown(KeyEventArgs e) {
			if (Node != null) { //it's possible when we are inside editable textbox
				switch (e.Key) {
					case Key.Right:
						e.Handled = true;
						if (!Node.IsExpanded) { //has to be expanded first
							Node.IsExpanded = true;
							ChangeFocus(Node);
						} else if (Node.Children.Count > 0)
							ChangeFocus(Node.Children[0]);
						break;
					case Key.Left:
						e.Handled = true;
						// A node that is expanded but not expandable moves focus straight to its
						// parent.
						if (Node.IsExpanded && Node.IsExpandable) { //try to collapse first
							Node.IsExpanded = false;
							ChangeFocus(Node);
						} else
							ChangeFocus(Node.Parent);
						break;
					case Key.Subtract:
						e.Handled = true;
						Node.IsExpanded = false;
						ChangeFocus(Node);
						break;
					case Key.Add:
						e.Handled = true;
						Node.IsExpanded = true;
						ChangeFocus(Node);
						break;
				}
			}
			// Only keys not handled above reach the base ListViewItem.
			if (!e.Handled)
				base.OnKeyDown(e);
		}
		private void ChangeFocus(TreeNode node) {
			TreeList tree = node.Tree;
			if (tree != null) {
				// ContainerFromItem returns null when no row has been generated for the node, as
				// can happen just after expanding.
				TreeListItem nextItem = tree.ItemContainerGenerator.ContainerFromItem(node) as TreeListItem;
				if (nextItem != null)
					nextItem.Focus();
				else // The `Node.IsExpanded = true` triggers natural call to Node.Tree.PendingFocusNode
					tree.PendingFocusNode = node;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string name) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
