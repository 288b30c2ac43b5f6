// Stand-in for the VMS SDK (VideoOS.*): a licence the VMS has activated for a plug-in (how many are activated). See the README.
namespace VideoOS.Platform.License
{
    public class LicenseResponse : LicenseInformation
    {
        public int Activated { get; set; }

        public LicenseInformation Clone()
        {
            return (LicenseInformation)MemberwiseClone();
        }
    }
}
