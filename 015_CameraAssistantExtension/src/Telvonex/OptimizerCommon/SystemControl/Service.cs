namespace Telvonex.OptimizerCommon.SystemControl
{
    using System.ComponentModel;

    using JetBrains.Annotations;

    [Localizable(false)]
    public class Service
    {
        public Service(string id, string serverType, string ip)
        {
            this.Id = id;
            this.ServerType = serverType;
            this.Ip = ip;
        }

        public string Id { get; }

        public string ServerType { get; }

        public string Ip { get; }

        /// <summary>
        /// The IP is appended in parentheses only when present, giving "type (ip)" or just "type".
        /// </summary>
        public override string ToString()
        {
            return this.ServerType + (string.IsNullOrEmpty(this.Ip) ? string.Empty : " (" + this.Ip + ")");
        }
    }
}
