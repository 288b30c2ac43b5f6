namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    /// <summary>
    /// Unknown is 0, so ACAP types that are not recognised fall back to it.
    /// </summary>
    public enum AcapType
    {
        Unknown,
        Alpv,
        FfGroup,
        FfGroupCammra,
        FfGroupCammraAi,
        Vaxtor,
        Container,
        ZoneSpeed,
        /// <summary>
        /// Not an ACAP: asks for filter values as the list filter holds them.
        /// </summary>
        ListValue
    }
}
