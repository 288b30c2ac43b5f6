using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// Follows the Smart Client's theme. Each registered resource has the dictionary of the current
    /// theme merged into the application's resources; on ThemeChangedIndication the dictionaries
    /// are swapped and ThemeChanged is raised.
    /// </summary>
    public class ThemeHandler : IThemeHandler
    {
        private static readonly Lazy<ThemeHandler> instance = new Lazy<ThemeHandler>(() => new ThemeHandler());

        private readonly Dictionary<ThemedResource, ResourceDictionary> mergedResources = new Dictionary<ThemedResource, ResourceDictionary>();
        private object themeChangedReceiver;

        private ThemeHandler()
        {
            Theme = ReadTheme();
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        public static ThemeHandler Instance => instance.Value;

        public event EventHandler ThemeChanged;

        public ThemeHint Theme { get; private set; }

        /// <summary>
        /// Registering a resource twice merges it once.
        /// </summary>
        public void RegisterThemedResource(ThemedResource resource)
        {
            if (mergedResources.ContainsKey(resource))
            {
                return;
            }

            mergedResources[resource] = null;
            Merge(resource);
        }

        public void UnregisterThemedResource(ThemedResource resource)
        {
            if (mergedResources.TryGetValue(resource, out var dictionary))
            {
                mergedResources.Remove(resource);
                Application.Current?.Resources.MergedDictionaries.Remove(dictionary);
            }
        }

        private static ThemeHint ReadTheme()
        {
            return ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? ThemeHint.Dark : ThemeHint.Light;
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                Theme = ReadTheme();
                foreach (var resource in mergedResources.Keys.ToList())
                {
                    Merge(resource);
                }
                ThemeChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            return null;
        }

        /// <summary>
        /// Replaces the resource's dictionary by the one of the current theme. Without a WPF
        /// application (a WinForms host) there is nothing to merge into.
        /// </summary>
        private void Merge(ThemedResource resource)
        {
            var application = Application.Current;
            if (application == null)
            {
                return;
            }

            var dictionaries = application.Resources.MergedDictionaries;
            if (mergedResources[resource] != null)
            {
                dictionaries.Remove(mergedResources[resource]);
            }

            var dictionary = new ResourceDictionary { Source = resource.GetSource(Theme) };
            dictionaries.Add(dictionary);
            mergedResources[resource] = dictionary;
        }
    }
}
