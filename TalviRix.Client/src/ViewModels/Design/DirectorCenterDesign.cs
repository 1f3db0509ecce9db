/*
 * Items is rebuilt on every read, and each read resolves the chat and material management view
 * models through Caliburn.Micro's IoC.
 */
using Caliburn.Micro;

namespace TalviRix.Client.ViewModels.Design
{
    class DirectorCenterDesign
    {
        public object Items
        {
            get => new object[]
            {
                IoC.Get<ChatManageViewModel>(),
                IoC.Get<MaterialManageViewModel>(),
            };
        }
    }
}
