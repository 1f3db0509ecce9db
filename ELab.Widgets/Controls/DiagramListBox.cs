using System.Windows.Controls;

namespace ELab.Widgets.Controls
{
    /// <summary>
    /// The list box the material, template and hotspot views show their items in.
    /// </summary>
    public class DiagramListBox : ListBox
    {
    }
}
