// Stand-in for the TrafInsp gateway service: current connections, the traffic log and the lists
// of controlled and informational accounts (see TrafInspAdmin.cs). The seed keeps them under
// <NetStat>: Account (Kind ExtCont or ExtInfo), Connection (Type Client, ExtCont, ExtInfo or
// Violation; Object is the client's or account's GUID) and Traffic (Object is the client's GUID,
// Account the account the traffic went through, if any; Day/Time its start, Seconds its length).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        static readonly Dictionary<int, string> ipProtocols = new Dictionary<int, string>
        {
            { 1, "ICMP" }, { 2, "IGMP" }, { 6, "TCP" }, { 17, "UDP" }, { 41, "IPv6" },
            { 47, "GRE" }, { 50, "ESP" }, { 51, "AH" }, { 58, "IPv6-ICMP" }, { 132, "SCTP" }
        };

        static readonly Dictionary<int, string> netStatTypes = new Dictionary<int, string>
        {
            { (int)APIListType.TypeClientsNetStat, "Client" },
            { (int)APIListType.TypeCtrlExCountNetStat, "ExtCont" },
            { (int)APIListType.TypeInfExCountNetStat, "ExtInfo" },
            { (int)APIListType.TypeViolTrafInfNetStat, "Violation" }
        };

        /// <summary>The display name of a client or an account by its GUID.</summary>
        static string ObjectName(string guid)
        {
            XmlElement e = Client(guid) ?? Find("/TrafInsp/NetStat/Account[@GUID=$0]", guid);
            return e == null ? guid : (e.HasAttribute("User_DisplayName") ? e.GetAttribute("User_DisplayName") : e.GetAttribute("DisplayName"));
        }

        /// <summary>
        /// The current connections of one kind (an APIListType value), of one object or of all
        /// (null or empty): a row per connection, the largest Rx and Tx on the root.
        /// </summary>
        public object APIGetNetStat(int statType, string objName)
        {
            string type;
            if (!netStatTypes.TryGetValue(statType, out type))
                throw new ArgumentException("No such statistics type: " + statType);
            lock (sync)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("NetStat");
                doc.AppendChild(root);
                ulong maxRx = 0, maxTx = 0;
                foreach (XmlElement c in Select("/TrafInsp/NetStat/Connection[@Type=$0]", type))
                {
                    string obj = c.GetAttribute("Object");
                    if (!string.IsNullOrEmpty(objName) && obj != objName)
                        continue;
                    ulong rx = ulong.Parse(c.GetAttribute("Rx"), CultureInfo.InvariantCulture);
                    ulong tx = ulong.Parse(c.GetAttribute("Tx"), CultureInfo.InvariantCulture);
                    maxRx = Math.Max(maxRx, rx);
                    maxTx = Math.Max(maxTx, tx);
                    DateTime start = When(c);
                    XmlElement row = doc.CreateElement("Connection");
                    row.SetAttribute("Object", ObjectName(obj));
                    row.SetAttribute("Proto", c.GetAttribute("Proto"));
                    row.SetAttribute("HTTPHost", c.GetAttribute("HTTPHost"));
                    row.SetAttribute("Host", c.GetAttribute("Host"));
                    row.SetAttribute("PeerIP", c.GetAttribute("PeerIP"));
                    row.SetAttribute("PeerPort", c.GetAttribute("PeerPort"));
                    row.SetAttribute("Direction", c.GetAttribute("Direction"));
                    row.SetAttribute("NetStatLog_Rx", Inv(rx));
                    row.SetAttribute("NetStatLog_Tx", Inv(tx));
                    row.SetAttribute("NetStatLog_Cost", c.GetAttribute("Cost"));
                    row.SetAttribute("TxCost", c.GetAttribute("TxCost"));
                    row.SetAttribute("LastWrite", Inv(start));
                    row.SetAttribute("LastActive", Inv(start.AddSeconds(int.Parse(c.GetAttribute("Seconds"), CultureInfo.InvariantCulture))));
                    root.AppendChild(row);
                }
                root.SetAttribute("MaxRxBytes", Inv(maxRx));
                root.SetAttribute("MaxTxBytes", Inv(maxTx));
                return doc.OuterXml;
            }
        }

        /// <summary>The name of an IP protocol by its number; an unknown one gives the number.</summary>
        public object APIIPProtoAsString(int proto)
        {
            string name;
            return ipProtocols.TryGetValue(proto, out name) ? name : Inv(proto);
        }

        /// <summary>One row of the traffic log: the traffic of one object to one peer over the range.</summary>
        class TrafficRow
        {
            public XmlElement First;
            public ulong Rx, Tx;
            public DateTime Start, Stop;

            public ulong Key(int sort)
            {
                switch (sort)
                {
                    case 1: return Tx;
                    case 2: return Rx + Tx;
                    case 3: return Math.Max(Rx, Tx);
                    default: return Rx;
                }
            }
        }

        /// <summary>
        /// The traffic of [from, to) of a client or an account (all with null or empty), summed
        /// per object, peer and protocol, largest first by the sort (0 in, 1 out, 2 sum, 3 max).
        /// Shape: Query, MaxValues (MaxRx, MaxTx) and Rows, whose Row elements DataSet.ReadXml
        /// reads as its fourth table.
        /// </summary>
        string TrafficLogXml(DateTime from, DateTime to, string objName, int sort)
        {
            lock (sync)
            {
                Dictionary<string, TrafficRow> sums = new Dictionary<string, TrafficRow>();
                List<TrafficRow> rows = new List<TrafficRow>();
                foreach (XmlElement t in Select("/TrafInsp/NetStat/Traffic"))
                {
                    DateTime start = When(t);
                    if (start < from || start >= to)
                        continue;
                    if (!string.IsNullOrEmpty(objName) && t.GetAttribute("Object") != objName && t.GetAttribute("Account") != objName)
                        continue;
                    string key = string.Join("|", t.GetAttribute("Object"), t.GetAttribute("Account"), t.GetAttribute("Host"),
                        t.GetAttribute("PeerIP"), t.GetAttribute("PeerPort"), t.GetAttribute("Proto"));
                    TrafficRow r;
                    if (!sums.TryGetValue(key, out r))
                    {
                        r = new TrafficRow { First = t, Start = start, Stop = start };
                        sums.Add(key, r);
                        rows.Add(r);
                    }
                    r.Rx += ulong.Parse(t.GetAttribute("Rx"), CultureInfo.InvariantCulture);
                    r.Tx += ulong.Parse(t.GetAttribute("Tx"), CultureInfo.InvariantCulture);
                    DateTime stop = start.AddSeconds(int.Parse(t.GetAttribute("Seconds"), CultureInfo.InvariantCulture));
                    if (start < r.Start)
                        r.Start = start;
                    if (stop > r.Stop)
                        r.Stop = stop;
                }
                // Stable: equal values keep the log's order.
                List<TrafficRow> sorted = new List<TrafficRow>();
                foreach (TrafficRow r in rows)
                {
                    int i = sorted.Count;
                    while (i > 0 && sorted[i - 1].Key(sort) < r.Key(sort))
                        i--;
                    sorted.Insert(i, r);
                }

                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("TrafficLog");
                doc.AppendChild(root);
                XmlElement query = doc.CreateElement("Query");
                query.SetAttribute("From", Inv(from));
                query.SetAttribute("To", Inv(to));
                query.SetAttribute("Object", objName ?? "");
                query.SetAttribute("Sort", Inv(sort));
                root.AppendChild(query);
                XmlElement max = doc.CreateElement("MaxValues");
                root.AppendChild(max);
                XmlElement list = doc.CreateElement("Rows");
                list.SetAttribute("Count", Inv(sorted.Count));
                root.AppendChild(list);
                ulong maxRx = 0, maxTx = 0;
                for (int i = 0; i < sorted.Count; i++)
                {
                    TrafficRow r = sorted[i];
                    XmlElement t = r.First;
                    maxRx = Math.Max(maxRx, r.Rx);
                    maxTx = Math.Max(maxTx, r.Tx);
                    int proto = int.Parse(t.GetAttribute("Proto"), CultureInfo.InvariantCulture);
                    XmlElement row = doc.CreateElement("Row");
                    row.SetAttribute("Id", Inv(i + 1));
                    row.SetAttribute("NetStatLog_GUID", t.GetAttribute("Object"));
                    row.SetAttribute("NetStatLog_Object", ObjectName(t.GetAttribute("Object")));
                    row.SetAttribute("NetStatLog_Account", t.HasAttribute("Account") ? ObjectName(t.GetAttribute("Account")) : "");
                    row.SetAttribute("HostInfo", t.GetAttribute("Host") != "" ? t.GetAttribute("Host") : t.GetAttribute("PeerIP"));
                    row.SetAttribute("NetStatLog_Host", t.GetAttribute("Host"));
                    row.SetAttribute("NetStatLog_PeerIP", t.GetAttribute("PeerIP"));
                    row.SetAttribute("NetStatLog_PeerPort", t.GetAttribute("PeerPort"));
                    row.SetAttribute("NetStatLog_Proto", (string)APIIPProtoAsString(proto));
                    row.SetAttribute("NetStatLog_Rx", Inv(r.Rx));
                    row.SetAttribute("NetStatLog_Tx", Inv(r.Tx));
                    row.SetAttribute("NetStatLog_Cost", t.GetAttribute("Cost"));
                    row.SetAttribute("NetStatLog_CostTx", t.GetAttribute("CostTx"));
                    row.SetAttribute("LastWrite", r.Start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    row.SetAttribute("LastActive", r.Stop.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    list.AppendChild(row);
                }
                max.SetAttribute("MaxRx", Inv(maxRx));
                max.SetAttribute("MaxTx", Inv(maxTx));
                return XmlDecl + root.OuterXml;
            }
        }

        /// <summary>The controlled (ExtCont items) or informational (ExtInfo items) accounts.</summary>
        string AccountListXml(APIListType listType)
        {
            string kind;
            if (listType == APIListType.TypeCtrlExCountNetStat)
                kind = "ExtCont";
            else if (listType == APIListType.TypeInfExCountNetStat)
                kind = "ExtInfo";
            else
                throw new ArgumentException("No such list: " + listType);
            lock (sync)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement list = doc.CreateElement("ExtCountList");
                doc.AppendChild(list);
                foreach (XmlElement a in Select("/TrafInsp/NetStat/Account[@Kind=$0]", kind))
                {
                    XmlElement item = doc.CreateElement(kind);
                    item.SetAttribute("GUID", a.GetAttribute("GUID"));
                    item.SetAttribute("DisplayName", a.GetAttribute("DisplayName"));
                    list.AppendChild(item);
                }
                return doc.OuterXml;
            }
        }
    }
}
