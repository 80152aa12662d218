// Stand-in for the TrafInsp gateway service, which this site reaches over its type library. It
// keeps the service's data in memory, loaded once from TrafInsp.seed.xml beside this assembly,
// with every time in the seed counted in days from the day the stand-in starts. It answers the
// calls of the site's pages the way they read the answers; it controls no gateway. The members
// of each area of the service stand in the partial files beside this one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace TrafInsp
{
    public partial class TrafInspAdmin : ITrafInspAdmin
    {
        public const string VoidGuid = "{00000000-0000-0000-0000-000000000000}";
        /// <summary>The declaration a log answer begins with; the pages cut off its 38 characters.</summary>
        public const string XmlDecl = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        static readonly object sync = new object();
        static XmlDocument data;
        static DateTime startDay;

        /// <summary>Types of the attributes that are not strings; values are stored invariant.</summary>
        static readonly Dictionary<string, Type> attrTypes = new Dictionary<string, Type>
        {
            { "User_Cash", typeof(double) }, { "User_BillSumma", typeof(double) },
            { "User_BillSummaTime", typeof(double) }, { "User_BillBall", typeof(double) },
            { "User_Condition", typeof(int) }, { "User_BlockReason", typeof(int) },
            { "User_ServiceMask", typeof(int) }, { "User_TarifStart", typeof(DateTime) },
            { "Group_BillDefault", typeof(bool) }, { "Group_BillType", typeof(int) },
            { "Group_Price", typeof(double) }, { "Group_TrafExclude", typeof(double) },
            { "Group_PriceTime", typeof(double) }, { "Group_TimeDaily", typeof(bool) }
        };

        public TrafInspAdmin(string serverName)
        {
            ServerName = serverName;
            lock (sync)
            {
                if (data == null)
                {
                    startDay = DateTime.Today;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(TrafInspAdmin).Assembly.CodeBase).LocalPath), "TrafInsp.seed.xml"));
                    data = doc;
                }
            }
        }

        public string ServerName { get; private set; }

        /// <summary>True when the service has the account and the password is its own.</summary>
        public bool Logon(string login, string password)
        {
            XmlElement acc = Find("/TrafInsp/Accounts/Account[@Login=$0]", login);
            return acc != null && acc.GetAttribute("Password") == password;
        }

        /// <summary>The name of an account's admin level, or null for no such account.</summary>
        public string AdminLevel(string login)
        {
            XmlElement acc = Find("/TrafInsp/Accounts/Account[@Login=$0]", login);
            return acc == null ? null : acc.GetAttribute("Level");
        }

        #region seed helpers
        /// <summary>Runs an action on the data under the one lock the stand-in has.</summary>
        protected static T Locked<T>(Func<XmlDocument, T> f)
        {
            lock (sync) { return f(data); }
        }

        /// <summary>
        /// The time of a seed entry: its Day attribute counts days from the day the stand-in
        /// started, its Time attribute is the time of that day.
        /// </summary>
        protected static DateTime When(XmlElement e)
        {
            DateTime dt = startDay.AddDays(int.Parse(e.GetAttribute("Day"), CultureInfo.InvariantCulture));
            if (e.HasAttribute("Time"))
                dt = dt.Add(TimeSpan.Parse(e.GetAttribute("Time"), CultureInfo.InvariantCulture));
            return dt;
        }

        /// <summary>Stores a time into a seed entry in the form When reads.</summary>
        protected static void SetWhen(XmlElement e, DateTime dt)
        {
            e.SetAttribute("Day", ((int)(dt.Date - startDay).TotalDays).ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("Time", dt.TimeOfDay.ToString(@"hh\:mm\:ss"));
        }

        /// <summary>Selects nodes with an XPath where $0, $1 ... stand for quoted values.</summary>
        protected static XmlNodeList Select(string xpath, params string[] values)
        {
            return data.SelectNodes(Bind(xpath, values));
        }

        protected static XmlElement Find(string xpath, params string[] values)
        {
            lock (sync) { return (XmlElement)data.SelectSingleNode(Bind(xpath, values)); }
        }

        static string Bind(string xpath, string[] values)
        {
            for (int i = values.Length - 1; i >= 0; i--)
            {
                string v = values[i] ?? "";
                string lit = v.IndexOf('\'') < 0 ? "'" + v + "'"
                    : "concat('" + v.Replace("'", "', \"'\", '") + "')";
                xpath = xpath.Replace("$" + i, lit);
            }
            return xpath;
        }

        /// <summary>A client by its GUID or its display name.</summary>
        protected static XmlElement Client(string user)
        {
            return Find("/TrafInsp/Clients/Client[@User_GUID=$0 or @User_DisplayName=$0]", user);
        }

        protected static XmlElement ClientOrThrow(string user)
        {
            XmlElement c = Client(user);
            if (c == null)
                throw new ArgumentException("No such client: " + user);
            return c;
        }

        protected static XmlElement Group(string guid)
        {
            return Find("/TrafInsp/Groups/Group[@GUID=$0]", guid);
        }

        protected static string Inv(object value)
        {
            if (value is Enum)
                value = Convert.ToInt32(value);
            if (value is DateTime)
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a stored attribute back in its type; a missing one gives the type's default.</summary>
        protected static object Typed(string name, string text)
        {
            Type t;
            if (!attrTypes.TryGetValue(name, out t))
                return text;
            if (string.IsNullOrEmpty(text))
                return Activator.CreateInstance(t);
            if (t == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }
        #endregion

        #region attributes
        XmlElement Object(APIObjectType objType, string objName)
        {
            XmlElement e;
            if (objType == APIObjectType.APIObjectTypeClient)
                e = Client(objName);
            else if (objType == APIObjectType.APIObjectTypeUserGroup)
                e = Group(objName);
            else
                e = Find("/TrafInsp/Service");
            if (e == null)
                throw new ArgumentException("No such object: " + objName);
            return e;
        }

        object GetOne(XmlElement e, string name)
        {
            if (name == "User_GroupName")
            {
                XmlElement g = Group(e.GetAttribute("User_Group"));
                return g == null ? "" : g.GetAttribute("DisplayName");
            }
            return Typed(name, e.HasAttribute(name) ? e.GetAttribute(name) : null);
        }

        /// <summary>One attribute by its name, or an array of values for an array of names.</summary>
        public object APIGetAttr(APIObjectType objType, string objName, object attrs)
        {
            lock (sync)
            {
                XmlElement e = Object(objType, objName);
                object[] names = attrs as object[];
                if (names == null)
                    return GetOne(e, (string)attrs);
                object[] res = new object[names.Length];
                for (int i = 0; i < names.Length; i++)
                    res[i] = GetOne(e, (string)names[i]);
                return res;
            }
        }

        public void APISetAttr(APIObjectType objType, string objName, object attrs, object values, bool save)
        {
            lock (sync)
            {
                XmlElement e = Object(objType, objName);
                object[] names = attrs as object[];
                object[] vals = values as object[];
                if (names == null)
                {
                    names = new object[] { attrs };
                    vals = new object[] { values };
                }
                for (int i = 0; i < names.Length; i++)
                    e.SetAttribute((string)names[i], Inv(vals[i]));
            }
        }

        /// <summary>
        /// The clients of a group as arrays of display name, GUID and group GUID (null for no
        /// group); an empty group gives every client.
        /// </summary>
        public object APIGetBillProp(APIObjectType objType, string groupGuid)
        {
            lock (sync)
            {
                List<object> res = new List<object>();
                foreach (XmlElement c in Select("/TrafInsp/Clients/Client"))
                {
                    string g = c.GetAttribute("User_Group");
                    if (string.IsNullOrEmpty(groupGuid) || g == groupGuid)
                        res.Add(new object[] { c.GetAttribute("User_DisplayName"), c.GetAttribute("User_GUID"), g == VoidGuid || g == "" ? null : g });
                }
                return res.ToArray();
            }
        }
        #endregion

        #region lists and logs
        public object APIGetListXML(APIListType listType, object parent, object filter, int kind)
        {
            if (listType == APIListType.APIListTypeUserGroup)
            {
                lock (sync)
                {
                    XmlDocument doc = new XmlDocument();
                    XmlElement list = doc.CreateElement("UserGroupList");
                    doc.AppendChild(list);
                    foreach (XmlElement g in Select("/TrafInsp/Groups/Group"))
                    {
                        XmlElement item = doc.CreateElement("UserGroupItem");
                        item.SetAttribute("GUID", g.GetAttribute("GUID"));
                        item.SetAttribute("DisplayName", g.GetAttribute("DisplayName"));
                        if (g.HasAttribute("Group_Note"))
                            item.SetAttribute("Note", g.GetAttribute("Group_Note"));
                        list.AppendChild(item);
                    }
                    return doc.OuterXml;
                }
            }
            if (listType == APIListType.ListType_GlobalMIMEList)
                return MimeListXml();
            return AccountListXml(listType);
        }

        /// <summary>A log of the range [from, to) in OLE automation dates, as a string of XML.</summary>
        public object APIReadLogXML2(APILogType logType, object from, object to, string objName, int sort)
        {
            DateTime dtFrom = DateTime.FromOADate(Convert.ToDouble(from, CultureInfo.InvariantCulture));
            DateTime dtTo = DateTime.FromOADate(Convert.ToDouble(to, CultureInfo.InvariantCulture));
            switch (logType)
            {
                case APILogType.TypeProxyLog: return ProxyLogXml(dtFrom, dtTo, objName);
                case APILogType.linet: return TrafficLogXml(dtFrom, dtTo, objName, sort);
                case APILogType.logBilling: return BillingLogXml(dtFrom, dtTo, objName);
                default: return EventLogXml(dtFrom, dtTo);
            }
        }
        #endregion
    }
}
