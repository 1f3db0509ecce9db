/*
 * Message that reports whether a material is being edited, as a flag fixed at construction.
 */
namespace TalviRix.Client
{
    public sealed class IsEditingChangedMsg : IMessenger
    {
        public IsEditingChangedMsg(bool isEditable)
        {
            IsEditable = isEditable;
        }

        /// <summary>
        /// 素材是否正在编辑
        /// </summary>
        public bool IsEditable { get; }
    }
}
