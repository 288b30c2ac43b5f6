/*
 * Describes the one container-recognition analytics source that the search can query: its metadata
 * event topic and, for each search filter type, the metadata key that is matched. Validation
 * values pass through a converter built from a table keyed "1" to "3". These keys are the same
 * option values that ContainerSearchFilterList offers for validation, so the two places must stay
 * in step.
 */
using Telvonex.OptimizerCommon.Metadata.Data;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.SearchAgents.Container
{
    internal class ContainerAcapList
    {
        [Localizable(false)]
        public static string KeyContainerCode { get { return "ContainerCode"; } }

        [Localizable(false)]
        public static List<AcapDefinition> GetList()
        {
            Dictionary<string, string> validationTranslator = new Dictionary<string, string>
            { 
                { "1", Resources.ContainerValidation1 },
                { "2", Resources.ContainerValidation2 },
                { "3", Resources.ContainerValidation3 }
            };

            ListFilterValueConverter validationFilterValueConverter = new ListFilterValueConverter(validationTranslator);

            return new List<AcapDefinition>
            {
                new AcapDefinition(
                AcapType.Container,
                "tnsaxis:CameraApplicationPlatform/Analysis/Container",
                new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.ContainerCode, KeyContainerCode),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Owner, "Owner"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.OwnerCode, "OwnerCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Size, "Size"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.SizeCode, "SizeCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.CityCountry, "CityCountry"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Validation, "Validation", validationFilterValueConverter)
                })
            };
        }
    }
}
