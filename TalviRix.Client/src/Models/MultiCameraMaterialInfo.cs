/*
 * Multi-camera material with no fields of its own. Its clone is a new instance that
 * MaterialInfo.Clone fills with the base fields.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// 多路摄像头
    /// </summary>
    public class MultiCameraMaterialInfo : MaterialInfo
    {
        protected override MaterialInfo CloneProtected()
        {
            return new MultiCameraMaterialInfo();
        }
    }
}
