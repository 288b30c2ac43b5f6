/*
 * Runs xUnit tests that drive browser controls from WebBrowserEngine against a loopback
 * HttpListener hosted by the fixture. The fixture picks a free port and serves fixed pages on a
 * background task. It points the helper's log at a temporary file through current-user registry
 * values, shows a form, and initialises the engine with a temporary cache. Dispose undoes these
 * steps. Three tests wait on FindWebFrameAsync through Find, and two poll the log file for a
 * status line followed by "Browser state: Error".
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;
using Telvonex.WebBrowser;
using Telvonex.WebBrowser.Client;
using Xunit;

namespace Telvonex.Tests.WebBrowser
{
    /// <summary>
    /// Starts WebBrowser.exe through WebBrowserEngine once for the class, beside a local web server.
    /// The helper's log (which the 404 test reads) goes to a temporary file while it runs.
    /// </summary>
    public sealed class WebBrowserFixture : IDisposable
    {
        private const string LogName = "TelvonexXProtectPlugins";
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Holds the earlier Path and Enabled values in that order, null where a value did not
        /// exist, so Dispose can put back exactly what was there.
        /// </summary>
        private readonly object[] previousLogSettings;
        /// <summary>
        /// The server task increments this with Interlocked while test threads read it with
        /// Volatile.Read, so the count is shared safely across threads.
        /// </summary>
        private int signInChallenges;

        public WebBrowserFixture()
        {
            // Binding to port 0 lets the OS choose a free port. The probe is stopped once the port
            // is known so that HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // Serve loops on a thread-pool thread until the listener is closed in Dispose.
            Task.Run(() => Serve());

            LogFile = Path.Combine(Path.GetTempPath(), "webbrowser-tests-" + Guid.NewGuid().ToString("N") + ".log");
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryLogWriter.RegistryPath + LogName))
            {
                // The old values are read before they are overwritten. GetValue returns null for a
                // value that is absent.
                previousLogSettings = new[] { key.GetValue("Path"), key.GetValue("Enabled") };
                key.SetValue("Path", LogFile);
                key.SetValue("Enabled", 1, RegistryValueKind.DWord);
            }

            // The client control looks for an open form of the host program.
            Form = new Form();
            Form.Show();

            // Runs after the log settings and the shown form are in place. Each run gets a fresh,
            // uniquely named cache folder.
            WebBrowserEngine.Init(Path.Combine(Path.GetTempPath(), "webbrowser-tests-cache-" + Guid.NewGuid().ToString("N")));
        }

        public string BaseUrl { get; }

        public string LogFile { get; }

        public Form Form { get; }

        /// <summary>
        /// How often /secret has answered 401 for want of credentials.
        /// </summary>
        public int SignInChallenges => Volatile.Read(ref signInChallenges);

        public string ReadLog()
        {
            // OpenOrCreate makes a read before the helper has written anything return an empty
            // string instead of throwing. FileShare.ReadWrite lets the read proceed while another
            // process holds the file open for writing.
            using (var stream = new FileStream(LogFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            // The engine is closed first, then the form and the listener; closing the listener
            // also ends Serve.
            WebBrowserEngine.Close();
            Form.Dispose();
            listener.Close();
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryLogWriter.RegistryPath + LogName))
            {
                RestoreValue(key, "Path", previousLogSettings[0]);
                RestoreValue(key, "Enabled", previousLogSettings[1]);
            }
        }

        private static void RestoreValue(RegistryKey key, string name, object value)
        {
            // A null value means the registry value did not exist before. It is deleted, and the
            // false argument keeps DeleteValue from throwing if it is already gone.
            if (value == null)
            {
                key.DeleteValue(name, false);
            }
            else
            {
                key.SetValue(name, value);
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once the listener is closed, so this return is how the
                    // serving loop ends.
                    return;
                }

                var response = context.Response;
                // Any path not matched below gets this page with the default status 200. For
                // example, /page returns "Hello from the test page", which the first test expects.
                var body = "<html><head><title>Test</title></head><body><h1>Hello from the test page</h1></body></html>";
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/missing":
                        response.StatusCode = 404;
                        body = "<html><body>Not here</body></html>";
                        break;
                    case "/secret":
                        // Only the exact Basic header built from operator:s3cret passes, which
                        // matches the credentials the authentication test sets. Any other request,
                        // including one with no header, is counted and answered with 401.
                        if (context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("operator:s3cret")))
                        {
                            Interlocked.Increment(ref signInChallenges);
                            response.StatusCode = 401;
                            // The Basic challenge header tells the client to retry the request
                            // with credentials.
                            response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                            body = "Sign in first";
                        }
                        else
                        {
                            body = "<html><body><p>Signed in as operator</p></body></html>";
                        }

                        break;
                    case "/login":
                        // The iframe loads /signin, whose zero-delay refresh then moves that frame
                        // to /callback. The /callback frame therefore appears only after the main
                        // page has loaded.
                        body = "<html><body><p>Sign in</p><iframe src=\"/signin\"></iframe></body></html>";
                        break;
                    case "/signin":
                        body = "<html><head><meta http-equiv=\"refresh\" content=\"0;url=/callback\"></head><body>Signing in</body></html>";
                        break;
                    case "/callback":
                        body = "<html><body><p>Token 42</p></body></html>";
                        break;
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                response.ContentType = "text/html; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it and frees the connection for the next GetContext
                // call.
                response.Close();
            }
        }
    }

    /// <summary>
    /// xUnit creates one fixture for all tests in this class. Its listener, log file and challenge
    /// count are therefore shared between tests.
    /// </summary>
    public class WebBrowserTests : IClassFixture<WebBrowserFixture>
    {
        /// <summary>
        /// Limits both Find and the log-polling loops.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private readonly WebBrowserFixture fixture;

        public WebBrowserTests(WebBrowserFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void APageLoadsAndFindWebFrameReturnsTheTextOfTheMatchingFrame()
        {
            using (var browser = WebBrowserEngine.CreateNew())
            {
                Assert.True(browser.IsInitialized);

                var text = Find(browser, fixture.BaseUrl + "page", "/page");

                Assert.Equal("Hello from the test page", text);
            }
        }

        [Fact]
        public void FindWebFrameReturnsTheTextOfAMatchingSubFrameThatLoadsAfterThePage()
        {
            using (var browser = WebBrowserEngine.CreateNew())
            {
                // The sign-in frame moves on to the callback once the page has loaded.
                var text = Find(browser, fixture.BaseUrl + "login", "/callback");

                Assert.Equal("Token 42", text);
            }
        }

        [Fact]
        public void APageAnswering404ShowsTheErrorPanel()
        {
            using (var browser = WebBrowserEngine.CreateNew())
            {
                browser.LoadPage(fixture.BaseUrl + "missing");

                // The helper logs the status, then the state its window takes.
                var deadline = DateTime.Now + Timeout;
                string shown;
                // The loop rereads the whole log each time and keeps only the text from the last
                // 404 line onward. An empty string means that line is not logged yet. The loop
                // ends when the text contains the error state or the deadline passes, and the
                // Assert below then decides the result.
                while (!(shown = AfterLast(fixture.ReadLog(), "HTTP status code 404 returned when loading the main frame")).Contains("Browser state: Error") && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                Assert.Contains("Browser state: Error", shown);
            }
        }

        [Fact]
        public void APageBehindBasicAuthenticationLoadsWithTheCredentialsGivenForItsHost()
        {
            using (var browser = WebBrowserEngine.CreateNew())
            {
                browser.SetCredentials(new Credentials("operator", "s3cret", "127.0.0.1"));

                var text = Find(browser, fixture.BaseUrl + "secret", "/secret");

                Assert.Equal("Signed in as operator", text);
            }
        }

        [Fact]
        public void ASecondSignInRequestWhileTheSignInBarIsShownEndsWithItsStatusInsteadOfHanging()
        {
            using (var browser = WebBrowserEngine.CreateNew())
            {
                // Without credentials for the host the first load shows the sign-in bar and waits.
                var challenges = fixture.SignInChallenges;
                browser.LoadPage(fixture.BaseUrl + "secret");
                var deadline = DateTime.Now + Timeout;
                while (fixture.SignInChallenges == challenges && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                Thread.Sleep(1000);

                // Loading again asks for credentials while the bar is still shown.
                browser.LoadPage(fixture.BaseUrl + "secret");

                string shown;
                // This wait reuses the deadline set before the first wait, so both waits together
                // get 30 seconds in all.
                while (!(shown = AfterLast(fixture.ReadLog(), "HTTP status code 401 returned when loading the main frame")).Contains("Browser state: Error") && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                Assert.Contains("Browser state: Error", shown);
            }
        }

        private static string AfterLast(string text, string line)
        {
            var index = text.LastIndexOf(line, StringComparison.Ordinal);
            // Returns the text starting at the marker itself. For example, text "a X b X c" with
            // line "X" returns "X c".
            return index < 0 ? string.Empty : text.Substring(index);
        }

        /// <summary>
        /// FindWebFrame waits until a frame matches; Abort releases it when none does in time. The
        /// test stays on its thread: the control is disposed on the thread that made it.
        /// </summary>
        private static string Find(WebBrowserControl browser, string url, string frameUrlMatch)
        {
            var find = browser.FindWebFrameAsync(url, frameUrlMatch);
            // Wait returns false on timeout. Assert.Fail then throws, so Result is only read once
            // the task has finished.
            if (!find.Wait(Timeout))
            {
                browser.Abort();
                Assert.Fail("No frame matching " + frameUrlMatch + " loaded from " + url);
            }

            return find.Result;
        }
    }
}
