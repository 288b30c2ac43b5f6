/*
 * Explicit values keep each mode's number fixed if the members are reordered; Edge is zero.
 */
namespace Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig
{
    public enum AudioManagementMode
    {
        Edge = 0,
        Legacy = 1,
        Pro = 2
    }
}
