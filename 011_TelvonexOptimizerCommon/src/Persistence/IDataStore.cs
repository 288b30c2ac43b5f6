namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Persistance for data stores that stores datatypes of <see cref="List{string}"/> and <see cref="string"/>
    /// </summary>
    public interface IDataStore<T>
    {
        /// <summary>
        ///     Load the data
        /// </summary>
        T Load();

        /// <summary>
        ///     Save the data
        /// </summary>
        void Save(T data);
    }
}
