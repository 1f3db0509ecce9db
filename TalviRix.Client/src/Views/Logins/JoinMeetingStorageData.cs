namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// What the join-meeting page keeps between runs.
    /// </summary>
    public class JoinMeetingStorageData
    {
        public string UserPhone { get; set; }

        public bool CasualAtuoCamera { get; set; }

        public bool CasualAtuoMic { get; set; }

        public bool CasualLocalIs { get; set; }
    }
}
