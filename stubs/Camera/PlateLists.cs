// Stand-in for the network cameras of the site: the licence-plate application's list paths (local/fflprapp/...),
// served while the application "fflprapp" runs on the device. upload.cgi takes command=new|upload|save and
// list=allow|block|custom (upload adds data=plates, one a line); <list>_list.cgi answers the saved list as <s>plate</s>
// entries. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Telvonex.Stubs.Camera
{
    public class PlateLists
    {
        private const string Application = "fflprapp";
        private static readonly string[] ListTypes = { "allow", "block", "custom" };
        private readonly object sync = new object();
        private readonly CameraState state;
        private readonly Dictionary<string, List<string>> saved = ListTypes.ToDictionary(t => t, t => new List<string>());
        private readonly Dictionary<string, List<string>> pending = new Dictionary<string, List<string>>();

        public PlateLists(CameraState state)
        {
            this.state = state;
        }

        /// <summary>The plates the device holds in the list type (allow, block or custom).</summary>
        public IReadOnlyList<string> Saved(string listType)
        {
            lock (sync)
            {
                return saved[listType].ToList();
            }
        }

        /// <summary>The answer on one of the application's paths; null when the path is not its own or it isn't running.</summary>
        public string Handle(string path, IDictionary<string, string> query)
        {
            if (!path.StartsWith("local/" + Application + "/", StringComparison.Ordinal) || !state.IsRunning(Application))
            {
                return null;
            }
            var name = path.Substring(Application.Length + 7);
            lock (sync)
            {
                if (name == "upload.cgi")
                {
                    return Upload(query);
                }
                var listType = ListTypes.FirstOrDefault(t => name == t + "_list.cgi");
                if (listType == null)
                {
                    return null;
                }
                return "<list>" + string.Concat(saved[listType].Select(p => "<s>" + WebUtility.HtmlEncode(p) + "</s>")) + "</list>";
            }
        }

        private string Upload(IDictionary<string, string> query)
        {
            query.TryGetValue("command", out var command);
            query.TryGetValue("list", out var listType);
            if (!ListTypes.Contains(listType))
            {
                return "status=error&message=unknown list";
            }
            switch (command)
            {
                case "new":
                    pending[listType] = new List<string>();
                    return "status=success";
                case "upload":
                    if (!pending.TryGetValue(listType, out var plates))
                    {
                        return "status=error&message=no new list";
                    }
                    query.TryGetValue("data", out var data);
                    plates.AddRange((data ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                    return "status=success";
                case "save":
                    if (!pending.TryGetValue(listType, out var list))
                    {
                        return "status=error&message=no new list";
                    }
                    saved[listType] = list.Distinct().ToList();
                    pending.Remove(listType);
                    return "status=success";
                default:
                    return "status=error&message=unknown command";
            }
        }
    }
}
