/*
 * Tests the current-connections page and the traffic report by posting their forms and scraping
 * the gvRepNetStat grid into rows of eight cell texts. The checks cover columns, sort order, row
 * counts, the unit in the caption, paging and the date buttons. The charts arrive as base64 PNG
 * data URIs. Colours decodes those PNGs with its own reader, and Bars and Slices reduce them to
 * counts: runs of coloured columns for the histogram, and colours covering more than 50 pixels for
 * the pie. Expected counts such as 23 rows for today, 29 for a week and 3 histogram pages come
 * from the site's fixed data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>Current connections (Admin/CurrStat.aspx) and the traffic report (Admin_NetStat.aspx).</summary>
    [Collection("Site")]
    public class NetStatTests
    {
        const string P = "ctl00$ContentPlaceHolder1$";
        /// <summary>
        /// GUIDs of four client accounts in the site data; they are posted as ddList2 values to
        /// narrow a report to one client.
        /// </summary>
        const string Ivanov = "{A0000000-0000-0000-0000-000000000001}", Petrov = "{A0000000-0000-0000-0000-000000000002}",
            Sidorov = "{A0000000-0000-0000-0000-000000000003}", Smith = "{A0000000-0000-0000-0000-000000000004}";
        readonly Site site;
        public NetStatTests(Site site) { this.site = site; }

        /// <summary>The grid's data rows, each as its cells' text, and the links' addresses in cell 1.</summary>
        static List<string[]> Rows(Page p)
        {
            // Cuts the HTML from the grid's id to the first "</table>"; Singleline lets ".*?"
            // cross line breaks, and the lazy match stops at this table's end.
            var grid = Regex.Match(p.Html, "id=\"ctl00_ContentPlaceHolder1_gvRepNetStat\".*?</table>", RegexOptions.Singleline).Value;
            // Only rows whose first child is a td are taken, so header rows of th cells are left
            // out. Within each cell an anchor's opening tag becomes its href plus a space, and all
            // remaining tags are stripped, so <td><a href="u">t</a></td> gives "u t". Entities
            // such as &gt; stay encoded, and rows with any number of cells other than 8 are
            // dropped.
            return Regex.Matches(grid, "<tr>\\s*(<td>.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => Regex.Replace(c.Groups[1].Value, "<a href=\"([^\"]*)\"[^>]*>", "$1 ")).Select(c => Regex.Replace(c, "<[^>]*>", "")).ToArray())
                .Where(c => c.Length == 8).ToList();
        }

        /// <summary>
        /// Text of the first cell in the caption's first row, tags inside it included.
        /// </summary>
        static string Caption(Page p) => Regex.Match(p.Html, "<caption>\\s*<tr><td[^>]*>(.*?)</td>").Groups[1].Value;
        /// <summary>
        /// Expects the src attribute before the id attribute in the img tag; it returns an empty
        /// string when the chart is not on the page.
        /// </summary>
        static string Chart(Page p, string id) => Regex.Match(p.Html, "<img src=\"data:image/png;base64,([^\"]+)\"[^>]*id=\"ctl00_ContentPlaceHolder1_" + id + "\"").Groups[1].Value;
        /// <summary>
        /// Month and day without leading zeros and a four-digit year, in the invariant culture, to
        /// match the text the report puts in its date boxes and caption.
        /// </summary>
        static string Date(DateTime d) => d.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The strongly coloured pixels of a PNG (RGBA, 8 bits), by column and by colour.</summary>
        static (List<bool> columns, Dictionary<int, int> colours) Colours(string base64)
        {
            // Every PNG integer is big-endian, so BE builds one from four bytes, high byte first.
            byte[] d = Convert.FromBase64String(base64);
            int BE(int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
            // After the 8-byte signature, the IHDR chunk's length and type take 8 bytes, so width
            // sits at byte 16 and height at byte 20. The stride of w * 4 assumes 8-bit RGBA with
            // four bytes per pixel.
            int w = BE(16), h = BE(20), stride = w * 4;
            var idat = new MemoryStream();
            // Each chunk is a 4-byte length, a 4-byte type, its data and a 4-byte CRC, so the next
            // one starts 12 + length bytes on; the data of every IDAT chunk is joined because the
            // compressed stream may be split across several.
            for (int pos = 8; pos < d.Length; pos += 12 + BE(pos))
                if (d[pos + 4] == 'I' && d[pos + 5] == 'D' && d[pos + 6] == 'A' && d[pos + 7] == 'T') idat.Write(d, pos + 8, BE(pos));
            idat.Position = 0;
            var raw = new MemoryStream();
            // ZLibStream reads the zlib-wrapped stream; the result is h rows, each one filter byte
            // followed by stride bytes, which is why rows are indexed with y * (stride + 1).
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] r = raw.ToArray(), px = new byte[h * stride];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < stride; x++)
                {
                    // a is the same channel one pixel to the left (4 bytes back), b the one above
                    // and c the one above-left; each is zero outside the image, as PNG filtering
                    // defines.
                    int a = x >= 4 ? px[y * stride + x - 4] : 0, b = y > 0 ? px[(y - 1) * stride + x] : 0, c = x >= 4 && y > 0 ? px[(y - 1) * stride + x - 4] : 0;
                    // These are the Paeth distances with p = a + b - c written out: |p - a| = |b -
                    // c|, |p - b| = |a - c|, |p - c| = |a + b - 2c|.
                    int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                    // The row's filter byte picks the predictor: 1 Sub, 2 Up, 3 Average rounded
                    // down, 4 Paeth with ties going to a, then b, then c; anything else, including
                    // 0, adds nothing. Example: a=10, b=20, c=15 gives pa=5, pb=5, pc=0, so c is
                    // used.
                    int pred = r[y * (stride + 1)] switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
                    // The cast to byte wraps the sum modulo 256, as PNG filter arithmetic
                    // requires: a stored 200 plus a prediction of 100 gives 44.
                    px[y * stride + x] = (byte)(r[y * (stride + 1) + 1 + x] + pred);
                }
            var columns = Enumerable.Repeat(false, w).ToList();
            var colours = new Dictionary<int, int>();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    // A pixel counts as strongly coloured when its largest and smallest RGB values
                    // differ by at least 100; alpha is ignored. (230,40,40) has a spread of 190
                    // and counts, while any grey, white or black has a spread of 0 and is skipped.
                    int i = y * stride + x * 4, max = Math.Max(px[i], Math.Max(px[i + 1], px[i + 2])), min = Math.Min(px[i], Math.Min(px[i + 1], px[i + 2]));
                    if (max - min < 100) continue;
                    columns[x] = true;
                    // Packs R, G and B into one key, so (255,0,0) becomes 0xFF0000.
                    int key = px[i] << 16 | px[i + 1] << 8 | px[i + 2];
                    colours[key] = colours.GetValueOrDefault(key) + 1;
                }
            return (columns, colours);
        }

        /// <summary>
        /// Columns holding a coloured pixel become '#' and the others '.', and each run of '#'
        /// counts as one bar: "..##.#.." gives 2. Bars that touch would merge into one.
        /// </summary>
        static int Bars(string base64) => Regex.Matches(string.Concat(Colours(base64).columns.Select(c => c ? '#' : '.')), "#+").Count;
        /// <summary>
        /// Only colours covering more than 50 pixels count as slices, so colours on just a few
        /// pixels, such as blended edges, are not taken as slices.
        /// </summary>
        static int Slices(string base64) => Colours(base64).colours.Count(c => c.Value > 50);

        [Fact]
        public void CurrentConnectionsOfClientsShowBarHostProtocolTrafficCostAndPeriod()
        {
            var b = site.SignedOn("admin");
            // Rows appear after Refresh is posted; column 6 holds the object's name, column 5 the
            // cost share, column 2 the protocol and port.
            var page = b.PostBack(b.Get("Admin/CurrStat.aspx"), new() { [P + "btnRefresh"] = "Refresh" });
            var rows = Rows(page);
            Assert.Equal(new[] { "ivanov", "ivanov", "petrov", "sidorov", "smith" }, rows.Select(r => r[6]));
            // Cell 1 of the first row is the link address, a space and the link text, as Rows
            // rewrites anchors; the angle brackets stay as entities.
            Assert.Equal(new[] { "", "http://www.example.com:80 www.example.com:80 &lt;93.184.216.34&gt;", "TCP/HTTP &gt; 80", "3.000", "20480", "100%", "ivanov", "09:00:00 - 09:02:00" }, rows[0]);
            Assert.Equal(new[] { "UDP &gt; 53", "512", "0%" }, new[] { rows[1][2], rows[1][3], rows[1][5] });
            Assert.Equal(new[] { "TCP &gt; 993", "50%/100%" }, new[] { rows[2][2], rows[2][5] });
            Assert.Equal("UDP 123 - 123", rows[3][2]);
            Assert.Contains("width:50px", Regex.Match(page.Html, "<img src=\"../Images/rx.gif\"[^>]*>").Value);

            // Posting a client GUID in ddList2 with Refresh leaves only that client's connections.
            page = b.PostBack(page, new() { [P + "ddList2"] = Smith, [P + "btnRefresh"] = "Refresh" });
            Assert.Equal(new[] { "ICMP" }, Rows(page).Select(r => r[2]));
        }

        [Theory]
        [InlineData("Controlled accounts", "{C0000000-0000-0000-0000-000000000001}", "ISP main line", "Controlled", 2)]
        [InlineData("Informational accounts", "{C0000000-0000-0000-0000-000000000003}", "City exchange", "", 1)]
        [InlineData("Policy violations", Sidorov, "sidorov", "3", 1)]
        public void CurrentConnectionsOfAccountsAndViolationsForAllOrOneObject(string type, string obj, string name, string cost, int all)
        {
            var b = site.SignedOn("admin");
            // The report type is posted with its dropdown as event target, so ddList2 is refilled
            // with that type's objects. "all" is the row count before narrowing to one object.
            var page = b.PostBack(b.Get("Admin/CurrStat.aspx"), new() { [P + "ddListTypeRep"] = type }, P + "ddListTypeRep");
            Assert.Contains($"<option value=\"{obj}\">{name}</option>", page.Html);
            Assert.Equal(all, Rows(page).Count);
            page = b.PostBack(page, new() { [P + "ddList2"] = obj, [P + "btnRefresh"] = "Refresh" });
            var rows = Rows(page);
            Assert.Single(rows);
            Assert.Equal(new[] { name, cost }, new[] { rows[0][6], rows[0][5] });
        }

        [Theory]
        [InlineData("Admin/CurrStat.aspx", "operator", "No information.")]
        [InlineData("Admin_NetStat.aspx", "operator", "No information.")]
        [InlineData("Admin_NetStat.aspx", "ivanov", "The account ivanov is not an administrator")]
        public void NonAdministratorSeesTheNoInformationText(string path, string login, string text)
        {
            var page = site.SignedOn(login).Get(path);
            // The label must hold the refusal text, and the grid's id must not occur anywhere in
            // the page.
            Assert.Contains(text, page.Text("lblNoInfo"));
            Assert.DoesNotContain("gvRepNetStat", page.Html);
        }

        [Fact]
        public void TrafficTableShowsTodaySortedByTheChosenColumn()
        {
            var b = site.SignedOn("admin");
            var page = b.Get("Admin_NetStat.aspx");
            // With no input the report covers today to tomorrow, for every client, in MB.
            Assert.Equal($"Traffic report {Date(DateTime.Today)} - {Date(DateTime.Today.AddDays(1))}, Client: All, MB", Caption(page));
            var rows = Rows(page);
            // 23 rows fit on one 25-row page, so no pager is involved here.
            Assert.Equal(23, rows.Count);
            // Characters 11 to 18 of the last cell are its time of day, so the cell is expected to
            // start with 11 characters of date and a space.
            Assert.Equal(new[] { "http://www.example.com:80 www.example.com", "TCP", "5.00", "0.25", "100%", "ivanov", "08:10:00" },
                new[] { rows[0][1], rows[0][2], rows[0][3], rows[0][4], rows[0][5], rows[0][6], rows[0][7].Substring(11, 8) });
            // The default order is column 3 descending: its parsed numbers must equal their own
            // descending sort.
            Assert.Equal(rows.Select(r => double.Parse(r[3])).OrderByDescending(x => x), rows.Select(r => double.Parse(r[3])));

            // Sorting by Outgoing orders column 4 instead; the top host is the link text after the
            // space in cell 1.
            page = b.PostBack(page, new() { [P + "ddListSort"] = "Outgoing", [P + "btnShow"] = "Show" });
            rows = Rows(page);
            Assert.Equal("mail.example.org", rows[0][1].Split(' ')[1]);
            Assert.Equal(rows.Select(r => double.Parse(r[4])).OrderByDescending(x => x), rows.Select(r => double.Parse(r[4])));
        }

        /// <summary>
        /// The caption's unit follows the largest value in the selection, and the values are scaled
        /// to it: a client whose top value is 900 bytes stays in bytes, others show 500.00 KB or
        /// 5.00 MB.
        /// </summary>
        [Theory]
        [InlineData(Smith, "bytes", "900.00")]
        [InlineData(Petrov, "KB", "500.00")]
        [InlineData(Ivanov, "MB", "5.00")]
        public void UnitFollowsTheLargestValue(string client, string unit, string first)
        {
            var b = site.SignedOn("admin");
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new() { [P + "ddList2"] = client, [P + "btnShow"] = "Show" });
            Assert.EndsWith(", " + unit, Caption(page));
            Assert.Equal(first, Rows(page)[0][3]);
        }

        [Fact]
        public void GroupKeepsOnlyItsClientsRows()
        {
            var b = site.SignedOn("admin");
            // The group is posted first as its dropdown's own postback, and Show is pressed in a
            // second post.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new() { [P + "ddlUserGroup"] = "{11111111-1111-1111-1111-111111111111}" }, P + "ddlUserGroup");
            page = b.PostBack(page, new() { [P + "btnShow"] = "Show" });
            Assert.Contains("Group: Office", Caption(page));
            var objects = Rows(page).Select(r => r[6]).ToList();
            Assert.Equal(12, objects.Count);
            Assert.Equal(new[] { "ivanov", "petrov" }, objects.Distinct().OrderBy(x => x));
            // The grouped report keeps the default descending order of column 3.
            Assert.Equal(Rows(page).Select(r => double.Parse(r[3])).OrderByDescending(x => x), Rows(page).Select(r => double.Parse(r[3])));
        }

        [Fact]
        public void TablePagesBy25OrShowsAll()
        {
            var b = site.SignedOn("admin");
            // A start date a week back gives 29 rows: 25 on the first page and a Page$2 pager link
            // for the rest.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new() { [P + "txbFDateStart"] = Date(DateTime.Today.AddDays(-7)), [P + "btnShow"] = "Show" });
            Assert.Equal(25, Rows(page).Count);
            Assert.Contains("Page$2", page.Html);
            // Choosing "All" posts the dropdown as event target and shows all 29 rows without
            // pressing Show.
            page = b.PostBack(page, new() { [P + "ddListDataAmount"] = "All" }, P + "ddListDataAmount");
            Assert.Equal(29, Rows(page).Count);
        }

        [Theory]
        [InlineData("btnDateYest", -1, 0, 2)]
        [InlineData("btnDateNow", 0, 1, 23)]
        public void DateButtonsSetTheRangeAndShowIt(string button, int from, int to, int count)
        {
            var b = site.SignedOn("admin");
            // Any value under a button's name counts as clicking it; the date button replaces the
            // start date posted 30 days back with its own range, for example yesterday to today
            // with 2 rows.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new() { [P + "txbFDateStart"] = Date(DateTime.Today.AddDays(-30)), [P + button] = "x" });
            // The value attribute must come before the name attribute in the rendered input for
            // these checks to match.
            Assert.Contains($"value=\"{Date(DateTime.Today.AddDays(from))}\" name=\"{P}txbFDateStart\"", page.Html);
            Assert.Contains($"value=\"{Date(DateTime.Today.AddDays(to))}\" name=\"{P}txbFDateEnd\"", page.Html);
            Assert.Equal(count, Rows(page).Count);
        }

        [Theory]
        [InlineData("13/45/2026")]
        [InlineData("")]
        public void WrongDateIsRefused(string date)
        {
            var b = site.SignedOn("admin");
            // An impossible month and day, or an empty end date, brings the validator's message
            // and no grid.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new() { [P + "txbFDateEnd"] = date, [P + "btnShow"] = "Show" });
            Assert.Contains("Enter a valid date.", page.Html);
            Assert.DoesNotContain("gvRepNetStat", page.Html);
        }

        [Fact]
        public void HistogramShowsTenObjectsAPageWithAShorterLastPage()
        {
            var b = site.SignedOn("admin");
            // An empty field set with event target Tabs and argument "1" opens the histogram tab
            // for the default range.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new(), P + "Tabs", "1");
            Assert.Contains("of 3 pages", page.Html);
            // "(\d)" takes one-digit page numbers only, which fits three pages.
            Assert.Equal(new[] { "1", "2", "3" }, Regex.Matches(page.Html, "<option[^>]*value=\"(\\d)\">").Select(m => m.Groups[1].Value));
            Assert.Equal(10, Bars(Chart(page, "ccCSG")));

            // ">|" jumps to page 3: its option is selected, the Next button is disabled, and the
            // chart has 3 bars.
            page = b.PostBack(page, new() { [P + "btnEndG"] = ">|" });
            Assert.Contains("<option selected=\"selected\" value=\"3\">3</option>", page.Html);
            Assert.Contains($"name=\"{P}btnNextG\" value=\">\" disabled=\"disabled\"", page.Html);
            string own = Chart(page, "ccCSG");
            Assert.Equal(3, Bars(own));

            // One scale for every page: the last page's small values are drawn on the first page's axis.
            page = b.PostBack(page, new() { [P + "cbScale"] = "on", [P + "btnShow"] = "Show" });
            Assert.NotEqual(own, Chart(page, "ccCSG"));
        }

        [Theory]
        [InlineData("1", "ccCSG")]
        [InlineData("2", "ccCSD")]
        public void ChartsArePicturesDrawnFromTheRows(string tab, string chart)
        {
            var b = site.SignedOn("admin");
            // Tab "2" is the pie chart; with every object shown it has 10 slices of more than 50
            // pixels.
            var page = b.PostBack(b.Get("Admin_NetStat.aspx"), new(), P + "Tabs", tab);
            if (tab == "2")
                Assert.Equal(10, Slices(Chart(page, chart)));
            page = b.PostBack(page, new() { [P + "ddList2"] = Smith, [P + "btnShow"] = "Show" });
            string smith = Chart(page, chart);
            // One client's data draws 5 bars or 5 slices; choosing another client must give a
            // different image, compared as base64 text.
            Assert.Equal(5, tab == "1" ? Bars(smith) : Slices(smith));
            page = b.PostBack(page, new() { [P + "ddList2"] = Petrov, [P + "btnShow"] = "Show" });
            Assert.NotEqual(smith, Chart(page, chart));
        }
    }
}
