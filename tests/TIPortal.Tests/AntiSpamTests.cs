/*
 * Tests the admin letters page and the spam-rules page over HTTP, acting as a user would: each
 * test posts Web Forms postbacks through a Browser and reads the outcome back out of the rendered
 * HTML with regular expressions. The helpers split out a grid row, its icon, the letter dates and
 * the rule list, and AddRule and RowButton chain the postbacks a click sequence needs. Every test
 * runs against the one Site of the "Site" collection, so rules added by one test stay for the
 * others. For that reason new rules get GUID-based expressions and counts are compared with a
 * count taken first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>Admin/letters.aspx and Admin/adminspamrules.aspx over the anti-spam plug-in.</summary>
    [Collection("Site")]
    public class AntiSpamTests
    {
        /// <summary>
        /// Name prefix of every control in the content placeholder; posted field names and event
        /// targets are built from it, while rendered ids use the underscore form that Page.Text
        /// matches.
        /// </summary>
        const string P = "ctl00$ContentPlaceHolder1$";
        /// <summary>
        /// The date boxes are compared with the "d" format of en-US, month/day/year without
        /// padding, so the expected text matches what the page renders.
        /// </summary>
        static readonly CultureInfo Us = new CultureInfo("en-US");
        /// <summary>
        /// One shared site for the collection: state such as rules and tags carries over between
        /// tests.
        /// </summary>
        readonly Site site;
        public AntiSpamTests(Site site) { this.site = site; }

        /// <summary>The grid rows holding a text, as the row's HTML.</summary>
        static string Row(Page p, string text) =>
            Regex.Split(p.Html, "<tr\\b").FirstOrDefault(r => r.Contains(">" + text + "<"));

        /// <summary>
        /// Returns the base name of the first image in the row whose src ends in a .gif file, for
        /// example ".../block_rule.gif" gives "block_rule", or "" when there is none; the tests
        /// treat that first image as the tag icon.
        /// </summary>
        static string Icon(string row) => Regex.Match(row, "<img [^>]*src=\"[^\"]*/(\\w+)\\.gif\"").Groups[1].Value;

        /// <summary>
        /// Browser.Fields leaves submit inputs out of the form, so the Show button is named here to
        /// make the server raise its click.
        /// </summary>
        static Page ShowLetters(Browser b) =>
            b.PostBack(b.Get("Admin/letters.aspx"), new() { [P + "btnShow"] = "Show" });

        /// <summary>
        /// Only cells holding exactly a yyyy-MM-dd HH:mm:ss stamp are counted, so the list length
        /// is the number of letter rows on the current grid page.
        /// </summary>
        static List<DateTime> LetterDates(Page p) =>
            Regex.Matches(p.Html, "<td>(\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d)</td>")
                .Select(m => DateTime.ParseExact(m.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).ToList();

        /// <summary>
        /// Going by the tagging test, allow_rule follows a Good tag and block_rule a Bad one;
        /// "Invitation" carries the third icon, excl.
        /// </summary>
        [Fact]
        public void ShowListsTheDaysLettersWithTheirTagIcons()
        {
            var page = ShowLetters(site.SignedOn("admin"));
            Assert.Equal(10, LetterDates(page).Count);
            Assert.All(LetterDates(page), d => Assert.Equal(DateTime.Today, d.Date));
            Assert.Equal("block_rule", Icon(Row(page, "Weekly offers")));
            Assert.Equal("allow_rule", Icon(Row(page, "Meeting at 10")));
            Assert.Equal("excl", Icon(Row(page, "Invitation")));
        }

        /// <summary>
        /// The two numbers are day offsets from today, with 100 and -100 as the codes described
        /// below. The end date is exclusive: btnDateYest shows yesterday in the start box and today
        /// in the end box, and it must list only letters from yesterday.
        /// </summary>
        [Theory]
        [InlineData("btnDateNow", 0, 1)]
        [InlineData("btnDateYest", -1, 0)]
        [InlineData("btnThisMonth", 100, 1)]
        [InlineData("btnLastMonth", -100, 100)]
        public void DateButtonsShowTheirRange(string button, int fromDays, int toDays)
        {
            // 100 stands for the first of this month, -100 for the first of the last.
            DateTime first = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            // Maps a code to a date. On the 17th, first is today minus 16 days. 100 gives that
            // date, -100 gives the same day one month earlier, and any other number is an offset
            // from today.
            DateTime Day(int d) => d == 100 ? first : d == -100 ? first.AddMonths(-1) : DateTime.Today.AddDays(d);
            var b = site.SignedOn("admin");
            // Only the button's name matters for the click, so its value is arbitrary.
            var page = b.PostBack(b.Get("Admin/letters.aspx"), new() { [P + button] = "x" });
            Assert.Contains("value=\"" + Day(fromDays).ToString("d", Us) + "\" name=\"" + P + "txbFDateStart\"", page.Html);
            Assert.Contains("value=\"" + Day(toDays).ToString("d", Us) + "\" name=\"" + P + "txbFDateEnd\"", page.Html);
            // InRange is inclusive at both ends, so one tick is taken off the end day to check
            // that the end is exclusive.
            Assert.All(LetterDates(page), d => Assert.InRange(d, Day(fromDays), Day(toDays).AddTicks(-1)));
            if (button == "btnDateYest")
                Assert.Equal(2, LetterDates(page).Count);
        }

        [Fact]
        public void PagerShowsTheNextLetters()
        {
            var b = site.SignedOn("admin");
            // GridView paging posts the grid as event target with the argument "Page$2"; the
            // second page must hold letters that the first page does not.
            var page = b.PostBack(ShowLetters(b), null, P + "gvRep", "Page$2");
            Assert.NotNull(Row(page, "Order 1042"));
            Assert.NotNull(Row(page, "Holiday schedule"));
            Assert.Null(Row(page, "Weekly offers"));

            // Paging causes no validation: a wrong date shows its message, not an error page.
            page = b.PostBack(page, new() { [P + "txbFDateStart"] = "13/45/2026" }, P + "gvRep", "Page$1");
            Assert.Equal(System.Net.HttpStatusCode.OK, page.Status);
            // The validator span is rendered with the red colour style, which the page uses to
            // show its message.
            Assert.Contains("_valFromDate2\" style=\"color:Red;\">", page.Html);
        }

        [Theory]
        [InlineData("Your statement", "iBtnGood", "allow_rule", "iBtnBad")]
        [InlineData("Urgent transfer", "iBtnBad", "block_rule", "iBtnGood")]
        public void TaggingALetterChangesItsIconAndHidesThatButton(string subject, string button, string icon, string other)
        {
            var b = site.SignedOn("admin");
            var page = ShowLetters(b);
            // Finds in the letter's row the full name of the image button whose name ends in "$"
            // plus the button id.
            string name = Regex.Match(Row(page, subject), "name=\"([^\"]*\\$" + button + ")\"").Groups[1].Value;
            // Image buttons submit name.x and name.y click coordinates, and Fields skips image
            // inputs, so both are added here; any coordinates will do.
            page = b.PostBack(page, new() { [name + ".x"] = "2", [name + ".y"] = "2" });
            string row = Row(page, subject);
            Assert.Equal(icon, Icon(row));
            Assert.DoesNotContain("$" + button + "\"", row);
            Assert.Contains("$" + other + "\"", row);
        }

        /// <summary>The rules as the page lists them: expression, fields, icon; "*" marks the selected row.</summary>
        static List<string> Rules(Page p) =>
            Regex.Matches(p.Html, "<tr( class=\"aspNetDisabled\")?( style=\"font-weight:bold;\")?>\\s*<td[^>]*><a [^>]*>([^<]*)</a></td><td[^>]*>([^<]*)</td><td[^>]*><img [^>]*src=\"[^\"]*/(\\w+)\\.gif\"")
                .Select(m => (m.Groups[2].Success ? "*" : "") + m.Groups[3].Value + "|" + m.Groups[4].Value + "|" + m.Groups[5].Value).ToList();

        /// <summary>
        /// Text of the lblNoInfo label, or "" when the page has none.
        /// </summary>
        static string Info(Page p) => p.Text("lblNoInfo");

        /// <summary>
        /// Two postbacks: Add opens the editor, then Save posts the expression along with the
        /// editor's rendered state. Entries in fields override that state, and a null value removes
        /// the field, which unchecks a box.
        /// </summary>
        static Page AddRule(Browser b, Page page, string expr, Dictionary<string, string> fields = null)
        {
            page = b.PostBack(page, new() { [P + "btnAddRule"] = "Add" });
            // A caller's dictionary is filled in place with the expression and the Save button.
            var values = fields ?? new();
            values[P + "tbExpr"] = expr;
            values[P + "btnSaveRule"] = "Save";
            return b.PostBack(page, values);
        }

        /// <summary>
        /// Link buttons post through __doPostBack with HTML-encoded quotes; the id after "$" +
        /// button in the row's script becomes the event target.
        /// </summary>
        static Page RowButton(Browser b, Page page, string expr, string button) =>
            b.PostBack(page, null, Regex.Match(Row(page, expr), "__doPostBack\\(&#39;([^&]*\\$" + button + ")&#39;").Groups[1].Value);

        [Fact]
        public void RulesAreListedInOrderWithFieldsAndTag()
        {
            var rules = Rules(site.SignedOn("admin").Get("Admin/adminspamrules.aspx"));
            // The first rule starts out selected, and it searches all four fields; Content is the
            // label for the body box.
            Assert.StartsWith("*", rules[0]);
            Assert.Contains("viagra|Receiver, Sender, Subject, Content|block_rule", rules[0]);
            Assert.Contains("you have won|Subject|block_rule", rules);
            Assert.Contains("@office.example|Sender|allow_rule", rules);
            Assert.True(rules.IndexOf("you have won|Subject|block_rule") < rules.IndexOf("casino|Receiver, Sender|block_rule"));
        }

        [Fact]
        public void AddPutsTheNewRuleLast()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/adminspamrules.aspx");
            int before = Rules(page).Count;
            string expr = "add-" + Guid.NewGuid().ToString("N");
            // The editor renders all four boxes checked, so removing cbBody leaves three fields,
            // and tag 1 shows as allow_rule.
            page = AddRule(b, page, expr, new() { [P + "cbBody"] = null, [P + "rblTag"] = "1" });
            Assert.Equal(before + 1, Rules(page).Count);
            Assert.Equal(expr + "|Receiver, Sender, Subject|allow_rule", Rules(page).Last());
            // Once the rule is saved, the editor closes and its Save button is gone.
            Assert.DoesNotContain(P + "btnSaveRule", page.Html);
        }

        [Fact]
        public void EditChangesTheRule()
        {
            var b = site.SignedOn("admin");
            string expr = "edit-" + Guid.NewGuid().ToString("N");
            var page = AddRule(b, b.Get("Admin/adminspamrules.aspx"), expr, new() { [P + "cbReceiver"] = null, [P + "cbSubject"] = null });
            page = RowButton(b, page, expr, "lbEditRule");
            Assert.Contains("value=\"" + expr + "\" name=\"" + P + "tbExpr\"", page.Html);
            // P contains "$", so it is escaped before being used inside a pattern.
            Assert.DoesNotMatch("name=\"" + Regex.Escape(P) + "cbReceiver\" checked", page.Html);
            // Content stays checked from the add, so unchecking Sender and checking Subject leaves
            // "Subject, Content". The saved row becomes the selected one.
            page = b.PostBack(page, new() { [P + "tbExpr"] = expr + "-2", [P + "cbSender"] = null, [P + "cbSubject"] = "on", [P + "rblTag"] = "1", [P + "btnSaveRule"] = "Save" });
            Assert.Contains("*" + expr + "-2|Subject, Content|allow_rule", Rules(page));
            // The new expression ends in "-2", so "expr|" matches only a leftover old row.
            Assert.DoesNotContain(Rules(page), r => r.Contains(expr + "|"));
        }

        [Fact]
        public void DeleteRemovesTheRule()
        {
            var b = site.SignedOn("admin");
            string expr = "del-" + Guid.NewGuid().ToString("N");
            var page = AddRule(b, b.Get("Admin/adminspamrules.aspx"), expr);
            // The "*" marks are stripped because the selection moves on delete.
            var before = Rules(page).Select(r => r.TrimStart('*')).ToList();
            page = RowButton(b, page, expr, "lbDeleteRule");
            Assert.Equal(before.Where(r => !r.StartsWith(expr + "|")), Rules(page).Select(r => r.TrimStart('*')));

            // The deleted row was the last: the selection moves back into the list, and Up works.
            page = b.PostBack(page, new() { [P + "btnUpRule"] = "Up" });
            // Up on the adjusted selection must succeed and leave the order as it was after the
            // delete.
            Assert.Equal(System.Net.HttpStatusCode.OK, page.Status);
            Assert.Equal(before.Where(r => !r.StartsWith(expr + "|")), Rules(page).Select(r => r.TrimStart('*')));
        }

        [Fact]
        public void UpAndDownMoveTheSelectedRuleButTheFirstStays()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/adminspamrules.aspx");
            var order = Rules(page).Select(r => r.TrimStart('*')).ToList();
            int last = order.Count - 1;
            // "Select$" plus a row index selects that grid row; Up then swaps it with the row
            // above. With A, B, C this gives A, *C, B, and Down restores A, B, *C.
            page = b.PostBack(b.PostBack(page, null, P + "gvLst", "Select$" + last), new() { [P + "btnUpRule"] = "Up" });
            var moved = Rules(page);
            Assert.Equal("*" + order[last], moved[last - 1]);
            Assert.Equal(order[last - 1], moved[last]);
            page = b.PostBack(page, new() { [P + "btnDownRule"] = "Down" });
            Assert.Equal(order, Rules(page).Select(r => r.TrimStart('*')));
            Assert.StartsWith("*", Rules(page)[last]);
            // Up on the first row changes neither the order nor the selection.
            page = b.PostBack(b.PostBack(page, null, P + "gvLst", "Select$0"), new() { [P + "btnUpRule"] = "Up" });
            Assert.Equal("*" + order[0], Rules(page)[0]);
            Assert.Equal(order, Rules(page).Select(r => r.TrimStart('*')));
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("no-field", true)]
        public void ARuleWithoutExpressionOrFieldIsRefused(string expr, bool noField)
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin/adminspamrules.aspx");
            int before = Rules(page).Count;
            var fields = new Dictionary<string, string>();
            // The second case unchecks all four boxes, so the rule searches no field; the first
            // case keeps the default boxes but has an empty expression.
            if (noField)
                foreach (var cb in new[] { "cbReceiver", "cbSender", "cbSubject", "cbBody" })
                    fields[P + cb] = null;
            page = AddRule(b, page, expr, fields);
            Assert.Equal("Fill in the fields.", Info(page));
            Assert.Contains(P + "btnSaveRule", page.Html);
            // A fresh GET confirms that no rule was stored.
            Assert.Equal(before, Rules(b.Get("Admin/adminspamrules.aspx")).Count);
        }

        [Theory]
        [InlineData("Admin/letters.aspx", "operator", "No information.")]
        [InlineData("Admin/adminspamrules.aspx", "ivanov", "The account ivanov is not an administrator of the service; no information is available to it.")]
        public void ANonAdministratorSeesTheNoInformationText(string path, string login, string text)
        {
            var page = site.SignedOn(login).Get(path);
            Assert.Equal(text, Info(page));
            Assert.Empty(Rules(page));
            // The GridView renders its table with this cellspacing and rules attribute, so no grid
            // of any kind may appear.
            Assert.DoesNotContain("<table cellspacing=\"0\" rules=\"all\"", page.Html);
        }
    }
}
