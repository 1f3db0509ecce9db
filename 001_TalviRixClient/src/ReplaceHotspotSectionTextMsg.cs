using TalviRix.Client.Models;
using ObvoDex;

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
