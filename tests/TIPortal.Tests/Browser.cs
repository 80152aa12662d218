using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace TIPortal.Tests
{
    /// <summary>A page as the browser got it: its address, status and HTML.</summary>
    public sealed class Page
    {
        public Uri Url;
        public HttpStatusCode Status;
        public string Html;
        public Uri Location;
        public override string ToString() => Html;

        /// <summary>The text a control of the page's content shows, by its ID, as a Label renders it.</summary>
        public string Text(string id) => Regex.Match(Html, "id=\"ctl00_ContentPlaceHolder1_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
    }

    /// <summary>
    /// A browser over HTTP: keeps cookies, follows redirects unless told not to, and posts a
    /// page's form back with the values a browser would send, as a Web Forms postback.
    /// </summary>
    public sealed class Browser
    {
        readonly Uri baseUrl;
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient http, noRedirect;

        public Browser(string baseUrl)
        {
            this.baseUrl = new Uri(baseUrl);
            http = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { Timeout = TimeSpan.FromMinutes(3) };
            noRedirect = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) };
            // A current browser, which the pages render for with their client scripts.
            foreach (var c in new[] { http, noRedirect })
                c.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
        }

        public Page Get(string path, bool follow = true) => Send(new HttpRequestMessage(HttpMethod.Get, new Uri(baseUrl, path)), follow);

        /// <summary>
        /// Posts the form of a page back: its inputs, checked boxes, selected options and text
        /// areas, then the given values (null removes a field). Buttons are sent only when named.
        /// </summary>
        public Page Post(Page page, string path, Dictionary<string, string> values, string eventTarget = null, string eventArgument = null, bool follow = true)
        {
            var form = Fields(page.Html);
            foreach (var kv in values)
            {
                if (kv.Value == null) form.Remove(kv.Key);
                else form[kv.Key] = kv.Value;
            }
            if (eventTarget != null)
            {
                form["__EVENTTARGET"] = eventTarget;
                form["__EVENTARGUMENT"] = eventArgument ?? "";
            }
            var url = path == null ? page.Url : new Uri(page.Url, path);
            var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) };
            return Send(req, follow);
        }

        /// <summary>Posts back the form of a page to the page itself.</summary>
        public Page PostBack(Page page, Dictionary<string, string> values = null, string eventTarget = null, string eventArgument = null)
            => Post(page, null, values ?? new Dictionary<string, string>(), eventTarget, eventArgument);

        Page Send(HttpRequestMessage req, bool follow)
        {
            var res = (follow ? http : noRedirect).SendAsync(req).Result;
            return new Page
            {
                Url = res.RequestMessage.RequestUri,
                Status = res.StatusCode,
                Html = res.Content.ReadAsStringAsync().Result,
                Location = res.Headers.Location
            };
        }

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }

        static Dictionary<string, string> Fields(string html)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string tag = m.Value, name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLowerInvariant();
                if (name == null || type is "submit" or "button" or "image" or "reset") continue;
                if ((type is "checkbox" or "radio") && !Regex.IsMatch(tag, "\\schecked\\b", RegexOptions.IgnoreCase)) continue;
                if (Regex.IsMatch(tag, "\\sdisabled\\b", RegexOptions.IgnoreCase)) continue;
                form[name] = Attr(tag, "value") ?? (type is "checkbox" or "radio" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                if (name == null || Regex.IsMatch(m.Groups[1].Value, "\\sdisabled\\b", RegexOptions.IgnoreCase)) continue;
                var options = Regex.Matches(m.Groups[2].Value, "<option\\b([^>]*)>(.*?)</option>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Cast<Match>().ToList();
                var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Groups[1].Value, "\\sselected\\b", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
                if (chosen != null)
                    form[name] = Attr(chosen.Groups[1].Value, "value") ?? WebUtility.HtmlDecode(chosen.Groups[2].Value);
            }
            foreach (Match m in Regex.Matches(html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                if (name != null) form[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\n'));
            }
            return form;
        }
    }
}
