namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Style hint to use by <see cref="ISupportTheme.ApplyTheme"/>. Note that
    /// this not a bitmask enum so no combination of values can be used.
    /// </summary>
    public enum ThemeHint
    {
        /// <summary>
        /// The values are distinct bits, but they must never be combined. A value of 3 has no
        /// meaning.
        /// </summary>
        None = 0,
        Light = 1 << 0,
        Dark = 1 << 1
    }
}
