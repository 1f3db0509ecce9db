using System;
using ManageLiteAV;

namespace RENRILIO.Widgets
{
    /// <summary>
    /// A device change reported by the SDK: which device, of what kind, and what happened to it.
    /// </summary>
    public class TRTVedioSetting : EventArgs
    {
        public string deviceId;
        public TRTCDeviceType type;
        public TRTCDeviceState state;
    }
}
