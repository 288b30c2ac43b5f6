using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Same names and values as the first two Network.SecurityOptions members, so a cast between
    /// them keeps ForceDigest and ForceHttps.
    /// </summary>
    [Flags]
    public enum SecurityOptions
    {
        None = 0,

        /// <summary>
        /// Always authenticates with digest authentication unless forced https
        /// </summary>
        ForceDigest = 1,

        /// <summary>
        /// Always tries communicates over https unless server does not respond to https
        /// </summary>
        ForceHttps = 2
    }
}
