/*
 * Describes the Secure Entry access control plugin to the VideoOS access control framework: a
 * fixed id, a name and icon taken from resources, and a version read from the executing assembly.
 * GenerateAccessControlSystem returns a new SecureEntryAccessControlSystem on every call.
 * GetCategories supplies the Secure Entry event categories that have no built-in counterpart.
 * Icons, property definitions and property validation stay empty, or always succeed.
 */
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.OptimizerCommon.Properties;
using VideoOS.Platform.AccessControl.Plugin;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using EventServerResources = Telvonex.EventServer.Properties.Resources;
using System;

namespace Telvonex.EventServer.SecureEntry
{
    internal class SecureEntryPlugin : ACPlugin
    {
        /// <summary>
        /// A new Guid is built on each read, but always from the same literal, so the id value
        /// never changes.
        /// </summary>
        public override Guid Id => new Guid("21BC38AC-4AA0-4880-9CA9-86C5DC0E5C45");

        public override string Name => EventServerResources.AccessControlPluginName;

        public override Image Icon => Resources.Optimizer_16x16;

        public override Version Version => Assembly.GetExecutingAssembly().GetName().Version;

        public override string VersionText => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override void Init()
        {
            // Use optional Init() for initialization of all instances of this plugin.
        }

        public override void Close()
        {
            // Use optional Close() for closing of all aspects of this plugin.
        }

        public override ACSystem GenerateAccessControlSystem()
        {
            return new SecureEntryAccessControlSystem();
        }

        public override IEnumerable<ACCategoryInfo> GetCategories()
        {
            try
            {
                // Reading the constants throws FileNotFoundException when the event categories
                // JSON file is not in the Secure Entry data folder. Any other failure is reported
                // to the tracker, and both cases fall through to an empty list.
                var allSeEventCategories = new SecureEntryConstantsService().GetAllEventCategories();
                return AcConfigHelper.GetCustomACCategories(allSeEventCategories);
            }
            catch (FileNotFoundException) { /* If the file isn't found it means we are not supporting this version of TELVONEX Secure Entry, ignore this error here.*/ }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Get Secure Entry Event Categories", e);
            }

            return new List<ACCategoryInfo>();
        }

        public override IEnumerable<ACIconInfo> GetIcons()
        {
            return null;
        }

        public override IEnumerable<ACPropertyDefinition> GetPropertyDefinitions()
        {
            return new List<ACPropertyDefinition>();
        }

        public override ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties)
        {
            return ACPropertyValidationResult.Success;
        }
    }
}
