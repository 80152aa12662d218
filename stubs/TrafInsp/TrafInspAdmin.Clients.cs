// Stand-in for the TrafInsp gateway service: clients' state and cash, and the billing log (see
// TrafInspAdmin.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        /// <summary>The fields of a billing log row, in the order they are written, with their defaults.</summary>
        static readonly string[][] billFields =
        {
            new[] { "EventType", "0" }, new[] { "Id", "" }, new[] { "UserLog_Time", "" },
            new[] { "UserLog_Active", "0" }, new[] { "UserLog_BillState", "0" },
            new[] { "UserLog_BlockReason", "0" }, new[] { "UserLog_BillType", "0" },
            new[] { "UserLog_Cash", "0" }, new[] { "UserLog_NewCash", "0" },
            new[] { "UserLog_BillBall", "0" }, new[] { "UserLog_Traffic", "0" },
            new[] { "UserLog_Price", "0" }, new[] { "UserLog_TrafExclude", "0" },
            new[] { "UserLog_PriceTime", "0" }, new[] { "UserLog_AdminNote", "" }
        };

        /// <summary>
        /// The state of a client as the service's state array: 0 display name, 4 condition,
        /// 8 cash, 11 block reason, 13 tariff start (the client's Day), 19 balance, 28 currency.
        /// </summary>
        public object APIGetUserState(string user)
        {
            lock (sync)
            {
                XmlElement c = ClientOrThrow(user);
                object[] state = new object[30];
                state[0] = c.GetAttribute("User_DisplayName");
                state[1] = c.GetAttribute("User_GUID");
                state[2] = c.GetAttribute("User_Group");
                state[4] = Typed("User_Condition", c.GetAttribute("User_Condition"));
                state[8] = Typed("User_Cash", c.GetAttribute("User_Cash"));
                state[11] = Typed("User_BlockReason", c.GetAttribute("User_BlockReason"));
                state[13] = When(c);
                state[19] = Typed("User_BillBall", c.GetAttribute("User_BillBall"));
                state[28] = c.GetAttribute("User_Currency");
                return state;
            }
        }

        /// <summary>
        /// Stores a client's new cash and condition; the balance moves by the change of the cash,
        /// and the change goes into the billing log as a payment (event type 6).
        /// </summary>
        public void APISetUserState(string user, double cash, int condition, string operatorName, string note)
        {
            lock (sync)
            {
                XmlElement c = ClientOrThrow(user);
                double oldCash = (double)Typed("User_Cash", c.GetAttribute("User_Cash"));
                double ball = (double)Typed("User_BillBall", c.GetAttribute("User_BillBall")) + cash - oldCash;
                c.SetAttribute("User_Cash", Inv(cash));
                c.SetAttribute("User_BillBall", Inv(ball));
                c.SetAttribute("User_Condition", Inv(condition));

                XmlElement log = (XmlElement)data.SelectSingleNode("/TrafInsp/BillingLog");
                if (log == null)
                    log = (XmlElement)data.DocumentElement.AppendChild(data.CreateElement("BillingLog"));
                XmlElement e = data.CreateElement("Bill");
                e.SetAttribute("User", c.GetAttribute("User_GUID"));
                SetWhen(e, DateTime.Now);
                e.SetAttribute("EventType", "6");
                e.SetAttribute("UserLog_Active", condition == 0 ? "0" : "1");
                e.SetAttribute("UserLog_BillState", condition == 0 ? "0" : "2");
                e.SetAttribute("UserLog_BlockReason", Inv(Typed("User_BlockReason", c.GetAttribute("User_BlockReason"))));
                e.SetAttribute("UserLog_Cash", Inv(cash));
                e.SetAttribute("UserLog_NewCash", Inv(cash - oldCash));
                e.SetAttribute("UserLog_BillBall", Inv(ball));
                e.SetAttribute("UserLog_Operator", operatorName ?? "");
                e.SetAttribute("UserLog_AdminNote", note ?? "");
                log.AppendChild(e);
            }
        }

        /// <summary>
        /// A client's billing log in [from, to), oldest first: a Row per entry, its fields as
        /// child elements, times as "MM/dd/yy HH:mm:ss".
        /// </summary>
        string BillingLogXml(DateTime from, DateTime to, string user)
        {
            lock (sync)
            {
                string guid = ClientOrThrow(user).GetAttribute("User_GUID");
                // Each entry with its time and its number in the whole log, which is its Id.
                List<Tuple<DateTime, int, XmlElement>> rows = new List<Tuple<DateTime, int, XmlElement>>();
                int n = 0;
                foreach (XmlElement b in Select("/TrafInsp/BillingLog/Bill"))
                {
                    DateTime t = When(b);
                    n++;
                    if (b.GetAttribute("User") == guid && t >= from && t < to)
                        rows.Add(Tuple.Create(t, n, b));
                }

                XmlDocument doc = new XmlDocument();
                XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Root"));
                foreach (Tuple<DateTime, int, XmlElement> r in rows.OrderBy(r => r.Item1).ThenBy(r => r.Item2))
                {
                    XmlElement row = (XmlElement)root.AppendChild(doc.CreateElement("Row"));
                    foreach (string[] f in billFields)
                    {
                        string v = f[0] == "UserLog_Time" ? r.Item1.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture)
                            : f[0] == "Id" ? Inv(r.Item2)
                            : r.Item3.HasAttribute(f[0]) ? r.Item3.GetAttribute(f[0]) : f[1];
                        row.AppendChild(doc.CreateElement(f[0])).InnerText = v;
                    }
                    foreach (string d in new[] { "UserLog_Date1", "UserLog_Date2" })
                        if (r.Item3.HasAttribute(d))
                            row.AppendChild(doc.CreateElement(d)).InnerText = r.Item3.GetAttribute(d);
                }
                return XmlDecl + root.OuterXml;
            }
        }
    }
}
