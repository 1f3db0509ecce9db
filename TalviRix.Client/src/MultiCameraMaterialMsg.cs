/*
 * Immutable messenger payload carrying one material string, set once through the constructor.
 */
namespace TalviRix.Client
{
    public sealed class MultiCameraMaterialMsg : IMessenger
    {
        public MultiCameraMaterialMsg(string material)
        {
            Material = material;
        }

        public string Material { get; }
    }
}
