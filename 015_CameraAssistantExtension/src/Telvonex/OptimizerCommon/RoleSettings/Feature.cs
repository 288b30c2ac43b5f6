/*
 * An immutable feature record: a security action id, display text, and a permanent flag that
 * forces permission checks whatever the role settings.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    internal class Feature
    {
        public Feature(string id, string text, bool isPermanent)
        {
            this.Id = id;
            this.Text = text;
            this.IsPermanent = isPermanent;
        }

        public string Id { get; }

        public string Text { get; }

        public bool IsPermanent { get; }
    }
}
