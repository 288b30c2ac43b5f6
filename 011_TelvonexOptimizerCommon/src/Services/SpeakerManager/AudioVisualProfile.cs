/*
 * Immutable description of a visual profile, holding its id, name, text and two paging-default
 * flags, all fixed at construction; ToString returns the name, so places that render the object
 * through ToString show the name.
 */
namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class AudioVisualProfile
    {
        public AudioVisualProfile(int id, string name, string text, bool isDefaultForPaging, bool isDefaultAndEnabledForPaging)
        {
            Id = id;
            Name = name;
            Text = text;
            IsDefaultForPaging = isDefaultForPaging;
            IsDefaultAndEnabledForPaging = isDefaultAndEnabledForPaging;
        }

        public int Id { get; }

        public string Name { get; }

        public string Text { get; }

        public bool IsDefaultForPaging { get; }

        public bool IsDefaultAndEnabledForPaging { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
