// Stand-in for the TrafInsp gateway service: current connections, the traffic log and the lists
// of controlled and informational accounts (see TrafInspAdmin.cs).
using System;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        public object APIGetNetStat(int statType, string objName) { throw new NotImplementedException(); }
        public object APIIPProtoAsString(int proto) { throw new NotImplementedException(); }
        string TrafficLogXml(DateTime from, DateTime to, string objName, int sort) { throw new NotImplementedException(); }
        string AccountListXml(APIListType listType) { throw new NotImplementedException(); }
    }
}
