namespace TalviRix.Client
{
    /// <summary>
    /// The choice made in the dialog shown when the live room is closed.
    /// </summary>
    public enum CloseLiveBroadcast
    {
        Cancel,
        LeaveMeeting,
        EndMeeting,
    }
}
