namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Persist a data object of type <see cref="T"/>
    /// </summary>
    public interface IObjectStoreService<T>
    {
        /// <summary>
        /// Checks to see if the object exists in a store.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        ///     Load a data object.
        /// </summary>
        T Load();

        /// <summary>
        ///     Save a data object.
        /// </summary>
        /// <param name="dataObject">
        ///     The object to store.
        /// </param>
        /// <returns>
        ///     <see langword="true"/> if the object was stored, <see langword="false"/> otherwise.
        /// </returns>
        bool Save(T dataObject);
    }
}
