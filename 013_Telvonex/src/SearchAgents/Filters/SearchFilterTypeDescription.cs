/*
 * Gives the localized display name of a search filter type, optionally followed by a unit.
 * AsDisplayString asks GetText for the name. GetText maps each known type to a resource string and
 * falls back to the enum member name.
 */
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Filters
{
    public static class SearchFilterTypeDescription
    {
        /// <summary>
        /// The filter's name as shown, with the unit in brackets when one is given, e.g. "Speed
        /// (km/h)".
        /// </summary>
        public static string AsDisplayString(SearchFilterType type, string unit = null)
        {
            string text = GetText(type);
            // A null or empty unit leaves the name bare. Any other unit is appended in brackets
            // after a space.
            return string.IsNullOrEmpty(unit) ? text : text + " (" + unit + ")";
        }

        private static string GetText(SearchFilterType type)
        {
            // A type without a case here is shown by its enum member name and is not translated,
            // so a new filter type needs its own case and resource to be localized.
            switch (type)
            {
                case SearchFilterType.LicensePlate: return Resources.SearchFilterTypeLicensePlate;
                case SearchFilterType.Country: return Resources.SearchFilterTypeCountry;
                case SearchFilterType.Brand: return Resources.SearchFilterTypeBrand;
                case SearchFilterType.Model: return Resources.SearchFilterTypeModel;
                case SearchFilterType.Direction: return Resources.SearchFilterTypeDirection;
                case SearchFilterType.VehicleType: return Resources.SearchFilterTypeVehicleType;
                case SearchFilterType.ContainerCode: return Resources.SearchFilterTypeContainerCode;
                case SearchFilterType.Owner: return Resources.SearchFilterTypeOwner;
                case SearchFilterType.OwnerCode: return Resources.SearchFilterTypeOwnerCode;
                case SearchFilterType.Size: return Resources.SearchFilterTypeSize;
                case SearchFilterType.SizeCode: return Resources.SearchFilterTypeSizeCode;
                case SearchFilterType.CityCountry: return Resources.SearchFilterTypeCityCountry;
                case SearchFilterType.Validation: return Resources.SearchFilterTypeValidation;
                case SearchFilterType.RegionOfOrigin: return Resources.SearchFilterTypeRegionOfOrigin;
                // Color and VehicleColor share one text, so both read the same wherever filter
                // names are shown.
                case SearchFilterType.Color:
                case SearchFilterType.VehicleColor: return Resources.SearchFilterTypeVehicleColor;
                case SearchFilterType.ClothingColorUpper: return Resources.SearchFilterTypeClothingColorUpper;
                case SearchFilterType.ClothingColorLower: return Resources.SearchFilterTypeClothingColorLower;
                case SearchFilterType.ObjectType: return Resources.SearchFilterTypeObjectType;
                case SearchFilterType.Region: return Resources.SearchFilterTypeRegion;
                case SearchFilterType.Speed: return Resources.SearchFilterTypeSpeed;
                case SearchFilterType.TimeOfDay: return Resources.SearchFilterTypeTimeOfDay;
                case SearchFilterType.MinTimeInScene: return Resources.SearchFilterTypeMinTimeInScene;
                case SearchFilterType.SwayingObjects: return Resources.SearchFilterTypeSwayingObjects;
                // ZoneMaxSpeed uses the max speed resource, whose name differs from the type's.
                case SearchFilterType.ZoneMaxSpeed: return Resources.SearchFilterTypeMaxSpeed;
                case SearchFilterType.SpeedZoneName: return Resources.SearchFilterTypeSpeedZoneName;
                // Any unmatched value, including one cast from an undefined number, is shown as
                // ToString gives it.
                default: return type.ToString();
            }
        }
    }
}
