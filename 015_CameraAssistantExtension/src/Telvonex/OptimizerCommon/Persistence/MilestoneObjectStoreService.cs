/*
 * Stores one object of type T as an XML node in the Milestone options configuration, keyed by a
 * GUID and by a user-private flag. Save serializes the object, parses the result and writes its
 * root element. Load, through TryLoad, reads the node back and deserializes it, or returns a new T
 * when nothing is stored. Reading requires a logged-on application, and optional debug log lines
 * report the object's name and XML size.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using VideoOS.Platform;

// ReSharper disable LocalizableElement

namespace Telvonex.OptimizerCommon.Persistence
{
    [Localizable(false)]
    public class MilestoneObjectStoreService<T> : IObjectStoreService<T>
    {
        private readonly Guid id;
        private readonly bool userPrivate;
        private readonly string name;
        public bool DebugLogging { get; set; } = true;

        public MilestoneObjectStoreService(Guid id, bool userPrivate = false, string name = null)
        {
            this.id          = id;
            this.userPrivate = userPrivate;
            // name is used only in log lines; null or empty falls back to the GUID's string form.
            this.name        = string.IsNullOrEmpty(name) ? id.ToString() : name;
        }

        public virtual bool Exists
        {
            // Exists calls TryLoad, so it throws rather than returning false when the application
            // is logged out.
            get { return TryLoad(out _, out _); }
        }

        public virtual T Load()
        {
            if (TryLoad(out T dataObject, out int size))
            {
                LogDebug($"MilestoneObjectStoreService: Successfully read object " +
                         $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn}, " +
                         $"Size: {size})");
                return dataObject;
            }

            LogDebug($"MilestoneObjectStoreService: Created new data object " +
                     $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn})");

            // The fallback T comes from its public parameterless constructor and is not saved
            // here.
            return (T)Activator.CreateInstance(typeof(T));
        }

        public virtual bool Save(T dataObject)
        {
            var serializer = new DataContractSerializer(typeof(T));
            StringBuilder sb = new StringBuilder();

            using (var writer = XmlWriter.Create(sb))
            {
                serializer.WriteObject(writer, dataObject);
                writer.Flush();

                XmlDocument doc = new XmlDocument();
                // SaveOptionsConfiguration takes an XmlNode, so the text is parsed and only its
                // root element is passed on, leaving out the XML declaration the writer emits.
                doc.LoadXml(sb.ToString());
                XmlNode firstElement = FindFirstElement(doc);
                Configuration.Instance.SaveOptionsConfiguration(id, userPrivate, firstElement);

                LogDebug($"MilestoneObjectStoreService: Successfully wrote object " +
                         $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn}, " +
                         $"Size: {firstElement.OuterXml.Length})");
            }

            return true;
        }

        private bool TryLoad(out T dataObject, out int size)
        {
            // Save has no such guard; only reads are refused while logged out.
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                throw new Exception("Data not available from storage when logged out");
            }

            dataObject = default;
            // Reads use the same id and userPrivate flag as Save, so both address the same stored
            // node.
            XmlNode optionsConfiguration = Configuration.Instance.GetOptionsConfiguration(id, userPrivate);

            if (optionsConfiguration != null)
            {
                var serializer = new DataContractSerializer(typeof(T));

                using (var reader = new XmlNodeReader(optionsConfiguration))
                {
                    dataObject = (T)serializer.ReadObject(reader);

                    if (!(dataObject is null))
                    {
                        // sucessfully loaded the options
                        size = optionsConfiguration.OuterXml.Length;
                        return true;
                    }
                }
            }

            size = 0;
            return false;
        }

        private XmlElement FindFirstElement(XmlNode node)
        {
            if (node is XmlElement)
            {
                // An element passed in is returned as is; a document yields its first element
                // child; anything else throws.
                return (XmlElement)node;
            }

            foreach (var child in node.ChildNodes)
            {
                if (child is XmlElement element && element.NodeType == XmlNodeType.Element)
                {
                    return element;
                }
            }

            throw new Exception("Could not find XML root element");
        }

        private void LogDebug(string text)
        {
            // DebugLogging defaults to true; the stores below turn it off.
            if (DebugLogging)
            {
                Log.Debug(text);
            }
        }
    }
}
