/*
 * Declares the partial user control class for managing multi-camera materials.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.MultiCameraMaterial
{
    /// <summary>
    /// 多机位素材管理界面。
    /// </summary>
    public partial class Manage : UserControl
    {
        public Manage()
        {
        }
    }
}
