using System;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Administration.MipSdk;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Base of the services that change one site's configuration. The configuration API client is
    /// connected on first use.
    /// </summary>
    public abstract class BaseConfigurationService
    {
        private ConfigApiClient configurationService;

        protected BaseConfigurationService(ServerId serverId)
        {
            ServerId = serverId;
        }

        protected ServerId ServerId { get; }

        /// <summary>
        /// The site whose configuration the service changes.
        /// </summary>
        protected ServerId ServiceSiteId => ServerId;

        /// <summary>
        /// Calls a method of the configuration API in two rounds: with getForm the method's form
        /// comes back (given a form again, it comes back refreshed: the fields the values set so far
        /// open up are added); without it the filled form is run and the result (its State) comes
        /// back. The server answers at once, so the timeout only bounds a call that does not.
        /// </summary>
        protected ConfigurationItem InvokeMethod(ServerId siteId, ConfigurationItem item, string methodId, bool getForm = true, TimeSpan timeout = default)
        {
            if (getForm && item.ItemType == "InvokeInfo")
            {
                return ConfigurationService.ValidateItem(item).ResultItem;
            }

            return ConfigurationService.InvokeMethod(item, methodId);
        }

        /// <summary>
        /// Sets a field of a method's form. A field the form does not list yet (an action's parameter)
        /// is added when addIfMissing is set, for the server to take when the form is run; otherwise
        /// it throws.
        /// </summary>
        protected void SetParameter(ConfigurationItem form, string key, string value, bool addIfMissing = true)
        {
            var property = form.Properties.FirstOrDefault(p => p.Key == key);
            if (property == null)
            {
                if (!addIfMissing)
                {
                    throw new ConfigApiException($"The {form.DisplayName} form has no field {key}");
                }
                property = new Property { Key = key, DisplayName = key };
                form.Properties = form.Properties.Concat(new[] { property }).ToArray();
            }

            property.Value = value;
        }

        /// <summary>
        /// The value of the item's property with the key; empty when it has none.
        /// </summary>
        protected string GetStringValueFromKey(ConfigurationItem item, string key)
        {
            return ConfigApiHelper.GetProperty(item, key)?.Value ?? string.Empty;
        }

        protected ConfigApiClient ConfigurationService
        {
            get
            {
                if (configurationService == null)
                {
                    var client = new ConfigApiClient { ServerAddress = ServerId.ServerHostname, Serverport = ServerId.Serverport };
                    client.Initialize();
                    configurationService = client;
                }

                return configurationService;
            }
        }
    }
}
