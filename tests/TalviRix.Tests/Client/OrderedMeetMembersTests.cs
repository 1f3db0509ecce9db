using System.Collections.Generic;
using System.Linq;
using MeldaVex.DapperFramework.Entity;
using TalviRix.Client.Accessors;
using Xunit;

namespace TalviRix.Tests.Client
{
    /// <summary>
    /// Speaking order: HttpAccessor.OrderedMeetMembers follows the meetOrder links from the
    /// head (empty meetOrder), then the members the chain does not reach, then those without an
    /// order, whatever order the member list arrives in.
    /// </summary>
    public class OrderedMeetMembersTests
    {
        private class Accessor : HttpAccessor
        {
            public void Receive(List<TalviRix_MeetingMembersInfo> members) => MeetUserMembers = members;
        }

        private static TalviRix_MeetingMembersInfo Member(string id, string order) =>
            new TalviRix_MeetingMembersInfo { MeetMembersId = id, meetOrder = order };

        [Fact]
        public void Members_are_ordered_by_their_links_and_reordered_on_each_new_list()
        {
            var accessor = new Accessor();
            Assert.Empty(accessor.OrderedMeetMembers);

            accessor.Receive(new List<TalviRix_MeetingMembersInfo>
            {
                Member("c", "b"), Member("x", null), Member("a", ""), Member("d", "gone"), Member("b", "a"),
            });
            Assert.Equal(new[] { "a", "b", "c", "d", "x" }, accessor.OrderedMeetMembers.Select(m => m.MeetMembersId));

            accessor.Receive(new List<TalviRix_MeetingMembersInfo> { Member("a", "b"), Member("b", "") });
            Assert.Equal(new[] { "b", "a" }, accessor.OrderedMeetMembers.Select(m => m.MeetMembersId));
        }
    }
}
