using System;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// What a device's on-screen controls API allows, from the API versions it reports. The
    /// rights names used for a device are the same flags: no capability means no access, Basic
    /// lets a user run features, and disabling feature groups is what editing needs.
    /// </summary>
    [Flags]
    public enum OscCapability
    {
        None = 0,
        Unknown = None,
        NoAccess = None,
        Basic = 1,
        User = Basic,
        ListDisabledFeatureGroups = 2,
        DisableFeatureGroup = 4,
        Disabling = DisableFeatureGroup,
        Edit = DisableFeatureGroup,
        Admin = ListDisabledFeatureGroups | DisableFeatureGroup,
    }
}
