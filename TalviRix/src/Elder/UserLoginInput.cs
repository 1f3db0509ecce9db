namespace TalviRix.Elder
{
    /// <summary>
    /// What the login page hands to HttpAccessor.Login; the enums travel as their integer values.
    /// </summary>
    public class UserLoginInput
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public UserLoginType LoginType { get; set; }

        public ELabUserType ELabUserType { get; set; }
    }

    /// <summary>
    /// How the user signs in (0 as LoginType numbers the password login).
    /// </summary>
    public enum UserLoginType
    {
        Password = 0,
    }

    /// <summary>
    /// Which client the user signs in from (the live client's SMS login sends elabUser = 1).
    /// </summary>
    public enum ELabUserType
    {
        /// <summary>
        /// 直播端
        /// </summary>
        LiveMaster = 1,
    }
}
