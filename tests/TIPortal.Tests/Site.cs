/*
 * Runs one portal for a test collection. It copies the site tree into a fresh temp folder, picks
 * two free loopback ports, launches start.sh under bash with PORTAL_* variables naming the ports
 * and folders, and polls Default.aspx until it answers 200. Tests then get Browsers aimed at
 * BaseUrl, and SignedOn posts the login form first. Dispose kills the process tree and deletes the
 * copy; SiteCollection makes xUnit build this once and dispose it after the collection's tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace TIPortal.Tests
{
    /// <summary>
    /// Starts the portal the way the README's start command does, from a copy of the site on
    /// free loopback ports, once for all the tests.
    /// </summary>
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// Static initializer, so the root is found once, before any Site is built.
        /// </summary>
        public static readonly string Root = FindRoot();
        readonly Process server;
        readonly string copy;
        public string BaseUrl { get; }

        public Site()
        {
            // A new GUID per instance, in "N" form (32 hex digits, no dashes), keeps runs from
            // sharing a folder.
            copy = Path.Combine(Path.GetTempPath(), "tiportal-test-" + Guid.NewGuid().ToString("N"));
            // The server is pointed at this copy through PORTAL_SITE, and Dispose deletes it,
            // together with the run folder beside it.
            CopyDir(Path.Combine(Root, "tiportal"), Path.Combine(copy, "site"));
            int port = FreePort(), fcgi = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/portal/";
            var psi = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh"))
            {
                RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            psi.Environment["PORTAL_SKIP_BUILD"] = "1";
            psi.Environment["PORTAL_PORT"] = port.ToString();
            psi.Environment["PORTAL_FCGI_PORT"] = fcgi.ToString();
            psi.Environment["PORTAL_SITE"] = Path.Combine(copy, "site");
            psi.Environment["PORTAL_RUN"] = Path.Combine(copy, "run");
            server = Process.Start(psi);
            // Both streams are redirected, so they are read asynchronously into empty handlers;
            // this drains the pipes so the server cannot stall on a full buffer.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Each request may take 120 seconds, while the loop's own deadline is four minutes.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
            DateTime until = DateTime.Now.AddMinutes(4);
            while (true)
            {
                try
                {
                    // .Result wraps a refused connection or a timeout in AggregateException, which
                    // is swallowed so polling goes on; a non-200 answer also just loops.
                    if (http.GetAsync(BaseUrl + "Default.aspx").Result.StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (AggregateException) { }
                // Also stops once bash has exited, so a start script that fails fast is not waited
                // on for the full four minutes.
                if (DateTime.Now > until || server.HasExited)
                    throw new InvalidOperationException("The portal did not start");
                Thread.Sleep(500);
            }
        }

        public Browser Browser() => new Browser(BaseUrl);

        /// <summary>A browser signed on with one of the seed's accounts (its password is its login).</summary>
        public Browser SignedOn(string login)
        {
            var b = Browser();
            var page = b.Get("Default.aspx");
            page = b.Post(page, "Default.aspx", new() {
                ["ctl00$ContentPlaceHolder1$Login1$UserName"] = login,
                ["ctl00$ContentPlaceHolder1$Login1$Password"] = login,
                ["ctl00$ContentPlaceHolder1$Login1$LoginButton"] = "Log In" });
            return b;
        }

        public void Dispose()
        {
            // Kill(true) takes down the whole tree bash started; an InvalidOperationException here
            // does not stop the folder delete below.
            try { server.Kill(true); server.WaitForExit(10000); } catch (InvalidOperationException) { }
            try { Directory.Delete(copy, true); } catch (IOException) { }
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped right after so the
            // server can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from))
                CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            // Walks up from the test binaries' folder; if no ancestor holds start.sh, dir ends up
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site> { }
}
