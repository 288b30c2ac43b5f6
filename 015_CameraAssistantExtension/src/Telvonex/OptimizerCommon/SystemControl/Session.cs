/*
 * Immutable record of a session's id, user and type. ToString shows the user followed by the type
 * in parentheses, for example "admin (Client)", and leaves the id out.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
    using System.ComponentModel;

    using JetBrains.Annotations;

    [Localizable(false)]
    public class Session
    {
        public Session([NotNull] string id, [NotNull] string user, [NotNull] string type)
        {
            this.Id = id;
            this.User = user;
            this.Type = type;
        }

        public string Id { get; }

        public string User { get; }

        public string Type { get; }

        public override string ToString()
        {
            return this.User + " (" + this.Type + ")";
        }
    }
}
