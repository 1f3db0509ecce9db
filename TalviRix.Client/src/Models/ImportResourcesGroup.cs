/*
 * Defines groups for importing resources. CanAddResource tells whether a group accepts new
 * resources.
 */
using System.Diagnostics;

namespace TalviRix.Client.Models
{
    /// <summary>
    /// 素材导入分组
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public abstract class ImportResourcesGroup
    {
        public string DisplayName { get; set; }
        /// <summary>
        /// This is false on the abstract base. NormalResourceGroup turns it on, and
        /// TextResourceGroup inherits that true value.
        /// </summary>
        public virtual bool CanAddResource => false;

    }
    /// <summary>
    /// 普通的分组
    /// </summary>
    public class NormalResourceGroup : ImportResourcesGroup
    {
        public override bool CanAddResource => true;
    }
    /// <summary>
    /// 文本资源集合
    /// </summary>
    public class TextResourceGroup : NormalResourceGroup
    {
    }
}
