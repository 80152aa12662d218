/*
 * Tests the group, message, event and link pages of the admin area. Each test signs on through the
 * shared Site fixture, fetches a page with Get, and posts its form back with PostBack. Field
 * values in those posts are keyed by the placeholder prefix P. Results are read back with regular
 * expressions over the returned HTML, mostly from the lblInfo label. Group names and message texts
 * get eight hex characters of a new GUID, so each run creates its own records instead of finding
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>Add group, send message, events, and the reports and anti-spam link pages.</summary>
    [Collection("Site")]
    public class GroupsTests
    {
        /// <summary>
        /// Controls inside the master page's content placeholder post under this full name, so
        /// every posted field key starts with it.
        /// </summary>
        const string P = "ctl00$ContentPlaceHolder1$";
        /// <summary>
        /// GUID of the existing group called "Office"; ExistingNameEditsThatGroupInsteadOfAddingOne
        /// proves it by reading it back from the hidden field.
        /// </summary>
        const string Office = "{11111111-1111-1111-1111-111111111111}";
        readonly Site site;
        public GroupsTests(Site site) { this.site = site; }

        /// <summary>
        /// Returns capture group 1 of the first match, or an empty string when nothing matches,
        /// because a failed Match yields empty group values; GroupGuid and BillType rely on that.
        /// </summary>
        static string Find(Page p, string pattern) => Regex.Match(p.Html, pattern).Groups[1].Value;
        static string Info(Page p) => p.Text("lblInfo");
        /// <summary>
        /// Empty when the hidden field is absent or blank, which is how EmptyGroupNameIsRefused
        /// shows that no group was loaded.
        /// </summary>
        static string GroupGuid(Page p) => Find(p, "id=\"ctl00_ContentPlaceHolder1_hfGroupGuid\"[^>]*value=\"([^\"]*)\"");
        /// <summary>
        /// The dollar signs are escaped because they are regex anchors, and the pattern needs the
        /// value attribute directly followed by "checked", so it finds only the selected radio
        /// item.
        /// </summary>
        static string BillType(Page p) => Find(p, "name=\"ctl00\\$ContentPlaceHolder1\\$rblBillType\" value=\"(\\w+)\" checked");

        /// <summary>
        /// Fetches the form fresh so PostBack has a page to post back, then presses btnAdd; for a
        /// name that already exists the same press loads that group for editing rather than adding
        /// one.
        /// </summary>
        Page EnterGroup(Browser b, string name, string note = "")
        {
            var page = b.Get("Admin/addgroup.aspx");
            return b.PostBack(page, new() { [P + "tbName"] = name, [P + "tbNote"] = note, [P + "btnAdd"] = "Add" });
        }

        [Theory]
        [InlineData("APITraffBillTypeOut")]
        [InlineData("APITraffBillTypeSumm")]
        [InlineData("APITraffBillTypeMax")]
        public void NewGroupGetsItsBillingSavedAndReadBackAsChosen(string billType)
        {
            // Eight hex characters from a new GUID give each theory case its own group name.
            string name = "Group " + Guid.NewGuid().ToString("N")[..8];
            var b = site.SignedOn("admin");
            var page = EnterGroup(b, name, "lab");
            Assert.Equal("Added.", Info(page));
            Assert.Contains("Group: " + name, page.Html);

            // A null field set with event target Tabs and argument "1" switches to the second tab,
            // where the billing radio list lives; a new group starts on the In type, so each
            // theory value is a real change.
            page = b.PostBack(page, null, P + "Tabs", "1");
            Assert.Equal("APITraffBillTypeIn", BillType(page));
            page = b.PostBack(page, new() { [P + "rblBillType"] = billType, [P + "ntbPrice"] = "0.25", [P + "tbUnit"] = "RUB", [P + "btnAdd"] = "Save" });
            Assert.Equal("The data was updated.", Info(page));

            // A second, separately signed-on browser re-enters the name, so the bill type, price
            // and unit are read from what was saved and not from this browser's page.
            var again = site.SignedOn("admin");
            page = again.PostBack(EnterGroup(again, name), null, P + "Tabs", "1");
            Assert.Equal(billType, BillType(page));
            Assert.Contains("value=\"0.25\"", page.Html);
            Assert.Contains("value=\"RUB\"", page.Html);
        }

        [Fact]
        public void ExistingNameEditsThatGroupInsteadOfAddingOne()
        {
            // "Office" already exists, so the add form loads that group: its GUID fills the hidden
            // field and the button reads Save.
            var page = EnterGroup(site.SignedOn("admin"), "Office");
            Assert.Equal(Office, GroupGuid(page));
            Assert.NotEqual("Added.", Info(page));
            Assert.Contains("value=\"Save\"", page.Html);
        }

        [Fact]
        public void AWrongNumberIsRefusedWithAMessage()
        {
            var b = site.SignedOn("admin");
            var page = EnterGroup(b, "Office");
            // Saving with an empty price keeps status 200 and shows the .NET format-error text in
            // lblInfo instead of an error page.
            page = b.PostBack(page, new() { [P + "ntbPrice"] = "", [P + "btnAdd"] = "Save" });
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Equal("Input string was not in a correct format.", Info(page));
        }

        [Fact]
        public void EmptyGroupNameIsRefused()
        {
            // An empty name adds nothing: the message asks for a name, the button stays Add and no
            // GUID is loaded.
            var page = EnterGroup(site.SignedOn("admin"), "");
            Assert.Equal("Enter a name.", Info(page));
            Assert.Contains("value=\"Add\"", page.Html);
            Assert.Equal("", GroupGuid(page));
        }

        [Theory]
        [InlineData("", "", "everyone")]
        [InlineData(Office, "", "ivanov", "petrov")]
        [InlineData("", "{A0000000-0000-0000-0000-000000000003}", "sidorov")]
        public void MessageReachesTheChosenClientsOnlyAndShowsInTheEvents(string group, string client, params string[] expected)
        {
            string text = "msg " + Guid.NewGuid().ToString("N")[..8];
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/sendmsg.aspx");
            // The group is posted on its own, with the dropdown as event target as its
            // auto-postback would be, before the client and text are posted with Send.
            if (group != "")
                page = b.PostBack(page, new() { [P + "ddlUserGroup"] = group }, P + "ddlUserGroup");
            page = b.PostBack(page, new() { [P + "ddlUser"] = client, [P + "txaMsg"] = text, [P + "btnSend"] = "Send" });
            Assert.Equal("The message was sent.", Info(page));

            var events = b.Get("Admin/events.aspx").Html;
            // Each event line "Popup message to X: text<" yields one recipient. The text holds
            // only letters, digits and a space, so it goes into the pattern unescaped, and the
            // trailing "<" stops a longer description from matching.
            var reached = Regex.Matches(events, "Popup message to (\\w+): " + text + "<").Select(m => m.Groups[1].Value);
            // Both sides are sorted, so only the set of recipients and their count are compared,
            // not the order of the events.
            Assert.Equal(expected.OrderBy(x => x), reached.OrderBy(x => x));
        }

        [Fact]
        public void MessageToTheSessionsClientPreselectsIt()
        {
            var b = site.SignedOn("admin");
            // Choosing a client on the cash page stores it for this browser's session, and
            // sendmsg.aspx?action=client then renders that client as the selected option.
            b.PostBack(b.Get("Admin/Add_cash.aspx"), new() { [P + "ddlFChAbon"] = "{A0000000-0000-0000-0000-000000000002}", [P + "btnChoose"] = "Select" });
            var page = b.Get("Admin/sendmsg.aspx?action=client");
            Assert.Matches("<option selected=\"selected\" value=\"\\{A0000000-0000-0000-0000-000000000002\\}\">petrov<", page.Html);
        }

        /// <summary>
        /// Time cells are parsed with en-US rules, so month/day order and AM/PM read the same on
        /// any machine; a cell that is not a date throws and fails the test.
        /// </summary>
        static List<(string Icon, DateTime Time, string Descr)> EventRows(Page p) =>
            Regex.Matches(p.Html, "<td><img src=\"([^\"]*)\" /></td><td>([^<]*)</td><td align=\"left\">([^<]*)</td>")
                .Select(m => (m.Groups[1].Value, DateTime.Parse(m.Groups[2].Value, CultureInfo.GetCultureInfo("en-US")), m.Groups[3].Value)).ToList();

        [Fact]
        public void EventsShowNewestFirstWithAnIconPerType()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/events.aspx");
            var rows = EventRows(page);
            Assert.Contains(rows, r => r.Descr == "Disk space for logs is running low" && r.Icon == "../Images/excl.gif");
            Assert.Contains(rows, r => r.Descr == "Cannot reach the DNS server 10.0.0.1 retrying in 60 s" && r.Icon == "../Images/err.gif");
            // The page order must equal the times sorted newest first; rows with equal times pass
            // in either order.
            Assert.Equal(rows.Select(r => r.Time).OrderByDescending(t => t), rows.Select(r => r.Time));
            // Each distinct icon is resolved against the page address, so "../Images/excl.gif"
            // from /portal/Admin/events.aspx becomes /portal/Images/excl.gif; removing "/portal/"
            // gives the site-relative path Get takes, and every icon must answer 200.
            foreach (var icon in rows.Select(r => r.Icon).Distinct())
                Assert.Equal(HttpStatusCode.OK, b.Get(new Uri(page.Url, icon).AbsolutePath.Substring("/portal/".Length)).Status);
        }

        [Fact]
        public void EventTypeFilterKeepsOnlyThatType()
        {
            var b = site.SignedOn("admin");
            // Posting value "4" with the dropdown as event target filters without any other
            // button; every remaining row must then carry the same icon.
            var page = b.PostBack(b.Get("Admin/events.aspx"), new() { [P + "ddlEventsType"] = "4" }, P + "ddlEventsType");
            var rows = EventRows(page);
            Assert.Contains(rows, r => r.Descr == "Client ivanov signed on from 192.168.0.11");
            Assert.All(rows, r => Assert.Equal("../Images/auto1.gif", r.Icon));
        }

        [Theory]
        [InlineData("Admin/reports.aspx", "/portal/Admin_NetStat.aspx", "/portal/Admin_Proxy.aspx", "/portal/Admin/Billing.aspx")]
        [InlineData("Admin/antispam.aspx", "/portal/Admin/letters.aspx", "/portal/Admin/adminspamrules.aspx")]
        public void LinkPagesLinkTheirPages(string path, params string[] expected)
        {
            var page = site.SignedOn("admin").Get(path);
            // Links are read from controls whose ids start with hl, and each is resolved to an
            // absolute path; Assert.Equal then checks their count and order against the expected
            // list.
            var links = Regex.Matches(page.Html, "id=\"ctl00_ContentPlaceHolder1_hl\\w+\" href=\"([^\"]*)\">[^<]+</a>")
                .Select(m => new Uri(page.Url, m.Groups[1].Value).AbsolutePath);
            Assert.Equal(expected, links);
        }

        [Theory]
        [InlineData("Admin/addgroup.aspx")]
        [InlineData("Admin/sendmsg.aspx")]
        [InlineData("Admin/events.aspx")]
        [InlineData("Admin/reports.aspx")]
        [InlineData("Admin/antispam.aspx")]
        public void NonAdministratorSeesNoInformation(string path)
        {
            // The operator can sign on but is not an administrator, so each page renders the
            // lblNoInfo text.
            var page = site.SignedOn("operator").Get(path);
            Assert.Contains("id=\"ctl00_ContentPlaceHolder1_lblNoInfo\">No information.</span>", page.Html);
            // Only the HTML from the label onward is searched, so menu entries earlier in the
            // master page, such as "Spam rules", don't fail the check.
            foreach (var shown in new[] { "Service started", "ivanov", "Traffic report</a>", "Spam rules</a>", "Name:" })
                Assert.DoesNotContain(shown, page.Html.Substring(page.Html.IndexOf("ctl00_ContentPlaceHolder1_lblNoInfo")));
        }
    }
}
