/*
 * Runs end-to-end checks against the live site over HTTP and reads or changes the sample database
 * directly. Each test first loads a page with a UserId query value, which signs its session in; it
 * then replays clicks by posting the form back with the page's hidden fields. Tests that change
 * data restore it in a finally block, so the next test starts from the same sample rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

// Drives the site that start.sh serves, on its sample data. One class, so that the tests that change
// data, and put it back, run one at a time.
public class PageTests
{
    const string Summary = "frmHoldingSummary.aspx";
    const string AddTransaction = "frmAddTransaction.aspx";
    // The footer's percents weigh each holding by its base: 410 unrealised on a cost of 4100 is 10%.
    const string Footer = "<td>4100.00</td><td>&nbsp;</td><td>4510.00</td><td>80.00 <br>(20.00%)</td><td>410.00 <br>(10.00%)</td>"
        + "<td style=\"display:none;\">490.00 (10.89%)</td>";

    /// <summary>
    /// Each client has its own cookie container, so it keeps its own session cookie and stays
    /// signed in as the user its first request named, apart from every other client.
    /// </summary>
    static HttpClient NewClient()
    {
        return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/PMS/") };
    }

    // Posts the page's form back, as a click does, with the hidden fields of html and the given fields.
    static Task<HttpResponseMessage> PostBack(HttpClient client, string page, string html, params string[] fields)
    {
        // The pattern needs name, id and value in that order; this scrapes the postback state that
        // ASP.NET writes as hidden inputs, so the server accepts the post as coming from that
        // page.
        var form = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"").Cast<Match>()
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // The fields come in name, value pairs, and each one overrides any hidden field of the
        // same name.
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return client.PostAsync(page, new FormUrlEncodedContent(form));
    }

    static object Sql(string sql, params object[] values)
    {
        // The connection names no database, so every query must qualify its table, as in OFDB. or
        // PMSDB.
        using (var con = new MySqlConnection("Server=127.0.0.1;Uid=pms;Pwd=pms"))
        {
            con.Open();
            var cmd = new MySqlCommand(sql, con);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            // Gives the first column of the first row, such as a COUNT(*).
            return cmd.ExecuteScalar();
        }
    }

    [Fact]
    public async Task FirstLoad_ShowsHoldingsAtOFPricesWithFooterTotallingAll()
    {
        using (var client = NewClient())
        {
            // The expected ABC row reads: 4 sold at 120 over a base of 400 is 80 (20%), 6 held
            // gaining 10 each is 60 (10%) of 600, and 80 plus 60 is 140, or 14% of the 1000
            // bought.
            string html = await client.GetStringAsync(Summary + "?UserId=1");
            // ABC: bought 10 at 100, sold 4 at 120; OF's price 110 replaces the stale 100.
            Assert.Contains("<td style=\"display:none;\">Growth</td><td>ABC</td><td>6</td><td>100.00</td><td>600.00</td><td>110.00</td><td>660.00</td>"
                + "<td>80.00 (20.00%)</td><td>60.00 (10.00%)</td><td style=\"display:none;\">140.00 (14.00%)</td>", html);
            Assert.Contains("<th scope=\"col\" style=\"display:none;\">Total Return</th>", html);
            // MNO is on the second page, yet counted in the footer.
            Assert.DoesNotContain("MNO", html);
            Assert.Contains(Footer, html);
        }
    }

    [Fact]
    public async Task Paging_ShowsTheNextHoldingsAndStillTotalsAll()
    {
        using (var client = NewClient())
        {
            string html = await client.GetStringAsync(Summary + "?UserId=1");
            // Posting gvDetails with Page$2 as the event argument is how the grid's pager link
            // asks for its second page.
            html = await (await PostBack(client, Summary, html, "__EVENTTARGET", "gvDetails", "__EVENTARGUMENT", "Page$2")).Content.ReadAsStringAsync();
            Assert.Contains("<td>MNO</td><td>100</td>", html);
            Assert.DoesNotContain("ABC", html);
            Assert.Contains(Footer, html);
        }
    }

    [Fact]
    public async Task Export_SendsEveryHoldingWithoutHiddenColumnsOrFooter()
    {
        using (var client = NewClient())
        {
            // An image button's click posts its x and y coordinates under its name, so sending
            // these fields stands for a click on imgExcel.
            var response = await PostBack(client, Summary, await client.GetStringAsync(Summary + "?UserId=1"), "imgExcel.x", "1", "imgExcel.y", "1");
            string xls = await response.Content.ReadAsStringAsync();
            Assert.Equal("HoldingsSummary" + DateTime.Now.ToString("ddMMMyyyy") + ".xls", response.Content.Headers.ContentDisposition.FileName);
            foreach (string scrip in new[] { "ABC", "DEF", "GHI", "JKL", "MNO" })
                Assert.Contains("<td>" + scrip + "</td>", xls);
            // Shows that at least one exported figure keeps two decimals with the dec2 class.
            Assert.Contains("<td class=\"dec2\">12.50</td>", xls);
            Assert.DoesNotContain("Portfolio", xls);
            Assert.DoesNotContain("Total Return", xls);
            Assert.DoesNotContain("4100.00", xls);
        }
    }

    [Fact]
    public async Task Refresh_ShowsAPriceChangedInOF()
    {
        using (var client = NewClient())
        {
            string html = await client.GetStringAsync(Summary + "?UserId=1");
            // The price changes only after the first load, so only the refresh can show 234.50;
            // the finally block puts back 220.
            Sql("UPDATE OFDB.tbl_ScripMaster SET nLastTradedPrice = @p0 WHERE sSymbol = @p1", 234.5m, "DEF");
            try
            {
                html = await (await PostBack(client, Summary, html, "btnRefresh", "Refresh")).Content.ReadAsStringAsync();
                Assert.Contains("<td>DEF</td><td>5</td><td>200.00</td><td>1000.00</td><td>234.50</td>", html);
            }
            finally
            {
                Sql("UPDATE OFDB.tbl_ScripMaster SET nLastTradedPrice = @p0 WHERE sSymbol = @p1", 220m, "DEF");
            }
        }
    }

    [Fact]
    public async Task UserWithoutTransactions_ShowsNoDataRowsAndExportsAnEmptyFile()
    {
        using (var client = NewClient())
        {
            string html = await client.GetStringAsync(Summary + "?UserId=2");
            // The hidden columns carry display:none in both header and rows, so its absence means
            // the grid rendered none of them.
            Assert.DoesNotContain("display:none", html);
            var response = await PostBack(client, Summary, html, "imgExcel.x", "1", "imgExcel.y", "1");
            Assert.StartsWith("<style>", await response.Content.ReadAsStringAsync());
        }
    }

    [Fact]
    public async Task HandlerError_IsLoggedAndThePageStillAnswers()
    {
        // Walks up from the test binaries to the site's log folder; the day's file name matches
        // what LogWriter builds for the PMS module.
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/Logs/PMS" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        // Only text written after this length is searched, so entries from earlier runs cannot
        // pass the test.
        long before = File.Exists(log) ? new FileInfo(log).Length : 0;
        using (var client = NewClient())
            Assert.Contains("btnRefresh", await client.GetStringAsync(Summary + "?UserId=none"));
        Assert.Contains("PMS/frmHoldingSummary.aspx RetriveDetails", File.ReadAllText(log).Substring((int)before));
    }

    [Fact]
    public async Task AddTransaction_LinkOpensThePageAndABuyShowsInTheSummary()
    {
        using (var client = NewClient())
        {
            var response = await PostBack(client, Summary, await client.GetStringAsync(Summary + "?UserId=2"), "__EVENTTARGET", "lnkAddTrans");
            // The request URI is the one after the redirect, so it names the page the link led to.
            Assert.EndsWith("/PMS/" + AddTransaction, response.RequestMessage.RequestUri.AbsolutePath);
            try
            {
                response = await PostBack(client, AddTransaction, await response.Content.ReadAsStringAsync(),
                    "ddlPortfolio", "3", "txtScrip", "PQR", "ddlBuySell", "B", "txtQty", "5", "txtPrice", "280.50", "btnSave", "Save");
                // The summary's first load refreshes PQR to OF's 300.
                Assert.Contains("<td>PQR</td><td>5</td><td>280.50</td><td>1402.50</td><td>300.00</td>", await response.Content.ReadAsStringAsync());
            }
            finally
            {
                // Portfolio 3 holds no sample transactions, so deleting all of its rows restores
                // the sample data.
                Sql("DELETE FROM PMSDB.tbl_PMSTransaction WHERE nPortfolioId = @p0", 3);
            }
        }
    }

    [Theory]
    [InlineData("XYZ", "5")]
    [InlineData("PQR", "")]
    public async Task AddTransaction_MistakeSavesNothingAndShowsWhy(string scrip, string quantity)
    {
        using (var client = NewClient())
        {
            // A fresh client, so this session signs in as user 2 straight from the add page.
            string html = await client.GetStringAsync(AddTransaction + "?UserId=2");
            html = await (await PostBack(client, AddTransaction, html,
                "ddlPortfolio", "3", "txtScrip", scrip, "ddlBuySell", "B", "txtQty", quantity, "txtPrice", "10", "btnSave", "Save")).Content.ReadAsStringAsync();
            // XYZ is absent from the scrip master, and an empty quantity makes Convert.ToInt32
            // throw; either way lblError must show text.
            Assert.Matches("<span id=\"lblError\">.+</span>", html);
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM PMSDB.tbl_PMSTransaction WHERE nPortfolioId = @p0", 3)));
        }
    }
}
