/*
 * Builds the online help address from a fixed base, an optional section and a version tag, and
 * opens it. The static properties hold the section identifiers that callers pass in.
 * OpenOnlinePage records a tracking event before launching the address through Process.Start.
 */
using Telvonex.OptimizerCommon.Tracking;
using System.ComponentModel;
using System.Diagnostics;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class OptimizerUserGuide
    {
        private static string guideBaseUrl = "https://help.telvonex.com?piaId=50331";

        public static string SiteDesignerIntegration
        {
            get
            {
                return "site-designer-integration";
            }
        }

        public static string SectionSpeakerManager
        {
            get
            {
                return "interact-through-speakers";
            }
        }

        public static string SectionAudioManagerEdgeMode
        {
            get
            {
                return "telvonex-audio-manager-edge-mode";
            }
        }

        public static string SectionAudioManagerProMode
        {
            get
            {
                return "telvonex-audio-manager-pro-mode";
            }
        }

        public static string SectionAboutAdmx
        {
            get
            {
                return "about-telvonex-device-manager-extend";
            }
        }

        public static string SectionFilterOnCallExtension
        {
            get
            {
                return "filter-on-call-extension";
            }
        }

        public static void OpenOnlinePage(string section = null)
        {
            Tracker.Instance.TrackEvent("Online Help Page Requested", "Section", section);
            Process.Start(GetOnlineGuideUrl(section));
        }

        public static string GetOnlineGuideUrl(string section = null)
        {
            var url = guideBaseUrl;

            if (!string.IsNullOrEmpty(section))
            {
                // The section is appended unencoded, giving, for example,
                // "&section=interact-through-speakers".
                url += "&section=" + section;
            }

            if (Settings.CurrentVersion != null)
            {
                // ToString(2) keeps only the major and minor parts. For example, version 3.1.5
                // adds "&utm_source=optimizer_V3.1". Without a current version, no tag is added.
                url += "&utm_source=optimizer_V" + Settings.CurrentVersion.ToString(2);
            }

            return url;
        }
    }
}
