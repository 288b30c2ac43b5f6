// Stand-in for the network cameras and speakers of the site: the feature groups of a device's on-screen controls
// (the JSON-RPC onscreencontrols.cgi that DeviceApis serves): finding groups, and the locale's "postinst" group where
// the device keeps the features added to it. See the README.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.Camera
{
    public static class OnScreenControlGroups
    {
        /// <summary>Every group under the group, depth first.</summary>
        public static IEnumerable<JObject> Groups(JToken group)
        {
            foreach (var child in (group?["featureGroups"] as JArray ?? new JArray()).OfType<JObject>())
            {
                yield return child;
                foreach (var grandChild in Groups(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>The locale's "postinst" group; made (with the locale's root) when create is set, else null when missing.</summary>
        public static JObject PostInstalled(JObject features, string locale, bool create)
        {
            if (!(features[locale] is JObject root))
            {
                if (!create)
                {
                    return null;
                }
                features[locale] = root = NewGroup("root");
            }
            if (!(root["featureGroups"] is JArray children))
            {
                root["featureGroups"] = children = new JArray();
            }
            var postinst = children.OfType<JObject>().FirstOrDefault(g => (string)g["name"] == "postinst");
            if (postinst == null && create)
            {
                postinst = NewGroup("postinst");
                children.Add(postinst);
            }
            return postinst;
        }

        private static JObject NewGroup(string name)
        {
            return new JObject { ["name"] = name, ["niceName"] = name, ["status"] = "enabled", ["features"] = new JArray(), ["featureGroups"] = new JArray() };
        }
    }
}
