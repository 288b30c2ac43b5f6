/*
 * Named XProtectVersion constants that the version checks compare against. Each pairs a release's
 * display name with the "major.minor" string that XProtectVersionService produces. The comparisons
 * are ordinal string comparisons, which order correctly only while both majors have two digits;
 * the service prefixes "0" to versions starting with "9." for this reason.
 */
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Administration
{
    // https://en.wikipedia.org/wiki/Milestone_XProtect#:~:text=New%20versions%20of%20the%20VMS,and%20expect%20support%20for%20XProtect.
    [Localizable(false)]
    public class XProtectVersions
    {
        /// <summary>
        /// The 2016 releases use major 10 with minors 0 to 2 for R1 to R3, which matches
        /// ParseServerVersion: the year minus 2006, and the release number minus one for majors
        /// below 11.
        /// </summary>
        public static readonly XProtectVersion Version2016 = new XProtectVersion("10.0", "2016");
        public static readonly XProtectVersion Version2016R2 = new XProtectVersion("10.1", "2016 R2");
        public static readonly XProtectVersion Version2016R3 = new XProtectVersion("10.2", "2016 R3");
        /// <summary>
        /// From 2017 on, the minor equals the release number, so "2017 R3" is "11.3".
        /// </summary>
        public static readonly XProtectVersion Version2017R1 = new XProtectVersion("11.1", "2017 R1");
        public static readonly XProtectVersion Version2017R2 = new XProtectVersion("11.2", "2017 R2");
        public static readonly XProtectVersion Version2017R3 = new XProtectVersion("11.3", "2017 R3");
        public static readonly XProtectVersion Version2018R1 = new XProtectVersion("12.1", "2018 R1");
        public static readonly XProtectVersion Version2018R2 = new XProtectVersion("12.2", "2018 R2");
        public static readonly XProtectVersion Version2018R3 = new XProtectVersion("12.3", "2018 R3");
        public static readonly XProtectVersion Version2019R1 = new XProtectVersion("13.1", "2019 R1");
        public static readonly XProtectVersion Version2019R2 = new XProtectVersion("13.2", "2019 R2");
        public static readonly XProtectVersion Version2019R3 = new XProtectVersion("13.3", "2019 R3");
        /// <summary>
        /// From 2020 on, the major is the last two digits of the year, as ParseServerVersion
        /// computes: 2024 gives 24.
        /// </summary>
        public static readonly XProtectVersion Version2020R1 = new XProtectVersion("20.1", "2020 R1");
        public static readonly XProtectVersion Version2020R2 = new XProtectVersion("20.2", "2020 R2");
        public static readonly XProtectVersion Version2022R2 = new XProtectVersion("22.2", "2022 R2");
        public static readonly XProtectVersion Version2022R3 = new XProtectVersion("22.3", "2022 R3");
        public static readonly XProtectVersion Version2023R3 = new XProtectVersion("23.3", "2023 R3");
        public static readonly XProtectVersion Version2024R1 = new XProtectVersion("24.1", "2024 R1");
    }
}
