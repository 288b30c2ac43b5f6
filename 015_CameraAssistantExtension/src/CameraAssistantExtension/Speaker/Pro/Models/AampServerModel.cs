/*
 * Builds a read-only snapshot of an AAMP server from its hardware configuration item. The id, user
 * name and address come from the item's properties, and the public key comes from the first group
 * of its driver settings. The constructor rejects null or non-hardware items, and it throws if the
 * id isn't a GUID or the address isn't an absolute URI.
 */
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.Speaker.Pro.Models
{
	internal class AampServerModel
	{
		public AampServerModel(ConfigurationItem aampServerHardware)
		{
			if (aampServerHardware == null || aampServerHardware.ItemType != "Hardware")
			{
				throw new ArgumentException("Configuration item must be a non-null hardware item.", nameof(aampServerHardware));
			}
			Id = Guid.Parse(ConfigApiHelper.GetProperty(aampServerHardware, "Id").Value);
			Name = aampServerHardware.DisplayName;
			Username = ConfigApiHelper.GetProperty(aampServerHardware, "UserName").Value;
			ConnectionAddress = new Uri(ConfigApiHelper.GetProperty(aampServerHardware, "Address").Value);

			var configApiUtilityService = new ConfigApiUtilityService();
			var driverSettingsItem = configApiUtilityService.GetDriverSettingsForHardware(aampServerHardware);
			var groupItem = driverSettingsItem.Children.First();
			// Takes the first property whose key contains PublicKey; First throws if the group has
			// none.
			var publicKeyProperty = groupItem.Properties.First(p => p.Key.Contains("PublicKey"));
			PublicKey = publicKeyProperty.Value;
		}

		public Guid Id { get; }
		public string Name { get; }
		public string Username { get; }
		public Uri ConnectionAddress { get; }
		public string PublicKey { get; }
	}
}
