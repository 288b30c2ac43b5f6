/*
 * Keeps one options object of type T in the VMS options configuration, addressed by a store id and
 * a per-user flag. The Options getter loads it lazily through TryLoad and falls back to a fresh
 * default instance. Save serializes the cached object to XML and writes back its root element.
 * Both Options and Exists cache whatever TryLoad reads, so stored data is read at most once per
 * successful load and later outside changes are not picked up.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// It appears that the .NET serializer has a very hard time with base classes and inheritance, so in those cases it
    /// is suggested to write code that resembles this. This solution can be C&Ped for each configuration class we need to support it for.
    /// </summary>
    public class MilestoneUserOptionsStore<T> where T : class
    {
        private readonly Guid storeId;
        private readonly bool userPrivate;
        private T options;

        public MilestoneUserOptionsStore(Guid storeId, bool userPrivate)
        {
            this.storeId = storeId;
            this.userPrivate = userPrivate;
        }

        public virtual T Options
        {
            get
            {
                // A default instance created here stays only in memory until Save is called.
                if (options == null && !TryLoad())
                {
                    options = (T) Activator.CreateInstance(typeof(T));
                }

                return options;
            }
        }

        /// <summary>
        /// Checking Exists can itself load and cache the stored options.
        /// </summary>
        public bool Exists => options != null || TryLoad();

        public void Save()
        {
            // Nothing has been read or created yet, so there is nothing to write.
            if (options == null)
            {
                return;
            }

            StringWriter stringWriter = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stringWriter, options);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(stringWriter.ToString());
            // The serializer output starts with an XML declaration, so the first element node is
            // the options root, not the first child node.
            XmlNode elementNode = doc.ChildNodes.Cast<XmlNode>()
                .FirstOrDefault(node => node.NodeType == XmlNodeType.Element);
            if (elementNode == null)
            {
                throw new InvalidOperationException("No element node found");
            }

            VideoOS.Platform.Configuration.Instance.SaveOptionsConfiguration(storeId, userPrivate, elementNode);
        }

        private bool TryLoad()
        {
            XmlNode config = VideoOS.Platform.Configuration.Instance.GetOptionsConfiguration(storeId, userPrivate);
            // A missing or empty stored node counts as nothing stored and leaves options
            // unchanged.
            if (!string.IsNullOrEmpty(config?.OuterXml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                StringReader stringReader = new StringReader(config.OuterXml);
                XmlReaderSettings readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null
                };
                using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
                {
                    options = (T) serializer.Deserialize(xmlReader);
                }
                return options != null;
            }

            return false;
        }
    }
}
