namespace TalviRix.Client
{
    /// <summary>
    /// A screen shown as the content of a dialog; the bootstrapper registers every one.
    /// </summary>
    public interface IWidgetScreen
    {
    }
}
