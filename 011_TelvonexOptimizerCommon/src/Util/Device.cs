/*
 * Describes a device with its connection data and folder data. A partly filled instance can be
 * completed later through a supplied callback. RequestDeviceDetailsAsync runs that callback once
 * under a lock, copies every field from the returned Device, and marks this instance complete.
 * Equality and hashing use Id alone, so two instances with the same Id are equal whatever their
 * other fields. The Address string is built on first use from scheme, host and port, then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class Device: IEquatable<Device>
    {
        #region Fields
        private string address;
        /// <summary>
        /// Serializes completion, so concurrent detail requests run the callback only once.
        /// </summary>
        private object deviceDetailsLock = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// With isComplete false and a callback, the instance waits to be filled by
        /// RequestDeviceDetailsAsync. A null securityOptions makes IsHttps true.
        /// </summary>
        public Device(
            string name,
            string id,
            DeviceType deviceType,
            string host,
            string recordingServerHost,
            string model,
            string firmwareVersion,
            string serialNumber,
            string userName,
            string password,
            int httpPort,
            int httpsPort,
            Folder parentFolder,
            List<FolderData> relatedFolders,
            SecurityOptions? securityOptions,
            object userData = null,
            DeviceDetailsEventHandler detailsRequestCallback = null,
            bool isComplete = false,
            FQID cameraFqid = null)
        {
            Name = name;
            Id = id;
            DeviceType = deviceType;
            Host = host;
            RecordingServerHost = recordingServerHost;
            Model = model;
            FirmwareVersion = firmwareVersion;
            SerialNumber = serialNumber;
            UserName = userName;
            Password = password;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            ParentFolder = parentFolder;
            RelatedFolders = relatedFolders;
            SecurityOptions = securityOptions;
            UserData = userData;
            IsComplete = isComplete;
            DetailsRequestCallback = detailsRequestCallback;
            CameraFqid = cameraFqid;
        }
        #endregion

        #region Properties
        public string Id { get; private set; }
        public string Name { get; private set; }
        public DeviceType DeviceType { get; private set; }
        public string Model { get; private set; }
        public string Host { get; private set; }
        public string RecordingServerHost { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string SerialNumber { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int HttpPort { get; private set; }
        public int HttpsPort { get; private set; }
        public SecurityOptions? SecurityOptions { get; private set; }
        public object UserData { get; private set; }
        public Folder ParentFolder { get; private set; }
        public List<FolderData> RelatedFolders { get; private set; }
        public DeviceDetailsEventHandler DetailsRequestCallback { get; private set; }
        /// <summary>
        /// Built on first read and cached in the field; an empty cache is rebuilt on the next read.
        /// After completion the field holds the returned device's address.
        /// </summary>
        public string Address
        {
            get
            {
                if (string.IsNullOrEmpty(address))
                {
                    address = CreateAddress();
                }

                return address;
            }
        }
        /// <summary>
        /// Null options default to HTTPS. Otherwise HTTPS is used only when the ForceHttps flag is
        /// set, so options without that flag give plain HTTP on HttpPort.
        /// </summary>
        public bool IsHttps => SecurityOptions != null ? SecurityOptions.Value.HasFlag(OptimizerCommon.Util.SecurityOptions.ForceHttps) : true;
        public FQID CameraFqid { get; private set; }
        public bool IsComplete { get; private set; }
        #endregion

        #region IEquatable<Device> implementation
        /// <summary>
        /// The same reference, including both null, is equal; exactly one null is not equal; in
        /// every other case Id decides.
        /// </summary>
        public static bool operator ==(Device d1, Device d2)
        {
            if (ReferenceEquals(d1, d2))
            {
                return true;
            }
            else if (d1 is null || d2 is null)
            {
                return false;
            }
            else
            {
                return d1.Equals(d2);
            }
        }

        public static bool operator !=(Device d1, Device d2)
        {
            return !(d1 == d2);
        }

        /// <summary>
        /// A null argument compares this Id with null, so the result is false unless this Id is
        /// also null.
        /// </summary>
        public bool Equals(Device device)
        {
            return this.Id == device?.Id;
        }

        public override bool Equals(Object obj)
        {
            return (obj is Device) && Equals((Device)obj);
        }

        /// <summary>
        /// Uses only Id, which keeps it consistent with Equals; a null Id adds 0 to the constant.
        /// </summary>
        public override int GetHashCode()
        {
            return 1877310944 + EqualityComparer<string>.Default.GetHashCode(Id);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns at once if the instance is already complete. Otherwise it throws before any task
        /// starts when no callback is set, and runs the callback on the thread pool when one is.
        /// IsComplete is checked again inside the lock because another call may have finished while
        /// this one waited.
        /// </summary>
        public Task RequestDeviceDetailsAsync()
        {
            if (IsComplete)
            {
                return Task.FromResult(true);
            }

            if (DetailsRequestCallback == null)
            {
                throw new Exception("No device details handler set for this device");
            }

            return Task.Run(() => 
            {
                lock (deviceDetailsLock)
                {
                    if (IsComplete)
                    {
                        return;
                    }
                    
                    // The callback receives this instance and must return a Device with full
                    // details. Every field below is copied from that Device, including its
                    // computed address.
                    Device device = DetailsRequestCallback.Invoke(this, EventArgs.Empty);

                    IsComplete = true;
                    Name = device.Name;
                    DeviceType = device.DeviceType;
                    Model = device.Model;
                    Host = device.Host;
                    RecordingServerHost = device.RecordingServerHost;
                    FirmwareVersion = device.FirmwareVersion;
                    SerialNumber = device.SerialNumber;
                    UserName = device.UserName;
                    Password = device.Password;
                    HttpPort = device.HttpPort;
                    HttpsPort = device.HttpsPort;
                    SecurityOptions = device.SecurityOptions;
                    UserData = device.UserData;
                    ParentFolder = device.ParentFolder;
                    RelatedFolders = device.RelatedFolders;
                    CameraFqid = device.CameraFqid;
                    address = device.Address;
                }
            });
        }
        #endregion

        #region Private methods
        private string CreateAddress()
        {
            var uriBuilder = new UriBuilder()
            {
                Scheme = IsHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp,
                Host = Host,
                Port = IsHttps ? HttpsPort : HttpPort
            };

            return uriBuilder.ToString();
        }
        #endregion
    }
}
