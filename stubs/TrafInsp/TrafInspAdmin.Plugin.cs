// Stand-in for the TrafInsp gateway service: its plug-ins (see TrafInspAdmin.cs). The one plug-in
// it has is the anti-spam plug-in (id 7), the stand-in in tiantispam, loaded once from the seed's
// AntiSpam section; without that section the plug-in is not installed.
using System;
using System.Xml;
using tiantispam;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        const int AntiSpamPluginId = 7;
        static AntiSpamController antiSpam;

        /// <summary>The interface of an installed plug-in by its id; throws for any other.</summary>
        public object APIGetPluginIntf(object pluginId)
        {
            if (!Equals(pluginId, AntiSpamPluginId))
                throw new ArgumentException("The service has no plug-in with the id " + pluginId + ".");
            lock (sync)
            {
                if (antiSpam == null)
                {
                    XmlElement seed = Find("/TrafInsp/AntiSpam");
                    if (seed == null)
                        throw new InvalidOperationException("The anti-spam plug-in is not installed in the service.");
                    antiSpam = new AntiSpamController(seed, startDay);
                }
                return antiSpam;
            }
        }
    }
}
