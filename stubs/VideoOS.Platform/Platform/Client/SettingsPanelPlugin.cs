// Stand-in for the VMS SDK (VideoOS.*): the base of a page a plug-in adds to the Smart Client's settings
// dialog; its properties are kept in the options store. See the README.
using System;
using System.Collections.Generic;
using System.Xml;

namespace VideoOS.Platform.Client
{
    public abstract class SettingsPanelPlugin
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public abstract Guid Id { get; }
        public abstract string Title { get; }

        public abstract void Init();
        public abstract void Close();
        public abstract System.Windows.Controls.UserControl GenerateUserControl();
        public abstract void CloseUserControl();
        public abstract bool TrySaveChanges(out string errorMessage);

        public string GetProperty(string key)
        {
            return properties.TryGetValue(key, out var value) ? value : null;
        }

        public void SetProperty(string key, string value)
        {
            properties[key] = value;
        }

        /// <summary>Stores the properties as options of this panel, private to the user or shared.</summary>
        public void SaveProperties(bool userPrivate)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("properties");
            foreach (var pair in properties)
            {
                var element = doc.CreateElement("property");
                element.SetAttribute("key", pair.Key);
                element.SetAttribute("value", pair.Value);
                root.AppendChild(element);
            }
            doc.AppendChild(root);
            Configuration.Instance.SaveOptionsConfiguration(Id, userPrivate, root);
        }
    }
}
