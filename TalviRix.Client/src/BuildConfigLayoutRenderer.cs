/*
 * NLog layout renderer for ${buildConfiguration}; it caches its text on first use and always
 * writes "Debug". ThreadAgnostic tells NLog the output does not depend on the calling thread.
 */
using System.Text;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;

namespace TalviRix.Client
{
    [LayoutRenderer("buildConfiguration")]
    [ThreadAgnostic]
    public class BuildConfigLayoutRenderer : LayoutRenderer
    {
        private string buildconfig;

        private string GetBuildConfig()
        {
            if (buildconfig != null)
            {
                return buildconfig;
            }

            buildconfig = "Debug";
            return buildconfig;
        }

        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            builder.Append(GetBuildConfig());
        }
    }
}
