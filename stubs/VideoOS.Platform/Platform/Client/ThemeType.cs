// Stand-in for the VMS SDK (VideoOS.*): the Smart Client's theme (dark or light). See the README.
namespace VideoOS.Platform.Client
{
    public enum ThemeType
    {
        Dark,
        DarkTheme = Dark,
        Light
    }
}
