/*
 * Contract for a store of one object: reports whether data exists, loads it, and saves it with a
 * success result.
 */
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    internal interface IObjectStoreService<T>
    {
        bool Exists { get; }
        T Load();
        bool Save(T dataObject);
    }
}
