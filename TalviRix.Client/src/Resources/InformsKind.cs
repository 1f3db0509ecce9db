namespace TalviRix.Client.Resources
{
    public enum InformsKind
    {
        /// <summary>
        /// System is the only kind, with value 0, which is also the enum's default.
        /// </summary>
        System,
    }
}
