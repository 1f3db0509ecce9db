/*
 * Immutable carrier marked with IMessenger that holds one text string, set only in the
 * constructor.
 */
namespace TalviRix.Framework.Models.Messenger
{
    public class BarrageNews : IMessenger
    {
        public BarrageNews(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
