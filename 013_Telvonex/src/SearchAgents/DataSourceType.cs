/*
 * Enumerations naming the kinds of metadata source and the kinds of search filter. In
 * LpvMetadataSearcher, DataSourceType decides whether events are buffered, and in
 * FilterValueWrapper it keys per-source values. SearchFilterType members carry Description
 * attributes with their display labels.
 */
using System.ComponentModel;

namespace Telvonex.SearchAgents
{
    /// <summary>
    /// Cammra and Lpr are the two source kinds whose events LpvMetadataSearcher queues for
    /// de-duplication; events from the other kinds are matched as they arrive.
    /// </summary>
    public enum DataSourceType
    {
        Alpv,
        Lpr,
        Cammra,
        Vaxtor,
        VaxtorContainer,
    }

    /// <summary>
    /// Labels come from each member's Description attribute, read through System.ComponentModel or
    /// reflection, rather than from the member name.
    /// </summary>
    public enum SearchFilterType
    {
        [Description("License plate")]
        LicensePlate,
        [Description("Country")]
        Country,
        [Description("Vehicle color")]
        Color,
        [Description("Vehicle brand")]
        Brand,
        [Description("Vehicle model")]
        Model,
        [Description("Direction")]
        Direction,
        [Description("Vehicle type")]
        VehicleType,
        [Description("Container code")]
        ContainerCode,
        [Description("Owner")]
        Owner,
        [Description("Owner code")]
        OwnerCode,
        [Description("Size")]
        Size,
        [Description("Size code")]
        SizeCode,
        [Description("City or country")]
        CityCountry,
        [Description("Validation")]
        Validation,
        [Description("Region of origin")]
        RegionOfOrigin,
        [Description("Vehicle color")]
        VehicleColor,
        [Description("Upper clothing color")]
        ClothingColorUpper,
        [Description("Lower clothing color")]
        ClothingColorLower,
        [Description("Object type")]
        ObjectType,
        [Description("Region")]
        Region,
        [Description("Speed")]
        Speed,
        [Description("Time of day")]
        TimeOfDay,
        [Description("Minimum time in scene")]
        MinTimeInScene,
        [Description("Swaying objects")]
        SwayingObjects,
        [Description("Max speed")]
        ZoneMaxSpeed,
        [Description("Speed zone")]
        SpeedZoneName
    }
}
