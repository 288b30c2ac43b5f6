/*
 * Loads the metadata search configuration once at construction and exposes its four option groups
 * for binding. SaveChangeCommand writes the whole configuration back through the configuration
 * service and then records a tracking event that depends on the type of its parameter. In design
 * mode nothing is loaded, so the option properties and SaveChangeCommand stay null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;

namespace CameraAssistantExtension.Metadata.Settings
{
    [Localizable(false)]
    internal class SearchSettingsPaneViewModel : ObservableObject
    {
        private readonly MetadataSearchConfigurationService searchConfigService;
        /// <summary>
        /// Loaded once in the constructor and saved as a whole on every command execution. It is
        /// never reloaded, so later changes made to the store elsewhere are not seen here.
        /// </summary>
        private readonly MetadataSearchConfiguration searchConfiguration;

        /// <summary>
        /// The pane starts expanded.
        /// </summary>
        private bool isExpanded = true;

        
        public SearchSettingsPaneViewModel()
        {
            // Keeps the designer away from the persistence store.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                searchConfigService = new MetadataSearchConfigurationService();
                searchConfiguration = searchConfigService.Load();

                InitSearchAgentEnabledStates();
                SaveChangeCommand = CreateSaveChangeCommand();
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                SetProperty(ref isExpanded, value);
            }
        }

        public ICommand SaveChangeCommand { get; private set; }

        public ForensicSearchOptions ForensicSearchOptions { get; private set; }
        public VehicleSearchOptions VehicleSearchOptions { get; private set; }
        public ContainerSearchOptions ContainerSearchOptions { get; private set; }
        public ZoneSpeedSearchOptions ZoneSpeedSearchOptions { get; private set; }

        /// <summary>
        /// Saving comes before tracking, so a failed Save records no toggle event. The
        /// store-service exception is logged and any other exception goes to the tracker; neither
        /// is rethrown, so the UI keeps its unsaved in-memory state. A null or other parameter only
        /// saves. A toggle whose Name is null is tracked with Name "".
        /// </summary>
        private RelayCommand<object> CreateSaveChangeCommand()
        {
            return new RelayCommand<object>(param =>
            {
                try
                {
                    searchConfigService.Save(searchConfiguration);

                    if (param is ToggleSwitchButton)
                    {
                        Tracker.Instance.TrackEvent("Search Category Toggled", new Dictionary<string, string>
                        {
                            { "Name", ((ToggleSwitchButton)param).Name ?? "" },
                            { "Value", $"{((ToggleSwitchButton)param).IsChecked}" }
                        });
                    }
                    if (param is TelvonexCheckBox)
                    {
                        Tracker.Instance.TrackEvent("Search Feature Toggled", new Dictionary<string, string>
                        {
                            { "Name", ((TelvonexCheckBox)param).Name ?? "" },
                            { "Value", $"{((TelvonexCheckBox)param).IsChecked}" }
                        });
                    }
                }
                catch (MilestoneItemStoreServiceException e)
                {
                    Log.Error("Error when saving change in database.", e);
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            });
        }

        /// <summary>
        /// Must run after searchConfiguration is loaded; it takes the four option groups from it
        /// for the bound properties.
        /// </summary>
        private void InitSearchAgentEnabledStates()
        {
            ForensicSearchOptions = searchConfiguration.ForensicSearchOptions;
            VehicleSearchOptions = searchConfiguration.VehicleSearchOptions;
            ContainerSearchOptions = searchConfiguration.ContainerSearchOptions;
            ZoneSpeedSearchOptions = searchConfiguration.ZoneSpeedSearchOptions;
        }

    }
}
