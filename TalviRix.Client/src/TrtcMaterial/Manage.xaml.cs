using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace TalviRix.Client.TrtcMaterial
{
    /// <summary>
    /// 远程通话素材管理
    /// </summary>
    public partial class Manage : UserControl
    {
    }
}
