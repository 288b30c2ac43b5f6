/*
 * Immutable description with an optional name, which is an empty string when the caller omits it.
 */
namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class FeatureDescriptionItem
    {
        public FeatureDescriptionItem(string description, string name = "")
        {
            Description = description;
            Name = name;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
