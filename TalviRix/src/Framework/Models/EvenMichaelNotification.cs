namespace TalviRix.Framework.Models
{
    public class EvenMichaelNotification
    {
        /// <summary>
        /// Status codes of a mic-link notification; the list's handler adds a request on 0 and
        /// removes it on any other status.
        /// </summary>
        public static class EvenState
        {
            public const int Open = 0;

            public const int Close = 1;
        }

        /// <summary>
        /// Status is an integer code with no range check.
        /// </summary>
        public EvenMichaelNotification(string _EvenName, string _EvenPhone, int _Status)
        {
            EvenName = _EvenName;
            EvenPhone = _EvenPhone;
            Status = _Status;
        }

        public string EvenName { get; set; }

        public string EvenPhone { get; set; }

        public int Status { get; set; }
    }
}
