/*
 * In-memory object store. Load returns the held object and creates a default instance on first
 * use; Save replaces that object and always reports success.
 */
namespace Telvonex.OptimizerCommon.Persistence
{
    public class MemoryObjectStoreService<T> : IObjectStoreService<T>
    {
        private T dataObject;

        public bool Exists => dataObject != null;

        public T Load()
        {
            if (dataObject == null)
            {
                dataObject = (T) System.Activator.CreateInstance(typeof(T));
            }

            return dataObject;
        }

        public bool Save(T dataObject)
        {
            this.dataObject = dataObject;
            return true;
        }
    }
}
