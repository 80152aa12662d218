/*
 * Drives the schedule example page over HTTP through the one shared Site. Each test opens a
 * Browser, fetches the page, cuts values out of the rendered HTML with regular expressions and
 * compares them to fixed expectations. The grid test round-trips a 168-character Y/N string
 * through the query string and a postback. The other tests check the culture-dependent day rows,
 * the monitor's column list and, signed on as admin, the group list. Bits and Options find
 * controls by their ASP.NET client ids, so renaming a control or its placeholder breaks the match.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>
    /// The example page Admin/shedule.aspx of the library parts no other page calls: the weekly
    /// schedule grid, the client monitor's columns, the group list with empty groups.
    /// </summary>
    [Collection("Site")]
    public class SheduleTests
    {
        const string Example = "Admin/shedule.aspx";
        readonly Site site;
        /// <summary>
        /// xUnit passes in the fixture of the "Site" collection, so every test in this class talks
        /// to the same running portal.
        /// </summary>
        public SheduleTests(Site site) { this.site = site; }

        /// <summary>
        /// Only Y and N may sit between the label's tags. If the label is missing or holds anything
        /// else, the match fails and this returns an empty string, which no expected bit string
        /// equals.
        /// </summary>
        static string Bits(Page p) => Regex.Match(p.Html, "id=\"ctl00_ContentPlaceHolder1_lblBits\">([YN]*)<").Groups[1].Value;

        static string[][] Options(Page p, string id)
        {
            // Singleline lets the lazy .*? run across lines and stop at the first closing select
            // tag. The assert message is the id, so a missing control names itself.
            var select = Regex.Match(p.Html, "<select[^>]*id=\"ctl00_ContentPlaceHolder1_" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            Assert.True(select.Success, id);
            // Each option becomes a [value, text] pair in page order, with entities in the text
            // decoded. An option matches only when its value attribute is the last one before the
            // closing bracket.
            return Regex.Matches(select.Groups[1].Value, "<option[^>]*value=\"([^\"]*)\">([^<]*)</option>")
                .Select(m => new[] { m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value) }).ToArray();
        }

        [Fact]
        public void GridReadsBackWhatWasSetWithTheBoxChangedInThePostback()
        {
            // No two rows alike, so a row read back in the wrong place shows.
            var bits = new string(Enumerable.Range(0, 168).Select(i => i % 5 == 0 || i % 7 == 3 ? 'Y' : 'N').ToArray());
            var b = site.Browser();
            var page = b.Get(Example + "?lang=en-US&bits=" + bits);
            Assert.Equal(bits, Bits(page));

            // en-US starts on Sunday, so Monday is the second row: Monday 5 o'clock is bit 29, an 'N'.
            page = b.PostBack(page, new() { ["ctl00$ContentPlaceHolder1$cbMon5"] = "on" });
            // Monday's row is row 1, so hour 5 is 1 × 24 + 5 = 29. The other 167 bits must come
            // back unchanged, so the postback has to keep the whole grid, not just the changed
            // box.
            Assert.Equal(bits.Substring(0, 29) + "Y" + bits.Substring(30), Bits(page));
        }

        /// <summary>
        /// en-US starts the week on Sunday, while de-DE and ru-RU start on Monday. The third
        /// argument is the button text, the culture's abbreviated day names.
        /// </summary>
        [Theory]
        [InlineData("en-US", "Sun Mon Tue Wed Thu Fri Sat", "Sun Mon Tue Wed Thu Fri Sat")]
        [InlineData("de-DE", "Mon Tue Wed Thu Fri Sat Sun", "Mo Di Mi Do Fr Sa So")]
        [InlineData("ru-RU", "Mon Tue Wed Thu Fri Sat Sun", "пн вт ср чт пт сб вс")]
        public void FirstDayAndDayNamesFollowTheCulture(string lang, string days, string names)
        {
            var page = site.Browser().Get(Example + "?lang=" + lang);
            // Matches come in page order, so joining the captured three-letter suffixes gives the
            // row order; the value group is the button's visible text.
            var rows = Regex.Matches(page.Html, "name=\"ctl00\\$ContentPlaceHolder1\\$btn(\\w{3})\" value=\"([^\"]*)\"");
            Assert.Equal(days, string.Join(" ", rows.Select(m => m.Groups[1].Value)));
            Assert.Equal(names, string.Join(" ", rows.Select(m => WebUtility.HtmlDecode(m.Groups[2].Value))));
            // Each day row holds that day's 24 hour boxes.
            Assert.Matches("btn" + days.Substring(0, 3) + "\"[^>]*/>\\s*</td>\\s*<td>\\s*<input id=\"ctl00_ContentPlaceHolder1_cb" + days.Substring(0, 3) + "0\"", page.Html);
        }

        [Fact]
        public void MonitorColumnsComeInOrderWithTheirKeys()
        {
            var columns = Options(site.Browser().Get(Example), "lbColumns");
            Assert.Equal(new[] { "Name", "Group", "State", "Autorization", "StartSess", "LogonIP", "DaysOfPrevSess",
                "TraffEx", "Price", "Cash", "Traffic", "Summa", "TimeWork", "PriceTime", "TimeSumma", "Balans", "Speed",
                "SpeedPack", "RxBytes", "TxBytes", "RxPackets", "TxPackets", "RxCacheBytes", "RxMailBytes", "TxMailBytes",
                "CMailMessages", "AgentVer", "LastLogonTime", "LastLogoffTime", "LastTrafActive", "MessPopup",
                "MsgSendTime", "AccessDate", "Attr1", "Attr2" }, columns.Select(c => c[0]));
            // The sixth item, index 5, pairs the LogonIP key with the "Client IP" text; the page
            // is fetched without lang, so this is the default culture's text.
            Assert.Equal(new[] { "LogonIP", "Client IP" }, columns[5]);
        }

        [Fact]
        public void GroupListHoldsTheGroupsWithoutClients()
        {
            // Unlike the other tests, this one signs on as admin before fetching the page.
            var groups = Options(site.SignedOn("admin").Get(Example), "ddlGroups");
            // Only the first option's position is checked; the others are found with Contains, so
            // their order is free.
            Assert.Equal(new[] { "{00000000-0000-0000-0000-000000000000}", "Out of group" }, groups[0]);
            Assert.Contains(new[] { "{33333333-3333-3333-3333-333333333333}", "Guests" }, groups);
            Assert.Contains(new[] { "{11111111-1111-1111-1111-111111111111}", "Office" }, groups);
        }
    }
}
