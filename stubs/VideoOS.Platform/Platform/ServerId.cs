// Stand-in for the VMS SDK (VideoOS.*): identifies a server of the site (type, host, port, id). See the README.
using System;
using VideoOS.Platform.Login;

namespace VideoOS.Platform
{
    [Serializable]
    public class ServerId
    {
        public const string CorporateManagementServerType = "XPCO";
        public const string CorporateRecordingServerType = "XPCORS";
        public const string CorporateEventServerType = "XPCOES";

        public ServerId(string serverType, string serverHostname, int serverport, Guid id)
        {
            ServerType = serverType;
            ServerHostname = serverHostname;
            Serverport = serverport;
            Id = id;
        }

        public string ServerType { get; set; }
        public string ServerHostname { get; set; }
        public int Serverport { get; set; }
        public Guid Id { get; set; }
        public string ServerScheme { get; set; } = "http";

        public Uri Uri => new UriBuilder(string.IsNullOrEmpty(ServerScheme) ? "http" : ServerScheme, ServerHostname ?? "localhost", Serverport).Uri;

        /// <summary>The logged-in user of this server (the site's user the host logged on with).</summary>
        public UserContext UserContext => UserContext.For(this);

        public override bool Equals(object obj)
        {
            return obj is ServerId other && other.Id == Id && string.Equals(other.ServerHostname, ServerHostname, StringComparison.OrdinalIgnoreCase) && other.Serverport == Serverport;
        }

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => ServerType + ":" + ServerHostname + ":" + Serverport + ":" + Id;
    }
}
