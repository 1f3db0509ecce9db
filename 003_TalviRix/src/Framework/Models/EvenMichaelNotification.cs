namespace TalviRix.Framework.Models
{
    public class EvenMichaelNotification
    {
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
