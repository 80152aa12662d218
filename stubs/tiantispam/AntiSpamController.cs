// Stand-in for the service's anti-spam plug-in: keeps the letters it saw and its rules in memory,
// loaded once from the seed section the service hands it, and answers the way the site's pages
// read the answers. It filters no mail: the rules are kept, ordered and listed, not applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace tiantispam
{
    public class AntiSpamController : ITIAntiSpamController
    {
        public const string VoidGuid = "{00000000-0000-0000-0000-000000000000}";

        class Letter
        {
            public string Id, Sender, Subject, Receiver;
            public DateTime Date;
            public int Tag;
        }

        class Rule
        {
            public string Id, Expr, Owner, Note;
            public int Context, Tag;
        }

        readonly object sync = new object();
        readonly List<Letter> letters = new List<Letter>();
        readonly List<Rule> rules = new List<Rule>();

        /// <summary>
        /// Loads the Letters/Letter and Rules/Rule elements of a seed section; a letter's Day
        /// counts days from startDay, its Time is the time of that day.
        /// </summary>
        public AntiSpamController(XmlElement seed, DateTime startDay)
        {
            foreach (XmlElement e in seed.SelectNodes("Letters/Letter"))
            {
                Letter l = new Letter();
                l.Id = e.GetAttribute("Id");
                l.Date = startDay.AddDays(int.Parse(e.GetAttribute("Day"), CultureInfo.InvariantCulture))
                    .Add(TimeSpan.Parse(e.GetAttribute("Time"), CultureInfo.InvariantCulture));
                l.Sender = e.GetAttribute("Sender");
                l.Subject = e.GetAttribute("Subject");
                l.Receiver = e.GetAttribute("Receiver");
                l.Tag = int.Parse(e.GetAttribute("Tag"), CultureInfo.InvariantCulture);
                letters.Add(l);
            }
            letters.Sort((a, b) => a.Date.CompareTo(b.Date));
            foreach (XmlElement e in seed.SelectNodes("Rules/Rule"))
            {
                Rule r = new Rule();
                r.Id = e.GetAttribute("Id");
                r.Context = int.Parse(e.GetAttribute("Context"), CultureInfo.InvariantCulture);
                r.Expr = e.GetAttribute("Expr");
                r.Tag = int.Parse(e.GetAttribute("Tag"), CultureInfo.InvariantCulture);
                r.Owner = e.GetAttribute("Owner");
                r.Note = e.GetAttribute("Note");
                rules.Add(r);
            }
        }

        static string Inv(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public string ListMessages(DateTime from, DateTime to, string sender, string receiver)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement list = (XmlElement)doc.AppendChild(doc.CreateElement("Messages"));
            lock (sync)
            {
                foreach (Letter l in letters)
                {
                    if (l.Date < from || l.Date >= to
                        || (!string.IsNullOrEmpty(sender) && l.Sender != sender)
                        || (!string.IsNullOrEmpty(receiver) && l.Receiver != receiver))
                        continue;
                    XmlElement item = (XmlElement)list.AppendChild(doc.CreateElement("Message"));
                    item.SetAttribute("id", l.Id);
                    item.SetAttribute("tag", Inv(l.Tag));
                    item.SetAttribute("date", l.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    item.SetAttribute("sender", l.Sender);
                    item.SetAttribute("subject", l.Subject);
                    item.SetAttribute("receiver", l.Receiver);
                }
            }
            return doc.OuterXml;
        }

        public bool TagMessage(string messageId, int tag)
        {
            lock (sync)
            {
                Letter l = letters.Find(x => x.Id == messageId);
                if (l == null)
                    return false;
                l.Tag = tag;
                return true;
            }
        }

        public string ListRules(string owner, string filter)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement list = (XmlElement)doc.AppendChild(doc.CreateElement("Rules"));
            lock (sync)
            {
                foreach (Rule r in rules)
                {
                    if ((!string.IsNullOrEmpty(owner) && r.Owner != owner)
                        || (!string.IsNullOrEmpty(filter) && r.Expr.IndexOf(filter, StringComparison.Ordinal) < 0))
                        continue;
                    XmlElement item = (XmlElement)list.AppendChild(doc.CreateElement("Rule"));
                    item.SetAttribute("id", r.Id);
                    item.SetAttribute("context", Inv(r.Context));
                    item.SetAttribute("expr", r.Expr);
                    item.SetAttribute("tag", Inv(r.Tag));
                    item.SetAttribute("owner", r.Owner);
                    item.SetAttribute("note", r.Note);
                }
            }
            return doc.OuterXml;
        }

        public string AddRule(string owner, int context, string expr, int tag, string note)
        {
            if ((context & 15) == 0 || string.IsNullOrEmpty(expr))
                return VoidGuid;
            Rule r = new Rule();
            r.Id = Guid.NewGuid().ToString("B").ToUpperInvariant();
            r.Owner = owner ?? "";
            r.Context = context & 15;
            r.Expr = expr;
            r.Tag = tag;
            r.Note = note ?? "";
            lock (sync)
                rules.Add(r);
            return r.Id;
        }

        public bool ChangeRule(string ruleId, int context, string expr, int tag, int move, string note)
        {
            if ((context & 15) == 0 || string.IsNullOrEmpty(expr))
                return false;
            lock (sync)
            {
                int i = rules.FindIndex(x => x.Id == ruleId);
                int to = i - Math.Sign(move);
                if (i < 0 || to < 0 || to >= rules.Count)
                    return false;
                Rule r = rules[i];
                r.Context = context & 15;
                r.Expr = expr;
                r.Tag = tag;
                r.Note = note ?? "";
                rules.RemoveAt(i);
                rules.Insert(to, r);
                return true;
            }
        }

        public bool RemoveRule(string ruleId)
        {
            lock (sync)
                return rules.RemoveAll(x => x.Id == ruleId) > 0;
        }
    }
}
