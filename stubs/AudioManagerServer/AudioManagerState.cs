// Stand-in for the audio manager server: what it holds (server info, targets, audio files, visual profiles from
// the site file's "audioManager" entry of the hardware) and what it was asked to do (audio sessions, the audio
// they received, clips played). It answers the REST paths under /api/. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AudioManagerServer
{
    public class AudioManagerState
    {
        private readonly JObject serverInfo;
        private readonly JArray targets, audioFiles, visualProfiles;
        private readonly Dictionary<string, AudioSession> sessions = new Dictionary<string, AudioSession>();
        private int nextSessionId = 1;

        public AudioManagerState(JObject entry)
        {
            serverInfo = (JObject)entry?["serverInfo"] ?? new JObject { ["apiVersions"] = new JArray("1.1") };
            targets = (JArray)entry?["targets"] ?? new JArray();
            audioFiles = (JArray)entry?["audioFiles"] ?? new JArray();
            visualProfiles = (JArray)entry?["visualProfiles"] ?? new JArray();
        }

        /// <summary>Every session created, also those deleted since (Deleted is set).</summary>
        public List<AudioSession> Sessions { get; } = new List<AudioSession>();

        /// <summary>The bodies of the one-shot plays, in order.</summary>
        public List<JObject> Plays { get; } = new List<JObject>();

        public event Action<string> Changed;

        /// <summary>Answers one request: the status and the JSON text of the answer.</summary>
        public (HttpStatusCode status, string body) Answer(string method, string path, string body)
        {
            lock (this)
            {
                var parts = path.Trim('/').Split('/');
                if (parts.Length < 2 || parts[0] != "api")
                {
                    return (HttpStatusCode.NotFound, null);
                }
                if (parts.Length == 2 && parts[1] == "serverInfo" && method == "GET")
                {
                    return Ok(serverInfo);
                }
                var versions = serverInfo["apiVersions"]?.Select(v => "v" + (string)v) ?? Enumerable.Empty<string>();
                if (parts.Length < 3 || !versions.Contains(parts[1]))
                {
                    return (HttpStatusCode.NotFound, null);
                }
                var resource = parts[2];
                var id = parts.Length > 3 ? parts[3] : null;
                switch (resource)
                {
                    case "targets" when method == "GET":
                        return List(targets, id);
                    case "audioFiles" when method == "GET":
                        return List(audioFiles, id);
                    case "visualProfiles" when method == "GET" && id == null:
                        return Ok(visualProfiles);
                    case "audioSessions":
                        return AudioSessions(method, id, body);
                }
                return (HttpStatusCode.NotFound, null);
            }
        }

        /// <summary>The session a WebSocket may stream to: one of type "WS" that is not deleted.</summary>
        public AudioSession StreamTarget(string path)
        {
            var parts = path.Trim('/').Split('/');
            lock (this)
            {
                return parts.Length == 5 && parts[2] == "audioSessions" && parts[4] == "stream"
                       && sessions.TryGetValue(parts[3], out var session) && session.Type == "WS" ? session : null;
            }
        }

        public void Received(AudioSession session, byte[] frame)
        {
            lock (this)
            {
                session.Frames++;
                session.Bytes += frame.Length;
            }
            if (session.Frames == 1)
            {
                Changed?.Invoke("Audio session " + session.Id + " receives audio");
            }
        }

        private (HttpStatusCode, string) AudioSessions(string method, string id, string body)
        {
            if (id == "oneshotPlayAudioFiles" && method == "POST")
            {
                var play = JObject.Parse(body ?? "{}");
                var files = play["audioFiles"]?.Select(f => (string)f).ToList() ?? new List<string>();
                var invalid = Invalid(play);
                if (invalid.HasValue || files.Count == 0 || files.Any(f => Find(audioFiles, f) == null))
                {
                    return (invalid ?? HttpStatusCode.NotFound, null);
                }
                Plays.Add(play);
                Changed?.Invoke("Playing " + string.Join(", ", files.Select(f => (string)Find(audioFiles, f)["name"]))
                                + " on " + string.Join(", ", play["targets"].Select(t => (string)Find(targets, (string)t)["niceName"])));
                return (HttpStatusCode.OK, "{}");
            }
            if (id == null && method == "GET")
            {
                return Ok(new JArray(sessions.Values.Select(s => s.Json)));
            }
            if (id == null && method == "POST")
            {
                var request = JObject.Parse(body ?? "{}");
                var invalid = Invalid(request);
                if (invalid.HasValue || request["codec"] == null)
                {
                    return (invalid ?? HttpStatusCode.BadRequest, null);
                }
                var session = new AudioSession((nextSessionId++).ToString(), request);
                sessions[session.Id] = session;
                Sessions.Add(session);
                Changed?.Invoke("Audio session " + session.Id + " (" + session.Type + ") created");
                return (HttpStatusCode.Created, session.Json.ToString(Newtonsoft.Json.Formatting.None));
            }
            if (id == null || !sessions.TryGetValue(id, out var found))
            {
                return (HttpStatusCode.NotFound, null);
            }
            if (method == "GET")
            {
                return Ok(found.Json);
            }
            if (method == "DELETE")
            {
                sessions.Remove(id);
                found.Deleted = true;
                Changed?.Invoke("Audio session " + id + " deleted after " + found.Frames + " frame(s), " + found.Bytes + " byte(s)");
                return (HttpStatusCode.NoContent, null);
            }
            return (HttpStatusCode.MethodNotAllowed, null);
        }

        /// <summary>A play or session needs targets the server has and that are enabled, and a known visual profile when one is named.</summary>
        private HttpStatusCode? Invalid(JObject request)
        {
            var names = request["targets"]?.Select(t => (string)t).ToList() ?? new List<string>();
            if (names.Count == 0)
            {
                return HttpStatusCode.BadRequest;
            }
            if (names.Any(t => Find(targets, t) == null))
            {
                return HttpStatusCode.NotFound;
            }
            if (names.Any(t => !(bool)(Find(targets, t)["enabled"] ?? true)))
            {
                return HttpStatusCode.Conflict;
            }
            var profile = (string)request["visualProfileId"];
            return profile != null && Find(visualProfiles, profile) == null ? HttpStatusCode.NotFound : (HttpStatusCode?)null;
        }

        private (HttpStatusCode, string) List(JArray items, string id)
        {
            if (id == null)
            {
                return Ok(items);
            }
            var item = Find(items, id);
            return item == null ? (HttpStatusCode.NotFound, null) : Ok(item);
        }

        private static JToken Find(JArray items, string id) => items.FirstOrDefault(i => (string)i["id"] == id);

        private static (HttpStatusCode, string) Ok(JToken json) => (HttpStatusCode.OK, json.ToString(Newtonsoft.Json.Formatting.None));
    }

    /// <summary>An audio session and the audio it has received over its WebSocket.</summary>
    public class AudioSession
    {
        public AudioSession(string id, JObject request)
        {
            Id = id;
            Request = request;
        }

        public string Id { get; }
        public JObject Request { get; }
        public string Type => (string)Request["type"];
        public int Frames { get; set; }
        public long Bytes { get; set; }
        public bool Deleted { get; set; }

        public JObject Json => new JObject
        {
            ["id"] = Id, ["type"] = Type, ["priority"] = Request["priority"], ["targets"] = Request["targets"], ["codec"] = Request["codec"]
        };
    }
}
