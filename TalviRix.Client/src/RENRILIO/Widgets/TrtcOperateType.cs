namespace RENRILIO.Widgets
{
    /// <summary>
    /// The media a member can turn on or off in a TRTC room.
    /// </summary>
    public enum TrtcOperateType
    {
        Camera,
        Mic,
        ShareScreen,
    }
}
