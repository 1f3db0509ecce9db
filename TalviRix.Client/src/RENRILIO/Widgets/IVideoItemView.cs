using ManageLiteAV;

namespace RENRILIO.Widgets
{
    /// <summary>
    /// A tile that shows one member's video stream in its own video host.
    /// </summary>
    public interface IVideoItemView
    {
        string Key { get; }

        void AddCustomVideoView(string userId, ITRTCCloud mTRTCCloud, TRTCVideoStreamType streamType, bool local);

        void RemoveCustomVideoView(string userId, ITRTCCloud mTRTCCloud);
    }
}
