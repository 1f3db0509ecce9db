/*
 * A UserControl for the text material view whose constructor runs no code.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.TextMaterial
{
    /// <summary>
    /// 文本素材管理界面。
    /// </summary>
    public partial class Manage : UserControl
    {
        public Manage()
        {
        }
    }
}
