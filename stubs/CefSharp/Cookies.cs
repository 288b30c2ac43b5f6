// Stand-in for CefSharp (the Chromium browser control): the cookie store shared by all browsers of
// the process, and the visitor that walks it. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        /// <summary>
        /// Return true to go on to the next cookie; set deleteCookie to remove this one.
        /// </summary>
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    /// <summary>
    /// Keeps the cookies the pages set in memory; requests of every browser send them back.
    /// </summary>
    internal class CookieManager : ICookieManager
    {
        public static readonly CookieManager Global = new CookieManager();

        private readonly HashSet<Uri> sites = new HashSet<Uri>();

        public CookieContainer Container { get; } = new CookieContainer();

        public void AddSite(Uri uri)
        {
            lock (sites)
            {
                sites.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)));
            }
        }

        /// <summary>
        /// Visits the cookies on a pool thread, as the engine does on its own thread.
        /// </summary>
        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            List<System.Net.Cookie> cookies;
            lock (sites)
            {
                cookies = sites.SelectMany(site => Container.GetCookies(site).Cast<System.Net.Cookie>())
                    .GroupBy(c => c.Domain + c.Path + c.Name).Select(g => g.First()).ToList();
            }

            if (cookies.Count == 0)
            {
                return false;
            }

            Task.Run(() =>
            {
                for (var i = 0; i < cookies.Count; i++)
                {
                    var delete = false;
                    var cookie = cookies[i];
                    var goOn = visitor.Visit(new Cookie { Name = cookie.Name, Value = cookie.Value, Domain = cookie.Domain, Path = cookie.Path }, i, cookies.Count, ref delete);
                    if (delete)
                    {
                        cookie.Expired = true;
                    }

                    if (!goOn)
                    {
                        break;
                    }
                }

                visitor.Dispose();
            });

            return true;
        }
    }
}
