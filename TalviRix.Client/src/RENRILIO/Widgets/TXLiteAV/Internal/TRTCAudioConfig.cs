/*
 * Plain audio settings object: mic and speaker volumes start at 25, TestEnv at 0, and the flags at
 * false.
 */
namespace RENRILIO.Widgets.TXLiteAV.Internal
{
    public class TRTCAudioConfig
    {
        public uint MicVolume { get; set; } = 25;
        public uint SpeakerVolume { get; set; } = 25;
        public bool IsShowVolume { get; set; } = false;
        public int TestEnv { get; set; } = 0;
        public bool PureAudioStyle { get; set; } = false;
    }
}
