namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// Represents a specific Feature of the software which the user might have access to or not
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// Id is the action id checked against role permissions. Text is the display label.
        /// </summary>
        public Feature(string id, string text, bool isPermanent)
        {
            Id = id;
            Text = text;
            IsPermanent = isPermanent;
        }

        public string Id { get; }
        public string Text { get; }
        /// <summary>
        /// Permanent features are always permission-checked, even when role settings are disabled.
        /// </summary>
        public bool IsPermanent { get; }
    }
}
