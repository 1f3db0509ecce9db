/*
 * Message that carries a MaterialViewModel, fixed at construction, for a material replacement.
 */
namespace TalviRix.Client
{
    public sealed class ReplaceMaterialMsg : IMessenger
    {
        public ReplaceMaterialMsg(MaterialViewModel material)
        {
            Material = material;
        }

        public MaterialViewModel Material { get; }
    }
}
