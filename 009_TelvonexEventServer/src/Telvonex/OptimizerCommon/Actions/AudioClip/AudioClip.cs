namespace Telvonex.OptimizerCommon.Actions.AudioClip
{
    /// <summary>
    /// A media clip stored on one speaker: its number on that speaker and its name. The same
    /// clip can have another number on another speaker.
    /// </summary>
    internal class AudioClip
    {
        public AudioClip(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }
    }
}
