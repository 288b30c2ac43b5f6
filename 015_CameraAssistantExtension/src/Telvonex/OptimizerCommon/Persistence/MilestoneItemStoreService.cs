/*
 * Stores one object of type T as XML text in a single property of a Milestone configuration item.
 * It reads and writes through Configuration.Instance. Save serializes the object, reuses the
 * existing item or creates a new one, and writes the item back. Load and Exists both go through
 * TryLoad, then TryLoadItems, then TryDeserializeItem, and Load returns a fresh T when nothing is
 * stored. Errors raised while reading are rethrown as MilestoneItemStoreServiceException with an
 * error code added to the message. Errors raised while saving propagate unchanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;
using VideoOS.ConfigurationApi.ClientService;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    [Localizable(false)]
    public class MilestoneItemStoreService<T> : IObjectStoreService<T>
    {
        /// <summary>
        /// storeId and itemKind are the same for every instance, so the constructor's itemId is the
        /// only value that separates one stored record from another; both GUIDs go into every get,
        /// save and refresh call.
        /// </summary>
        private readonly Guid storeId = new Guid("BCDB976F-038E-47D3-ADE0-59121FAF4FC8");
        private readonly Guid itemKind = new Guid("124390F5-E558-43B8-A3BA-30F276D7053D");
        private readonly Guid itemId;
        private readonly string itemName = "OptimizerItem";
        private readonly string propertyKey = "Data";
        /// <summary>
        /// This default serializer is replaced in the constructor when a resolver is supplied.
        /// </summary>
        private readonly DataContractSerializer serializer = new DataContractSerializer(typeof(T));
        private readonly bool refreshDbOnLoad;

        public MilestoneItemStoreService(Guid itemId, bool refreshDbOnLoad = false)
            : this(itemId, resolver: null, refreshDbOnLoad: refreshDbOnLoad) { }

        public MilestoneItemStoreService(Guid itemId, DataContractResolver resolver)
            : this(itemId, resolver, false) { }

        public MilestoneItemStoreService(Guid itemId, DataContractResolver resolver, bool refreshDbOnLoad)
        {
            this.itemId = itemId;

            if (resolver != null)
            {
                // Besides the resolver, this serializer raises the object graph limit to
                // int.MaxValue and preserves object references, so its XML carries reference ids
                // and differs from what the default serializer writes; data should be read back
                // with the same setting.
                serializer = new DataContractSerializer(typeof(T), null, int.MaxValue, false, true, null, resolver);
            }

            this.refreshDbOnLoad = refreshDbOnLoad;
        }

        public virtual bool Exists
        {
            // Exists runs a full read and deserialization, so a communication or permission
            // failure throws MilestoneItemStoreServiceException instead of returning false.
            get { return TryLoad(out _); }
        }

        public virtual T Load()
        {
            if (TryLoad(out T dataObject))
            {
                return dataObject;
            }

            // Nothing stored or nothing deserialized gives a new T from its public parameterless
            // constructor; this new object is not saved until Save is called.
            return (T)Activator.CreateInstance(typeof(T));
        }

        public virtual bool Save(T dataObject)
        {
            StringBuilder sb = new StringBuilder();

            // Serialization and the server write both happen inside the writer's using block;
            // exceptions here are not wrapped, and the method returns true whenever it gets to the
            // end.
            using (var writer = XmlWriter.Create(sb))
            {
                serializer.WriteObject(writer, dataObject);
                writer.Flush();

                string data = sb.ToString();

                // The existing item is fetched first so that only its Data property is overwritten
                // and anything else on it is kept.
                var item = Configuration.Instance.GetItemConfiguration(storeId, itemKind, itemId);

                if (item is null)
                {
                    // No item yet: a new one is built with an FQID whose kind is itemKind, the
                    // same kind the lookups use.
                    item = new Item(CreateFqid(itemId), itemName);
                }

                item.Properties[propertyKey] = data;

                Configuration.Instance.SaveItemConfiguration(storeId, item);
            }

            return true;
        }

        /// <summary>
        /// Tries to load the item.
        /// </summary>
        /// <param name="dataObject">
        /// The item object.
        /// </param>
        /// <returns>
        /// <c>true</c> if the item exists and was successfully deserialized, <c>false</c> otherwise.
        /// </returns>
        /// <remarks>
        /// Throws <see cref="MilestoneItemStoreServiceException"/> if loading the item fails.
        /// </remarks>
        /// <exception cref="MilestoneItemStoreServiceException"></exception>
        private bool TryLoad(out T dataObject)
        {
            // This outer handler adds only the permission fault and the type load failure; the
            // failures listed in TryLoadItems are already wrapped there, and any other exception,
            // such as one from reading malformed XML, propagates unchanged.
            try
            {
                return TryLoadItems(out dataObject);
            }
            catch (FaultException<UnauthorizedAccessFault> faultError)
            {
                throw new MilestoneItemStoreServiceException("Permissions denied", faultError);
            }
            catch (TypeLoadException typeLoadEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {typeLoadEx.Message} " +
                                                             $"(Error code: {typeLoadEx.HResult})", typeLoadEx);
            }
        }

        private bool TryLoadItems(out T dataObject)
        {
            try
            {
                if (refreshDbOnLoad)
                {
                    // When refreshDbOnLoad is set, the configuration for this kind is refreshed
                    // before the read, so every load costs an extra server round trip.
                    Configuration.Instance.RefreshConfiguration(itemKind);
                }

                Item item = Configuration.Instance.GetItemConfiguration(storeId, itemKind, itemId);
                return TryDeserializeItem(item, out dataObject);
            }
            catch (ServerFaultMIPException serverFaultEx)
            {
                // A FaultException inside gives its fault code name, for example "(Error code: X)"
                // with the code's Name; otherwise the numeric HResult of the outer exception is
                // used.
                string errorCode = serverFaultEx.InnerException is FaultException fe ? $" (Error code: {fe.Code.Name})"
                                                                         : $" (Error code: {serverFaultEx.HResult})";
                throw new MilestoneItemStoreServiceException($"Could not load data: {serverFaultEx.Message}" +
                                                             $"{errorCode}", serverFaultEx);
            }
            catch (CommunicationMIPException comEx)
            {
                string errorCode;

                // The most specific detail wins: an inner socket error gives its SocketError name,
                // such as "(Error code: ConnectionRefused)"; a fault gives its code name; anything
                // else gives the numeric HResult.
                if (comEx.InnerException is SocketException socketException)
                {
                    errorCode = $" (Error code: {socketException.SocketErrorCode})";
                }
                else if (comEx.InnerException is FaultException fe)
                {
                    errorCode = $" (Error code: {fe.Code.Name})";
                }
                else
                {
                    errorCode = $" (Error code: {comEx.HResult})";
                }

                throw new MilestoneItemStoreServiceException($"Could not load data: {comEx.Message}" +
                                                             $"{errorCode}", comEx);
            }
            catch (SocketException socketEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {socketEx.Message}", socketEx);
            }
            catch (MIPException mipEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {mipEx.Message}", mipEx);
            }
            catch (NullReferenceException nullRefEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {nullRefEx.Message} " +
                                                             $"(Error code: {nullRefEx.HResult})", nullRefEx);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {timeoutEx.Message} " +
                                                             $"(Error code: {timeoutEx.HResult})", timeoutEx);
            }
            catch (ObjectDisposedException objectDisposedEx)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {objectDisposedEx.Message} " +
                                                             $"(Error code: {objectDisposedEx.HResult}. " +
                                                             $"Object name: {objectDisposedEx.ObjectName})",
                                                             objectDisposedEx);
            }
            catch (Win32Exception win32Ex)
            {
                throw new MilestoneItemStoreServiceException($"Could not load data: {win32Ex.Message} " +
                                                             $"(Error code: {win32Ex.HResult})", win32Ex);
            }
        }

        private FQID CreateFqid(Guid id)
        {
            // The FQID uses the current server's id, an empty parent id, FolderType.No and
            // itemKind.
            return new FQID(Configuration.Instance.ServerFQID.ServerId, Guid.Empty, id, FolderType.No, itemKind);
        }

        private bool TryDeserializeItem(Item item, out T dataObject)
        {
            dataObject = default;

            // A null item, null properties or a missing Data property all return false with
            // dataObject left at default.
            if (item?.Properties?.ContainsKey(propertyKey) == true)
            {
                string propertyValue = item.Properties[propertyKey];

                using (var reader = XmlReader.Create(new StringReader(propertyValue)))
                {
                    // Errors from ReadObject are not caught in this method.
                    dataObject = (T)serializer.ReadObject(reader);

                    if (!(dataObject is null))
                    {
                        // successfully loaded the item
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
