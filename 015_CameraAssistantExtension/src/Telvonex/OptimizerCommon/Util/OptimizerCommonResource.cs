/*
 * Finds the one manifest resource in this assembly whose name contains the given text, and serves
 * images from it through a ResourceManager. Zero or several matches throw, and the exception
 * message lists every resource name. The ".resources" suffix is removed because ResourceManager
 * expects the base name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Embedded resource helper
    /// </summary>
    [Localizable(false)]
    internal class OptimizerCommonResource
    {
        private readonly ResourceManager resourceManager;

        public OptimizerCommonResource(string relativeResourceName)
        {
            var resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            var matchedResourceNames = resourceNames.Where(r => r.Contains(relativeResourceName));

            if (matchedResourceNames.Count() != 1)
            {
                throw new Exception($"Cannot find (exact) resource using \"{relativeResourceName}\" from available resources:\n{string.Join("\n", Assembly.GetExecutingAssembly().GetManifestResourceNames())}");
            }

            var resourceName = matchedResourceNames.First().Replace(".resources", string.Empty);

            resourceManager = new ResourceManager(resourceName, typeof(OptimizerCommonResource).Assembly);
        }

        public Image GetImage(string name)
        {
            // The object stored under the name is cast to Image.
            return (Image)resourceManager.GetObject(name);
        }
    }
}
