// Stand-in for the TrafInsp gateway service: the proxy's request log and the MIME list (see
// TrafInspAdmin.cs).
using System;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        string ProxyLogXml(DateTime from, DateTime to, string user) { throw new NotImplementedException(); }
        string MimeListXml() { throw new NotImplementedException(); }
    }
}
