// Stand-in for the VMS SDK (VideoOS.*): the logged-on user's account details. See the README.
namespace VideoOS.Platform.Login
{
    public class UserInformation
    {
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string Sid { get; set; }
    }
}
