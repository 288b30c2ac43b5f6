// Stand-in for the site design server the Site Designer import asks for a design by its access code
// (GET …/external-api/project/settings/v1?token=<access code>): it answers with the design file
// "<access code>.asds" of its designs folder, 404 for a code it has no design for. Plain HTTP on 127.0.0.1;
// the setting TELVONEX_SITE_DESIGNER_URL points the import at Address + SettingsPath. See the README.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Telvonex.Stubs.DesignServer
{
    public class DesignServer : IDisposable
    {
        public const string SettingsPath = "/external-api/project/settings/v1";
        private static readonly Regex AccessCode = new Regex("^[0-9A-Z]{4}-[0-9A-Z]{4}-[0-9A-Z]{4}$");
        private readonly HttpListener listener = new HttpListener();

        public DesignServer(string designsFolder, int port)
        {
            DesignsFolder = designsFolder;
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
        }

        public string DesignsFolder { get; }

        public string Address { get; }

        /// <summary>The value for TELVONEX_SITE_DESIGNER_URL: the settings address up to the access code.</summary>
        public string SettingsUrl => Address + SettingsPath + "?token=";

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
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
                    return;
                }
                Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var code = request.QueryString["token"] ?? string.Empty;
            var file = Path.Combine(DesignsFolder, code + ".asds");
            var status = HttpStatusCode.OK;
            string text;
            if (request.HttpMethod != "GET" || request.Url.AbsolutePath != SettingsPath)
            {
                status = HttpStatusCode.NotFound;
                text = "{\"message\":\"Not found\"}";
            }
            else if (!AccessCode.IsMatch(code) || !File.Exists(file))
            {
                status = HttpStatusCode.NotFound;
                text = "{\"message\":\"No design for access code " + code + "\"}";
            }
            else
            {
                text = File.ReadAllText(file, Encoding.UTF8);
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
