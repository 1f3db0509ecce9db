// Namespaces of this library that the client imports without taking a type from them.
namespace ELab
{
    internal static class NamespaceDoc { }
}

namespace ELab.Widgets.CaliburnExtension
{
    internal static class NamespaceDoc { }
}

namespace ELab.Widgets.Foundations
{
    internal static class NamespaceDoc { }
}
