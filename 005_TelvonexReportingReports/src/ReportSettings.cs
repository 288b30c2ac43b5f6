/*
 * Holds report layout options; the front page is on unless the constructor is given false.
 */
namespace Telvonex.Reporting.Reports
{
    public class ReportSettings
    {
        public bool UseFrontPage { get; } = true;

        public ReportSettings()
        {

        }
        public ReportSettings(bool useFrontPage)
        {
            UseFrontPage = useFrontPage;
        }
    }
}
