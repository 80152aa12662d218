/*
 * Tests the master page's tree menu for anonymous visitors, clients and the administrator. It also
 * covers sign-on with a right and a wrong password, Logoff's handling of its Redirect target, and
 * the script that WebAg.aspx sends. Menu entries are read as the text of the tree's node spans, in
 * page order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>Sign-on, the master page's menu, Logoff and WebAg.</summary>
    [Collection("Site")]
    public class PortalTests
    {
        readonly Site site;
        public PortalTests(Site site) { this.site = site; }

        /// <summary>
        /// Collects the text of every tvMM node whose id ends in "_txt", whatever digits and
        /// underscores mark its place in the tree.
        /// </summary>
        static List<string> MenuItems(Page p)
        {
            var items = new List<string>();
            foreach (Match m in Regex.Matches(p.Html, "id=\"ctl00_tvMM_[\\d_]+_txt\"[^>]*>([^<]*)<"))
                items.Add(m.Groups[1].Value);
            return items;
        }

        [Fact]
        public void AnonymousVisitorSeesNoExitAndNoAdminPages()
        {
            var items = MenuItems(site.Browser().Get("Default.aspx"));
            Assert.Contains("Home", items);
            Assert.DoesNotContain("Sign off", items);
            Assert.DoesNotContain("Billing", items);
        }

        [Fact]
        public void TIClientSeesHomeWithTheAgentAndExitButNoAdminMenu()
        {
            var items = MenuItems(site.SignedOn("ivanov").Get("Default.aspx"));
            // A signed-on client sees exactly these three entries, in this order.
            Assert.Equal(new[] { "Home", "Agent", "Sign off" }, items);
        }

        [Theory]
        [InlineData("Admin/events.aspx", "events.aspx")]
        [InlineData("Admin/shedule.aspx", "reports.aspx")] // a page entry names its menu node
        public void AdministratorSeesEveryAdminPageWithTheCurrentOneSelected(string path, string selectedRef)
        {
            var page = site.SignedOn("admin").Get(path);
            var items = MenuItems(page);
            foreach (var name in new[] { "Home", "Administration", "Traffic report", "Proxy log", "Client proxy log", "Current connections",
                "Billing", "Add cash", "Add group", "Send message", "Events", "Anti-spam", "Spam letters", "Spam rules", "Sign off" })
                Assert.Contains(name, items);
            // Exactly one link may carry the selectednode class; its href is compared as rendered,
            // relative to the page.
            var selected = Regex.Matches(page.Html, "<a [^>]*class=\"[^\"]*selectednode[^\"]*\" href=\"([^\"]*)\"");
            Assert.Single(selected);
            Assert.Equal(selectedRef, selected[0].Groups[1].Value);
        }

        [Fact]
        public void SignOnAcceptsTheRightPasswordOnly()
        {
            var b = site.Browser();
            var page = b.Get("Default.aspx");
            // The posted keys are the Login control's field names under the placeholder; a wrong
            // password leaves the login form on the page and no Sign off entry.
            page = b.PostBack(page, new() {
                ["ctl00$ContentPlaceHolder1$Login1$UserName"] = "admin",
                ["ctl00$ContentPlaceHolder1$Login1$Password"] = "wrong",
                ["ctl00$ContentPlaceHolder1$Login1$LoginButton"] = "Log In" });
            Assert.Contains("Login1_UserName", page.Html);
            Assert.DoesNotContain("Sign off", string.Join(",", MenuItems(page)));

            // A fresh browser signing on with the right password does get Sign off.
            Assert.Contains("Sign off", MenuItems(site.SignedOn("admin").Get("Default.aspx")));
        }

        [Theory]
        [InlineData("Admin/Billing.aspx", "/portal/Admin/Billing.aspx")]
        [InlineData("//evil.example/x", "/portal/Default.aspx")]
        [InlineData("\\\\evil.example\\x", "/portal/Default.aspx")]
        [InlineData(" /Admin/Billing.aspx", "/portal/Default.aspx")]
        public void LogoffSignsOffAndFollowsOnlyALocalRedirect(string target, string expected)
        {
            var b = site.SignedOn("admin");
            // follow: false returns the redirect response itself; a relative Location is resolved
            // against the request address before comparing paths.
            var res = b.Get("Logoff.aspx?Redirect=" + System.Uri.EscapeDataString(target), follow: false);
            // Only a local path is followed: protocol-relative, backslash and space-prefixed
            // targets all fall back to Default.aspx.
            Assert.Equal(expected, res.Location.IsAbsoluteUri ? res.Location.AbsolutePath : new System.Uri(res.Url, res.Location).AbsolutePath);
            // The same browser afterwards sees the menu of a visitor who is not signed on.
            Assert.DoesNotContain("Sign off", MenuItems(b.Get("Default.aspx")));
        }

        [Fact]
        public void WebAgOpensTheAgentAndReturnsToTheHomePage()
        {
            var html = site.Browser().Get("WebAg.aspx").Html;
            Assert.Contains("window.open('/user/tiagent.xml?Request=0&RespAll=1&RespHint=1'", html);
            // The script cuts 10 characters from the path, the length of "WebAg.aspx", and appends
            // Default.aspx.
            Assert.Contains("location.href = location.pathname.substring(0, loc_len - 10) + 'Default.aspx'", html);
        }
    }
}
