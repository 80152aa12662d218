// Stand-in for the TrafInsp gateway service: new groups, popup messages and the event log (see
// TrafInspAdmin.cs).
using System;
using System.Xml;

namespace TrafInsp
{
    public partial class TrafInspAdmin
    {
        /// <summary>
        /// Adds the items of a list of user groups (UserGroupList/UserGroupItem with GUID,
        /// DisplayName and an optional Note) as groups with no billing settings yet.
        /// </summary>
        public void APIInsertListXML(APIListType listType, object parent, string xml)
        {
            if (listType != APIListType.APIListTypeUserGroup)
                throw new ArgumentException("Only groups can be inserted: " + listType);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            lock (sync)
            {
                XmlElement groups = (XmlElement)data.SelectSingleNode("/TrafInsp/Groups");
                foreach (XmlElement item in doc.SelectNodes("//UserGroupItem"))
                {
                    string guid = item.GetAttribute("GUID"), name = item.GetAttribute("DisplayName");
                    if (guid == "" || name == "")
                        throw new ArgumentException("A group needs a GUID and a name.");
                    if (Group(guid) != null)
                        throw new ArgumentException("The group exists already: " + guid);
                    XmlElement g = data.CreateElement("Group");
                    g.SetAttribute("GUID", guid);
                    g.SetAttribute("DisplayName", name);
                    if (item.HasAttribute("Note"))
                        g.SetAttribute("Group_Note", item.GetAttribute("Note"));
                    groups.AppendChild(g);
                }
            }
        }

        /// <summary>
        /// Pops a message up at a client (by GUID or name), or at everyone for a null client. The
        /// stand-in has no agents to show it, so it keeps the message as an entry of the event log.
        /// </summary>
        public void APIMessPopup(string user, string message, int flags)
        {
            lock (sync)
            {
                string to = user == null ? "everyone" : ClientOrThrow(user).GetAttribute("User_DisplayName");
                XmlElement ev = data.CreateElement("Event");
                ev.SetAttribute("Type", "1");
                ev.SetAttribute("Descr", "Popup message to " + to + ": " + message);
                SetWhen(ev, DateTime.Now);
                data.SelectSingleNode("/TrafInsp/Events").AppendChild(ev);
            }
        }

        /// <summary>
        /// The events of [from, to) as EventLog/Event rows with the attributes Type (1 info,
        /// 2 warning, 3 error, 4 authorization, 5 billing), Time and Descr.
        /// </summary>
        string EventLogXml(DateTime from, DateTime to)
        {
            return Locked(d =>
            {
                XmlDocument doc = new XmlDocument();
                XmlElement log = doc.CreateElement("EventLog");
                doc.AppendChild(log);
                foreach (XmlElement e in Select("/TrafInsp/Events/Event"))
                {
                    DateTime t = When(e);
                    if (t < from || t >= to)
                        continue;
                    XmlElement row = doc.CreateElement("Event");
                    row.SetAttribute("Type", e.GetAttribute("Type"));
                    row.SetAttribute("Time", Inv(t));
                    row.SetAttribute("Descr", e.GetAttribute("Descr"));
                    log.AppendChild(row);
                }
                return XmlDecl + doc.OuterXml;
            });
        }
    }
}
