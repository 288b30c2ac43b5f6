/*
 * Lists the license plate ACAPs that the vehicle search reads. Each is given as an ACAP type, its
 * event topic, and the metadata key for every filter type it can answer. FilterService looks these
 * definitions up by filter type, and the ACAP type decides which data source's text a selected
 * option gives. A new list is built on every call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// The license plate ACAPs whose events the vehicle search reads: each event topic with the
    /// metadata key of every filter the ACAP can answer.
    /// </summary>
    internal class LpvAcapList
    {
        /// <summary>
        /// Localizable(false) marks the topic and key strings in this method as not for
        /// translation.
        /// </summary>
        [Localizable(false)]
        public static List<AcapDefinition> GetList()
        {
            // Both Cammra ACAP types answer the same filters with the same keys, so this one list
            // serves both definitions.
            var cammraFilters = new List<IAcapFilterDefinition>
            {
                new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text"),
                new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                new ExtendedAcapFilterDefinition(SearchFilterType.RegionOfOrigin, "region"),
                new ExtendedAcapFilterDefinition(SearchFilterType.VehicleType, "vehicle_type"),
                new ExtendedAcapFilterDefinition(SearchFilterType.Color, "color"),
                new ExtendedAcapFilterDefinition(SearchFilterType.Brand, "brand"),
                new ExtendedAcapFilterDefinition(SearchFilterType.Model, "model"),
                new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction")
            };

            // Vaxtor writes the direction as "closer" or "away".
            var vaxtorDirections = new ListFilterValueConverter(new Dictionary<string, string>
            {
                { "closer", Resources.VaxtorDirectionCloser },
                { "away", Resources.VaxtorDirectionAway }
            });

            // Keys differ per ACAP: Alpv and Vaxtor call the plate "plate", while FfGroup and the
            // Cammra ACAPs call it "text". Alpv, FfGroup and Vaxtor lack keys for brand, model,
            // color and vehicle type, so IsAcapCompatible gives false for them when the filters
            // include any of these. Only Vaxtor's direction has a converter; the other definitions
            // keep the default null.
            return new List<AcapDefinition>
            {
                new AcapDefinition(AcapType.Alpv, "tnsaxis:CameraApplicationPlatform/ALPV.AllPlates", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "plate"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction")
                }),
                new AcapDefinition(AcapType.FfGroup, "tnsaxis:CameraApplicationPlatform/FFGroup/LPR", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.RegionOfOrigin, "region"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction")
                }),
                new AcapDefinition(AcapType.FfGroupCammra, "tnsaxis:CameraApplicationPlatform/FFGroup/Cammra", cammraFilters),
                new AcapDefinition(AcapType.FfGroupCammraAi, "tnsaxis:CameraApplicationPlatform/LPR.CammraAI", cammraFilters),
                new AcapDefinition(AcapType.Vaxtor, "tnsaxis:CameraApplicationPlatform/Vaxtor/LPR", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "plate"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction", vaxtorDirections)
                })
            };
        }
    }
}
