/*
 * Conducts two message screens, chat and informs, that can be active together; only the chat
 * screen is activated when this conductor activates.
 */
using Caliburn.Micro;

namespace TalviRix.Client
{
	public class ChatManageViewModel : Conductor<IScreen>.Collection.AllActive
	{
		public ChatManageViewModel(ChatBoxViewModel chat, InformsViewModel informs)
		{
			DisplayName = "消息";

			ChatBoxScreen = chat;
			InformsScreen = informs;
		}

		public IScreen ChatBoxScreen { get; }
		public IScreen InformsScreen { get; }

		protected override void OnActivate()
		{
			base.OnActivate();
			ActivateItem(ChatBoxScreen);
		}
	}
}
