using TalviRix.Framework.Helpers;
using Xunit;

namespace TalviRix.Tests.Slips
{
    /// <summary>
    /// J19 chat bubbles: ChatBoxViewModel stores CustomLocation.Left/Right.ToString() in
    /// SendMessageInfo.Location and ListItemSelector (a WPF DataTemplateSelector, not loadable
    /// here) picks the bubble by comparing it with nameof(CustomLocation.Left/Right).
    /// </summary>
    public class ChatLocationTests
    {
        [Fact]
        public void The_location_chat_stores_is_the_name_the_selector_compares()
        {
            Assert.Equal(nameof(CustomLocation.Left), CustomLocation.Left.ToString());
            Assert.Equal(nameof(CustomLocation.Right), CustomLocation.Right.ToString());
        }
    }
}
