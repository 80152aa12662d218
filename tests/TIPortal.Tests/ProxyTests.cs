/*
 * Tests the per-client proxy log and the all-clients proxy log. Each test signs on, posts the
 * date, client, group, content-type or host filters, and reads the grid's request links back with
 * regular expressions. Links, Rows, Span and Value HTML-decode what they capture, so addresses
 * with entities compare as plain text. Dates are written with the en-US short date pattern to
 * match the text the pages show in their date boxes.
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
    /// <summary>The proxy log of one client (Admin/Proxy.aspx) and of all clients (Admin_Proxy.aspx).</summary>
    [Collection("Site")]
    public class ProxyTests
    {
        const string P = "ctl00$ContentPlaceHolder1$";
        const string Petrov = "{A0000000-0000-0000-0000-000000000002}";
        const string Smith = "{A0000000-0000-0000-0000-000000000004}";
        const string Office = "{11111111-1111-1111-1111-111111111111}";
        /// <summary>
        /// A path long enough that both grids shorten its link text, which the tests rebuild from
        /// its first and last characters.
        /// </summary>
        const string LongPath = "/manuals/networking/proxy/configuration-guide-chapter-12.html";
        /// <summary>
        /// With en-US, the "d" format gives month/day/year without leading zeros.
        /// </summary>
        static readonly CultureInfo En = new CultureInfo("en-US");
        readonly Site site;
        public ProxyTests(Site site) { this.site = site; }

        static string D(DateTime d) => d.ToString("d", En);

        /// <summary>The requests of the grid: the link's address and its text, in order.</summary>
        static List<(string Href, string Text)> Links(Page p) =>
            Regex.Matches(p.Html, "<a title=\"[^\"]*\" href=\"(http://[^\"]*)\" target=\"_blank\">([^<]*)</a>")
                .Select(m => (WebUtility.HtmlDecode(m.Groups[1].Value), WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();

        static List<string> Hrefs(Page p) => Links(p).Select(l => l.Href).ToList();

        /// <summary>The rows of the all-clients grid: client name and request address.</summary>
        static List<(string Client, string Href)> Rows(Page p) =>
            Regex.Matches(p.Html, "<tr>\\s*<td>[^<]*</td><td>([^<]*)</td>.*?href=\"(http://[^\"]*)\"", RegexOptions.Singleline)
                .Select(m => (m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();

        /// <summary>
        /// Text of the element with the given id up to its first tag, decoded; empty when absent.
        /// </summary>
        static string Span(Page p, string id) =>
            WebUtility.HtmlDecode(Regex.Match(p.Html, "id=\"ctl00_ContentPlaceHolder1_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value);

        /// <summary>
        /// Finds the input by its full posted name first, then reads its value attribute wherever
        /// it sits in the tag; empty when either is missing.
        /// </summary>
        static string Value(Page p, string id) =>
            WebUtility.HtmlDecode(Regex.Match(Regex.Match(p.Html, "<input[^>]*name=\"" + Regex.Escape(P + id) + "\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value);

        [Fact]
        public void ClientLogShowsTheChosenClientsRequestsAsLinks()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/Proxy.aspx");
            // On first load the page already shows a default client and its log.
            Assert.Equal("ivanov", Span(page, "DisplayName"));
            var docs = Links(page).Single(l => l.Href == "http://docs.example.org" + LongPath);
            // The client log keeps the first 20 characters of the path, "..", and the last 8; the
            // all-clients log keeps 30 instead.
            Assert.Equal("http://docs.example.org" + LongPath.Substring(0, 20) + ".." + LongPath.Substring(LongPath.Length - 8), docs.Text);

            page = b.PostBack(page, new() { [P + "ddlFChAbon"] = Petrov, [P + "btnChoose"] = "Select" });
            Assert.Equal("petrov", Span(page, "DisplayName"));
            // The tariff start text begins with the date 20 days back followed by a space and more
            // text.
            Assert.StartsWith(D(DateTime.Today.AddDays(-20)) + " ", Span(page, "TarifStart"));
            Assert.Equal(new[] { "http://news.example.net/today/index.html", "http://video.example.net:8080/clips/clip.mp4",
                "http://img.example.net/photo.jpg" }, Hrefs(page));

            // A second choice shows the new client's log, not the one the session held.
            page = b.PostBack(page, new() { [P + "ddlUserGroup"] = "" }, P + "ddlUserGroup");
            page = b.PostBack(page, new() { [P + "ddlFChAbon"] = Smith, [P + "btnChoose"] = "Select" });
            Assert.Equal("smith", Span(page, "DisplayName"));
            Assert.Equal(new[] { "http://mail.example.org/login", "http://weather.example.org/forecast" }, Hrefs(page));
        }

        [Fact]
        public void ClientLogOfRepDateShowsThatDayOnly()
        {
            var yesterday = DateTime.Today.AddDays(-1);
            // A RepDate in the query string fills the start box with that day and the end box with
            // the next day, and only that day's single request is listed.
            var page = site.SignedOn("admin").Get("Admin/Proxy.aspx?RepDate=" + Uri.EscapeDataString(D(yesterday)));
            Assert.Equal(D(yesterday), Value(page, "txbFDateStart"));
            Assert.Equal(D(DateTime.Today), Value(page, "txbFDateEnd"));
            Assert.Equal(new[] { "http://yesterday.example.com/" }, Hrefs(page));
        }

        [Theory]
        [InlineData("Admin/Proxy.aspx", "btnProxyStatShow")]
        [InlineData("Admin_Proxy.aspx", "btnShow")]
        public void EmptyRangeGivesAnEmptyGridAndAWrongDateIsRefused(string url, string show)
        {
            var b = site.SignedOn("admin");
            var page = b.Get(url);
            // A range with no data still renders the grid with its header row, but with no links.
            page = b.PostBack(page, new() { [P + "txbFDateStart"] = "1/1/2020", [P + "txbFDateEnd"] = "1/2/2020", [P + show] = "Show" });
            Assert.Contains("id=\"ctl00_ContentPlaceHolder1_gvRepProxy\"", page.Html);
            Assert.Contains(">Request</th>", page.Html);
            Assert.Empty(Links(page));

            // An impossible start date keeps status 200, shows the validator's message and renders
            // no grid.
            page = b.PostBack(page, new() { [P + "txbFDateStart"] = "13/45/2026", [P + show] = "Show" });
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("Enter a valid date.", page.Html);
            Assert.DoesNotContain("id=\"ctl00_ContentPlaceHolder1_gvRepProxy\"", page.Html);
        }

        [Fact]
        public void AllClientsLogShowsEveryClientNarrowedToAClientOrAContentType()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin_Proxy.aspx");
            // This post and the two later ones each start from the page first loaded, so every
            // filter is tried on its own and none carries over.
            var shown = b.PostBack(page, new() { [P + "btnShow"] = "Show" });
            var rows = Rows(shown);
            Assert.Contains(("ivanov", "http://www.example.com/"), rows);
            Assert.Contains(("petrov", "http://video.example.net:8080/clips/clip.mp4"), rows);
            Assert.Contains(("smith", "http://mail.example.org/login"), rows);
            var docs = Links(shown).Single(l => l.Href == "http://docs.example.org" + LongPath);
            Assert.Equal("http://docs.example.org" + LongPath.Substring(0, 30) + ".." + LongPath.Substring(LongPath.Length - 8), docs.Text);

            var client = b.PostBack(page, new() { [P + "ddlUser"] = Smith, [P + "btnShow"] = "Show" });
            // Narrowing to one client gives just that client's two rows, in order.
            Assert.Equal(new[] { ("smith", "http://mail.example.org/login"), ("smith", "http://weather.example.org/forecast") }, Rows(client));

            var images = b.PostBack(page, new() { [P + "ddListContType"] = "image", [P + "btnShow"] = "Show" });
            Assert.Equal(new[] { "http://img.example.com/logo.png", "http://img.example.net/photo.jpg" }, Hrefs(images));
        }

        [Fact]
        public void PagingShowsTheRestOfTheLog()
        {
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin_Proxy.aspx"), new() { [P + "btnShow"] = "Show" });
            // The grid shows 10 requests a page; "Page$2" is the grid's paging argument for the
            // second page.
            Assert.Equal(10, Links(page).Count);
            Assert.DoesNotContain("http://last.example.com/end", Hrefs(page));

            page = b.PostBack(page, null, P + "gvRepProxy", "Page$2");
            Assert.Contains("http://last.example.com/end", Hrefs(page));
            Assert.DoesNotContain("http://www.example.com/", Hrefs(page));
        }

        [Theory]
        [InlineData("btnDateNow")]
        [InlineData("btnDateYest")]
        [InlineData("btnThisMonth")]
        [InlineData("btnLastMonth")]
        public void DateButtonsShowTheirRange(string button)
        {
            // first is the 1st of this month: on day 17, AddDays(1 - 17) goes back 16 days.
            DateTime today = DateTime.Today, yesterday = today.AddDays(-1), first = today.AddDays(1 - today.Day);
            // Ranges run from the start date up to, but not including, the end date; last month
            // ends at this month's 1st.
            var (from, to) = button switch
            {
                "btnDateNow" => (today, today.AddDays(1)),
                "btnDateYest" => (yesterday, today),
                "btnThisMonth" => (first, today.AddDays(1)),
                _ => (first.AddMonths(-1), first)
            };
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin_Proxy.aspx"), new() { [P + button] = "x" });
            Assert.Equal(D(from), Value(page, "txbFDateStart"));
            Assert.Equal(D(to), Value(page, "txbFDateEnd"));
            // The request from yesterday must appear exactly when yesterday lies in the range; on
            // the 1st of a month, "this month" starts today and leaves it out.
            Assert.Equal(yesterday >= from && yesterday < to, Hrefs(page).Contains("http://yesterday.example.com/"));
            Assert.Equal(today >= from && today < to, Hrefs(page).Contains("http://www.example.com/"));
        }

        [Theory]
        [InlineData("a*b", "http://shop.example.com/search?q=a*b")]
        [InlineData("it's", "http://blog.example.com/it's-here")]
        public void HostFilterMatchesLiterally(string text, string expected)
        {
            var b = site.SignedOn("admin");
            // "*" and the apostrophe must each match as a plain character: exactly one request
            // address contains that text.
            var page = b.PostBack(b.Get("Admin_Proxy.aspx"), new() { [P + "txbHost"] = text, [P + "btnShow"] = "Show" });
            Assert.Equal(new[] { expected }, Hrefs(page));
        }

        [Fact]
        public void GroupFilterKeepsOnlyThatGroupsClients()
        {
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin_Proxy.aspx"), new() { [P + "ddlUserGroup"] = Office }, P + "ddlUserGroup");
            // After the group's postback, ddlUser's options whose values start with "{" are taken
            // as its members; options without a GUID value are left out.
            var users = Regex.Match(page.Html, "<select name=\"" + Regex.Escape(P + "ddlUser") + "\".*?</select>", RegexOptions.Singleline).Value;
            var members = Regex.Matches(users, "<option[^>]*value=\"\\{[^\"]*\"[^>]*>([^<]*)<").Select(m => m.Groups[1].Value).ToList();
            Assert.NotEmpty(members);

            page = b.PostBack(page, new() { [P + "btnShow"] = "Show" });
            var clients = Rows(page).Select(r => r.Client).Distinct().ToList();
            Assert.NotEmpty(clients);
            // Every client in the shown rows must be one of those members.
            Assert.All(clients, c => Assert.Contains(c, members));
        }

        [Theory]
        [InlineData("Admin/Proxy.aspx", "ivanov", "The account ivanov is not an administrator")]
        [InlineData("Admin_Proxy.aspx", "ivanov", "The account ivanov is not an administrator")]
        [InlineData("Admin/Proxy.aspx", null, "Please sign on")]
        [InlineData("Admin_Proxy.aspx", null, "Please sign on")]
        public void NonAdministratorSeesTheNoInformationText(string url, string login, string text)
        {
            // A null login uses a browser that is not signed on; either way the label starts with
            // the refusal, and the page has no options and no request links.
            var page = (login == null ? site.Browser() : site.SignedOn(login)).Get(url);
            Assert.StartsWith(text, Span(page, "lblNoInfo"));
            Assert.DoesNotContain("<option", page.Html);
            Assert.Empty(Links(page));
        }
    }
}
