// Stand-in for the VMS SDK (VideoOS.*): the texts of the playback commands (PlaybackCommandData.Command). See the README.
namespace VideoOS.Platform.Messaging
{
    public static class PlaybackCommand
    {
        public const string Goto = "Goto";
        public const string Begin = "Begin";
        public const string End = "End";
        public const string Previous = "Previous";
        public const string Next = "Next";
        public const string PreviousSequence = "PreviousSequence";
        public const string NextSequence = "NextSequence";
        public const string PlayForward = "PlayForward";
        public const string PlayReverse = "PlayReverse";
        public const string PlayStop = "PlayStop";
        public const string Speed = "Speed";
    }
}
