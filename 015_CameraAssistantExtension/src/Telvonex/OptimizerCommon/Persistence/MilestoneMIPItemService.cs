/*
 * Reads an object of type T, stored as DataContract XML in the MIP option properties of one item
 * on one server; saving is not supported. Exists and Load both rely on TryLoad, which fetches
 * PropertiesXml through MIPKindFolder and deserializes it. A missing item, a null result or an
 * argument fault from the service gives false. Load then falls back to a new, default-constructed
 * T.
 */
namespace Telvonex.OptimizerCommon.Persistence
{
    using Telvonex.OptimizerCommon.Tracking;
    using System;
    using System.IO;
    using System.Xml;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using VideoOS.Platform;
    using VideoOS.Platform.ConfigurationItems;
    using VideoOS.ConfigurationApi.ClientService;

    public class MilestoneMIPItemService<T> : IObjectStoreService<T>
    {
        private readonly ServerId serverId;
        private readonly Guid itemId;

        public MilestoneMIPItemService(Guid itemId, ServerId serverId)
        {
            this.itemId = itemId;
            this.serverId = serverId;
        }

        /// <summary>
        /// Every read performs a full fetch and deserialization; nothing is cached.
        /// </summary>
        public virtual bool Exists => this.TryLoad(out T _);

        public virtual T Load()
        {
            // Load config. Return a new instance if config is not found.
            if (!this.TryLoad(out T item))
            {
                // T must have a public parameterless constructor, or Activator throws
                // MissingMethodException.
                return (T)Activator.CreateInstance(typeof(T));
            }

            return item;
        }

        public virtual bool Save(T dataObject)
        {
            // Save not supported for MIP kind
            throw new NotImplementedException();
        }

        private bool TryLoad(out T dataObject)
        {
            dataObject = default(T);
            try
            {
                MIPKindFolder mipKindFolder = new MIPKindFolder(this.serverId);
                MIPOptionProperties mipOptionProperties = mipKindFolder.GetMipOptionProperties(this.itemId);

                if (mipOptionProperties != null)
                {
                    return this.TryDeserializeItem(mipOptionProperties.PropertiesXml, out dataObject);
                }
            }
            catch (FaultException<ArgumentExceptionFault> argumentException)
            {
                // Only argument faults are tracked and swallowed here. Other exceptions, including
                // deserialization errors from TryDeserializeItem, reach the caller.
                Tracker.Instance.TrackError("Argument Error in MilestoneMIPItemService", argumentException, $"ServerID = {this.serverId?.Id}");
            }

            return false;
        }

        private bool TryDeserializeItem(string data, out T dataObject)
        {
            dataObject = default(T);

            using (XmlReader xmlReader = XmlReader.Create(new StringReader(data)))
            {
                DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(T));
                // ReadObject throws on XML that does not match T's data contract, and that
                // exception is not caught in this class.
                dataObject = (T)dataContractSerializer.ReadObject(xmlReader);

                if (dataObject != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
