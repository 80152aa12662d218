/*
 * Tests the cash top-up page and the billing report page through a Browser, reading amounts and
 * rows back from the HTML. Clients and groups are identified by GUID strings in braces, which
 * serve both as dropdown values and as the id suffixes of the billing page's link buttons. Report
 * walks group link, client link and report button in that order, and Rows cuts the data rows out
 * of the report grid. Top-ups accumulate on the shared site, so every amount check compares with a
 * value read earlier in the same test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>Admin/Add_cash.aspx (cash top-ups) and Admin/Billing.aspx (the billing report).</summary>
    [Collection("Site")]
    public class BillingTests
    {
        /// <summary>
        /// Prefix of posted control names in the content placeholder.
        /// </summary>
        const string P = "ctl00$ContentPlaceHolder1$";
        /// <summary>
        /// Value of petrov in the client dropdowns, and the suffix of his link's name on the
        /// billing page.
        /// </summary>
        const string Petrov = "{A0000000-0000-0000-0000-000000000002}";
        const string Ivanov = "{A0000000-0000-0000-0000-000000000001}", Sidorov = "{A0000000-0000-0000-0000-000000000003}",
            Sidorov2 = "{A0000000-0000-0000-0000-000000000005}";
        /// <summary>
        /// Group ids, used the same way as client ids in dropdowns and links.
        /// </summary>
        const string Office = "{11111111-1111-1111-1111-111111111111}", Sales = "{22222222-2222-2222-2222-222222222222}";
        /// <summary>
        /// Start of a rendered id in the placeholder; a GUID appended to it checks that a link
        /// exists.
        /// </summary>
        const string Link = "id=\"ctl00_ContentPlaceHolder1_";
        readonly Site site;
        public BillingTests(Site site) { this.site = site; }

        /// <summary>
        /// Text of the element with that id up to its first child tag, or "" when the id is absent.
        /// </summary>
        static string Span(Page p, string id) =>
            Regex.Match(p.Html, "id=\"ctl00_ContentPlaceHolder1_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;

        /// <summary>
        /// Takes the text before the first space and parses it with the invariant culture,
        /// thousands separators allowed: "1,012.25 USD" gives 1012.25.
        /// </summary>
        static double Amount(Page p, string id) =>
            double.Parse(Span(p, id).Split(' ')[0], NumberStyles.Number, CultureInfo.InvariantCulture);

        /// <summary>The add-cash page with petrov chosen.</summary>
        static Page Petrov_(Browser b) =>
            b.PostBack(b.Get("Admin/Add_cash.aspx"), new() { [P + "ddlFChAbon"] = Petrov, [P + "btnChoose"] = "Select" });

        /// <summary>
        /// The note goes in AdmNote, and the Add button is named so its click is raised.
        /// </summary>
        static Page TopUp(Page page, Browser b, string amount, string note) =>
            b.PostBack(page, new() { [P + "txbFCashToAdd"] = amount, [P + "AdmNote"] = note, [P + "btnAddCash"] = "Add" });

        /// <summary>A client's billing report reached by the links: group, then client, then a report button.</summary>
        static Page Report(Browser b, string group, string client, string button, string text)
        {
            // Group and client links are link buttons, posted as event targets with no argument.
            var p = b.PostBack(b.Get("Admin/Billing.aspx"), null, P + group);
            p = b.PostBack(p, null, P + client);
            return b.PostBack(p, new() { [P + button] = text });
        }

        /// <summary>The data rows of the report grid.</summary>
        static List<string> Rows(Page p)
        {
            // Singleline lets "." cross lines, and the lazy groups stop at the first table end
            // after the caption.
            var m = Regex.Match(p.Html, "id=\"ctl00_ContentPlaceHolder1_gvRepBilling\".*?</caption>(.*?)</table>", RegexOptions.Singleline);
            Assert.True(m.Success, "no report grid");
            // Pieces without a td cell, such as the header and the text before it, are dropped.
            return m.Groups[1].Value.Split("<tr>").Where(r => r.Contains("<td")).ToList();
        }

        /// <summary>
        /// The event name is the first bold-styled text in the row.
        /// </summary>
        static string EventText(string row) =>
            Regex.Match(row, "font-weight:bold;\">([^<]*)<").Groups[1].Value;

        [Fact]
        public void TopUpAddsTheAmountToCashAndBalance()
        {
            var b = site.SignedOn("admin");
            var page = Petrov_(b);
            double cash = Amount(page, "TarifCash"), balance = Amount(page, "TarifBalance");

            page = TopUp(page, b, "12.25", "");
            Assert.Contains("Added to the cash: 12.25 USD.", page.Html);
            Assert.Equal("petrov", Span(page, "DisplayName"));
            // Compared to six decimal places, since the amounts are doubles parsed from text.
            Assert.Equal(cash + 12.25, Amount(page, "TarifCash"), 6);
            Assert.Equal(balance + 12.25, Amount(page, "TarifBalance"), 6);
        }

        [Theory]
        [InlineData(true, "petrov")]
        [InlineData(false, "ivanov")]
        public void TopUpGoesToTheShownClientWhenTheGroupListChanged(bool choose, string shown)
        {
            var b = site.SignedOn("admin");
            var page = choose ? Petrov_(b) : b.Get("Admin/Add_cash.aspx");
            double cash = Amount(page, "TarifCash");
            // The group dropdown posts back on its own; afterwards, the client shown must be the
            // one chosen before the change, or the page's default ivanov when nothing was chosen.
            page = b.PostBack(page, new() { [P + "ddlUserGroup"] = Sales }, P + "ddlUserGroup");
            Assert.Equal(shown, Span(page, "DisplayName"));

            page = TopUp(page, b, "3", "");
            Assert.Equal(shown, Span(page, "DisplayName"));
            Assert.Equal(cash + 3, Amount(page, "TarifCash"), 6);
        }

        [Theory]
        [InlineData("abc")]
        [InlineData("-5")]
        [InlineData("")]
        public void TopUpOfNoPositiveNumberIsRefused(string amount)
        {
            var b = site.SignedOn("admin");
            var page = Petrov_(b);
            double cash = Amount(page, "TarifCash");

            // Covers text that is not a number, a negative amount and an empty box.
            page = TopUp(page, b, amount, "");
            Assert.DoesNotContain("Added to the cash", page.Html);
            Assert.Contains("Enter a positive amount.", page.Html);
            // The amount is read again on a fresh page, so a partly applied top-up would still
            // show.
            Assert.Equal(cash, Amount(Petrov_(b), "TarifCash"), 6);
        }

        [Fact]
        public void TopUpShowsInThePaymentsReport()
        {
            var b = site.SignedOn("admin");
            string note = "paid " + Guid.NewGuid().ToString("N");
            // The leading "!" is given in the note but must not appear in the report; the GUID
            // makes the row unique among other tests' top-ups.
            TopUp(Petrov_(b), b, "7.5", "!" + note);

            var row = Rows(Report(b, Office, Petrov, "btnPayShow", "Payments")).Single(r => r.Contains(note));
            Assert.Equal("Cash changed", EventText(row));
            Assert.Contains("7.50 USD", row);
            Assert.DoesNotContain("!" + note, row);
        }

        [Fact]
        public void BillingShowsTheClientItNamesNotTheOneChosenOnAddCash()
        {
            var b = site.SignedOn("admin");
            // Choosing petrov on the cash page must not carry over to the billing page.
            Petrov_(b);
            var page = Report(b, Office, Ivanov, "btnPayShow", "Payments");
            Assert.Contains(">Client: ivanov<", page.Html);
            Assert.Contains(Rows(page), r => r.Contains("Top-up at the desk"));
        }

        [Fact]
        public void BillingDrillsDownFromGroupsToAClientsLogAndBackUp()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/Billing.aspx");
            Assert.Contains(">Groups:<", page.Html);
            Assert.Contains(Link + Sales + "\" href=\"javascript:", page.Html);

            page = b.PostBack(page, null, P + Office);
            Assert.Contains(">Group: Office<", page.Html);
            Assert.Contains(Link + Ivanov + "\"", page.Html);
            Assert.Contains(Link + Petrov + "\"", page.Html);
            Assert.DoesNotContain(Link + Sidorov + "\"", page.Html);

            page = b.PostBack(page, null, P + Ivanov);
            Assert.Contains(">Client: ivanov<", page.Html);
            var events = Rows(page).Select(EventText).ToList();
            Assert.Contains("Billing started", events);
            Assert.Contains("Credit", events);

            page = b.PostBack(page, null, P + "lbtnGoUpLevel");
            Assert.Contains(">Group: Office<", page.Html);
            page = b.PostBack(page, null, P + "lbtnGoUpLevel");
            Assert.Contains(">Groups:<", page.Html);

            // Two clients of one name each get their own link.
            page = b.PostBack(page, null, P + Sales);
            Assert.Contains(Link + Sidorov + "\"", page.Html);
            Assert.Contains(Link + Sidorov2 + "\"", page.Html);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ChoosingAClientWithAWrongDateShowsTheDateMessage(bool byLink)
        {
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin/Billing.aspx"), null, P + Office);
            var wrong = new Dictionary<string, string> { [P + "txbFDateStart"] = "13/45/2026" };
            if (!byLink)
                wrong[P + "ddlUser"] = Petrov;
            // Either the client link or the client dropdown is the event target, posted together
            // with a start date that cannot be a month/day/year.
            page = b.PostBack(page, wrong, byLink ? P + Petrov : P + "ddlUser");
            Assert.Equal(System.Net.HttpStatusCode.OK, page.Status);
            Assert.Contains("_valFromDate2\" style=\"color:Red;\">Enter a valid date.", page.Html);
            Assert.DoesNotContain("gvRepBilling", page.Html);
        }

        [Fact]
        public void TotalsRowOnlyWhenAllRowsShareOneCurrencyAndTheBoxIsKept()
        {
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin/Billing.aspx"), new() { [P + "btnSumm"] = "Calculate" });
            Assert.Contains(">EUR<", page.Html);
            // Over all groups, the rows mix currencies, so no totals row is rendered.
            Assert.DoesNotContain("TRSumm", page.Html);

            // Ticking the box and opening Office, whose rows share one currency, brings up the
            // totals row.
            page = b.PostBack(page, new() { [P + "cbCalcSumm"] = "on" }, P + Office);
            Assert.Contains(">Group: Office<", page.Html);
            Assert.Contains("TRSumm", page.Html);
            Assert.Contains("Total:", page.Html);

            page = b.Get("Admin/Billing.aspx");
            // A fresh GET still shows the box ticked, so the choice outlasts the request.
            Assert.Matches("<input id=\"ctl00_ContentPlaceHolder1_cbCalcSumm\"[^>]*checked", page.Html);
        }

        [Fact]
        public void PaymentsShowOnlyPaymentEvents()
        {
            var b = site.SignedOn("admin");
            var all = Rows(Report(b, Office, Ivanov, "btnAllShow", "All")).Select(EventText).ToList();
            var pay = Rows(Report(b, Office, Ivanov, "btnPayShow", "Payments")).Select(EventText).ToList();
            Assert.Contains("Credit", all);
            Assert.Contains("Billing started", pay);
            Assert.Contains("Cash changed", pay);
            // Every row of the payments report must be one of these two events.
            Assert.All(pay, e => Assert.Contains(e, new[] { "Billing started", "Cash changed" }));
        }

        [Fact]
        public void WorkCollapsesARunOfOneState()
        {
            var b = site.SignedOn("admin");
            var all = Rows(Report(b, Office, Ivanov, "btnAllShow", "All"));
            var states = Rows(Report(b, Office, Ivanov, "btnWorkShow", "Work"))
                .Select(r => Regex.Match(r, "user_(in)?active\\.gif").Value).ToList();
            Assert.True(states.Count >= 3 && states.Count < all.Count, string.Join(",", states));
            for (int i = 1; i < states.Count; i++)
                Assert.NotEqual(states[i - 1], states[i]);

            // From before ivanov's row of 40 days ago: the first row kept of today shows its date,
            // though the day changed on a row that was dropped.
            var page = b.PostBack(Report(b, Office, Ivanov, "btnWorkShow", "Work"), new() {
                [P + "txbFDateStart"] = DateTime.Today.AddDays(-41).ToString("d", CultureInfo.GetCultureInfo("en-US")), [P + "btnWorkShow"] = "Work" });
            // The second data row must show today's date as MM/dd/yy.
            Assert.Contains(">" + DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture) + "<", Rows(page)[1]);
        }

        [Theory]
        [InlineData("Admin/Add_cash.aspx", "ivanov")]
        [InlineData("Admin/Add_cash.aspx", "billview")]
        [InlineData("Admin/Billing.aspx", "ivanov")]
        [InlineData("Admin/Billing.aspx", "operator")]
        public void NonAdministratorSeesTheNoInformationText(string path, string login)
        {
            var page = site.SignedOn(login).Get(path);
            // Only checks that some text is shown, since the text differs by page and login.
            Assert.NotEqual("", Span(page, "lblNoInfo"));
            // The Office group name must not appear in the page.
            Assert.DoesNotContain(">Office<", page.Html);
        }
    }
}
