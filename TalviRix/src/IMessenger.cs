namespace TalviRix
{
    /// <summary>
    /// Marks a message that is published through the event aggregator.
    /// </summary>
    public interface IMessenger
    {
    }
}
