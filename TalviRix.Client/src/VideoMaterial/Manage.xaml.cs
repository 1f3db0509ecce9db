using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace TalviRix.Client.VideoMaterial
{
    /// <summary>
    /// 摄像头
    /// </summary>
    public partial class Manage : UserControl
    {
    }
}
