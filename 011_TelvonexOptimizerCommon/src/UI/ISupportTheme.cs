namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    ///     Define methods to support theme switch.
    /// </summary>
    public interface ISupportTheme
    {
        /// <summary>
        ///     Method to perform theme manipulation.
        /// </summary>
        /// <param name="theme">
        ///     The available theme.
        /// </param>
        void ApplyTheme(Theme theme);
    }
}
