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
        VaxtorContainer,
        SpeedMonitor
    }
}
