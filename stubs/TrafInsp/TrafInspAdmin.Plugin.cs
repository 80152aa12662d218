// Stand-in for the TrafInsp gateway service: its plug-ins (see TrafInspAdmin.cs).
using System;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        public object APIGetPluginIntf(object pluginId) { throw new NotImplementedException(); }
    }
}
