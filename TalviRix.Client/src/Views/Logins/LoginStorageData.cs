namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// What the login page keeps between runs.
    /// </summary>
    public class LoginStorageData
    {
        public string UserPhone { get; set; }

        public bool RememberPwd { get; set; }

        public string Password { get; set; }
    }
}
