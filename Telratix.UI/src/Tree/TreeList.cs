using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telratix.UI.Tree
{
	/// <summary>
	/// ListView that shows a tree of TreeNode as flat rows, one TreeListItem per shown node. Fill
	/// Nodes instead of setting ItemsSource; a RowExpander in the first cell indents the row and
	/// toggles the node.
	/// </summary>
	public class TreeList : ListView {
		readonly TreeNode _root;
		readonly ObservableCollectionAdv<TreeNode> _rows = new ObservableCollectionAdv<TreeNode>();

		public TreeList() {
			_root = new TreeNode(this);
			ItemsSource = _rows;
			ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
		}

		/// <summary>
		/// The top-level nodes.
		/// </summary>
		public Collection<TreeNode> Nodes { get { return _root.Children; } }

		/// <summary>
		/// Node to focus once its row has a container (set by TreeListItem when the row does not
		/// exist yet).
		/// </summary>
		public TreeNode PendingFocusNode { get; set; }

		protected override DependencyObject GetContainerForItemOverride() {
			return new TreeListItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is TreeListItem;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			base.PrepareContainerForItemOverride(element, item);
			((TreeListItem)element).Node = item as TreeNode;
		}

		/// <summary>
		/// Adds the rows of node (when self is 1: its shown descendants only) after the rows
		/// before it, if node stands where rows are shown.
		/// </summary>
		internal void ShowRows(TreeNode node, int self) {
			if (!node.IsShown) return;
			var rows = (self == 0 ? new[] { node } : new TreeNode[0]).Concat(node.ShownDescendants()).ToList();
			_rows.InsertRange(RowIndex(node) + self, rows);
		}

		/// <summary>
		/// Removes the rows ShowRows added for the same arguments.
		/// </summary>
		internal void HideRows(TreeNode node, int self) {
			if (!node.IsShown) return;
			int count = node.ShownDescendants().Count() + 1 - self;
			if (count > 0) _rows.RemoveRange(RowIndex(node) + self, count);
		}

		/// <summary>
		/// Row index node has or would have: the root stands at -1, a child right after its
		/// parent's row and the rows of the siblings before it.
		/// </summary>
		int RowIndex(TreeNode node) {
			if (node.Parent == null) return -1;
			int index = RowIndex(node.Parent) + 1;
			foreach (TreeNode sibling in node.Parent.Children) {
				if (sibling == node) break;
				index += 1 + sibling.ShownDescendants().Count();
			}
			return index;
		}

		void ItemContainerGenerator_StatusChanged(object sender, System.EventArgs e) {
			if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated || PendingFocusNode == null) return;
			TreeListItem item = ItemContainerGenerator.ContainerFromItem(PendingFocusNode) as TreeListItem;
			if (item != null) {
				item.Focus();
				PendingFocusNode = null;
			}
		}
	}
}
