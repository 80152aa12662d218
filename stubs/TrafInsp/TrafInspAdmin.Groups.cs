// Stand-in for the TrafInsp gateway service: new groups, popup messages and the event log (see
// TrafInspAdmin.cs).
using System;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        public void APIInsertListXML(APIListType listType, object parent, string xml) { throw new NotImplementedException(); }
        public void APIMessPopup(string user, string message, int flags) { throw new NotImplementedException(); }
        string EventLogXml(DateTime from, DateTime to) { throw new NotImplementedException(); }
    }
}
