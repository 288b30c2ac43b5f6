namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public static class KnownColorDescription
    {
        public static string AsDisplayString(this KnownColor color)
        {
            switch (color)
            {
                case KnownColor.White: return ResourcesCommon.ColorWhite;
                case KnownColor.Black: return ResourcesCommon.ColorBlack;
                case KnownColor.Gray: return ResourcesCommon.ColorGray;
                case KnownColor.Red: return ResourcesCommon.ColorRed;
                case KnownColor.Blue: return ResourcesCommon.ColorBlue;
                case KnownColor.Green: return ResourcesCommon.ColorGreen;
                case KnownColor.Yellow: return ResourcesCommon.ColorYellow;
                case KnownColor.Beige: return ResourcesCommon.ColorBeige;
                default: return ResourcesCommon.ColorUnknown;
            }
        }
    }
}
