/*
 * Message that carries a TemplateInfoViewModel for a template change, fixed at construction.
 */
using TalviRix.Client.Models;

namespace TalviRix.Client
{
    public sealed class ChangeTemplateMsg : IMessenger
    {
        public ChangeTemplateMsg(TemplateInfoViewModel template)
        {
            Template = template;
        }

        public TemplateInfoViewModel Template { get; }
    }
}
