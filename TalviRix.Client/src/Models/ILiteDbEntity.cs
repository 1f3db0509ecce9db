namespace TalviRix.Client.Models
{
    /// <summary>
    /// A model stored in the local LiteDB database.
    /// </summary>
    public interface ILiteDbEntity
    {
    }

    /// <summary>
    /// A model kept in a LiteDB collection of its own.
    /// </summary>
    public interface ILiteDbCollection
    {
    }

    /// <summary>
    /// A model stored in LiteDB, alone or inside another document.
    /// </summary>
    public interface ILiteDbMember
    {
    }
}
