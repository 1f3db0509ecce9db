using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace TalviRix.Client.MusicMP3Material
{
    /// <summary>
    /// 音视频文件
    /// </summary>
    public partial class Manage : UserControl
    {
    }
}
