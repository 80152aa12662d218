// Stand-in for the TrafInsp gateway service: the proxy's request log and the MIME list (see
// TrafInspAdmin.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        /// <summary>
        /// The requests of the range [from, to), of one client (GUID or name) or of all clients for a
        /// null or empty user, in order of time: ProxyLog (the range) / ProxyLogItems (the count) /
        /// ProxyLogItem rows with their fields as attributes, so an XmlDataSource binds the rows and
        /// DataSet.ReadXml puts them in its third table.
        /// </summary>
        string ProxyLogXml(DateTime from, DateTime to, string user)
        {
            lock (sync)
            {
                string guid = string.IsNullOrEmpty(user) ? null : ClientOrThrow(user).GetAttribute("User_GUID");
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("ProxyLog");
                root.SetAttribute("From", Inv(from));
                root.SetAttribute("To", Inv(to));
                doc.AppendChild(root);
                XmlElement items = doc.CreateElement("ProxyLogItems");
                root.AppendChild(items);
                List<XmlElement> found = new List<XmlElement>();
                foreach (XmlElement r in Select("/TrafInsp/ProxyLog/Request"))
                {
                    DateTime t = When(r);
                    if (t >= from && t < to && (guid == null || r.GetAttribute("User") == guid))
                        found.Add(r);
                }
                found.Sort((a, b) => When(a).CompareTo(When(b)));
                foreach (XmlElement r in found)
                {
                    string client = r.GetAttribute("User");
                    XmlElement c = Client(client);
                    XmlElement item = doc.CreateElement("ProxyLogItem");
                    item.SetAttribute("ProxyLog_Time", When(r).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    item.SetAttribute("ProxyLog_UserGUID", client);
                    item.SetAttribute("ProxyLog_UserName", c == null ? client : c.GetAttribute("User_DisplayName"));
                    item.SetAttribute("ProxyLog_Method", r.GetAttribute("Method"));
                    item.SetAttribute("ProxyLog_RespStatus", r.GetAttribute("Status"));
                    item.SetAttribute("ProxyLog_Rx", r.GetAttribute("Rx"));
                    item.SetAttribute("ProxyLog_Tx", r.GetAttribute("Tx"));
                    item.SetAttribute("ProxyLog_CacheRead", r.GetAttribute("CacheRead"));
                    item.SetAttribute("ProxyLog_Host", r.GetAttribute("Host"));
                    item.SetAttribute("ProxyLog_HostPort", r.GetAttribute("Port"));
                    item.SetAttribute("ProxyLog_RelURI", r.GetAttribute("Path"));
                    item.SetAttribute("ProxyLog_ContType", r.GetAttribute("ContType"));
                    items.AppendChild(item);
                }
                items.SetAttribute("Count", Inv(found.Count));
                return XmlDecl + doc.OuterXml;
            }
        }

        /// <summary>The content type categories: MIMEList / CGroupItem with DisplayName and Tag.</summary>
        string MimeListXml()
        {
            lock (sync)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement list = doc.CreateElement("MIMEList");
                doc.AppendChild(list);
                foreach (XmlElement m in Select("/TrafInsp/MimeList/MimeGroup"))
                {
                    XmlElement item = doc.CreateElement("CGroupItem");
                    item.SetAttribute("DisplayName", m.GetAttribute("DisplayName"));
                    item.SetAttribute("Tag", m.GetAttribute("Tag"));
                    list.AppendChild(item);
                }
                return doc.OuterXml;
            }
        }
    }
}
