// Stand-in for the TrafInsp gateway service: clients' state and cash, and the billing log (see
// TrafInspAdmin.cs).
using System;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        public object APIGetUserState(string user) { throw new NotImplementedException(); }
        public void APISetUserState(string user, double cash, int condition, string operatorName, string note) { throw new NotImplementedException(); }
        string BillingLogXml(DateTime from, DateTime to, string user) { throw new NotImplementedException(); }
    }
}
