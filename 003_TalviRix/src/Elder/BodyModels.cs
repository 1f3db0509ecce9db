// A namespace the client imports without taking a type from it.
namespace TalviRix.Elder.BodyModels
{
    internal static class NamespaceDoc { }
}
