/*
 * Message that carries a HotspotSectionInfo; unlike the other message classes here, its Section
 * property has a public setter.
 */
using TalviRix.Client.Models;

namespace TalviRix.Client
{
    public sealed class ReplaceHotspotSectionTextMsg : IMessenger
    {
        public ReplaceHotspotSectionTextMsg(HotspotSectionInfo section)
        {
            Section = section;
        }

        public HotspotSectionInfo Section { get; set; }
    }
}
