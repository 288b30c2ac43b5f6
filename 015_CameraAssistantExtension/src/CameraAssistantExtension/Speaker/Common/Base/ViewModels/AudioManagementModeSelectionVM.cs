/*
 * View models for the mode picker. Each AudioManagementModeVM carries one mode with its display
 * text, an optional guide section and an IsSelected flag that raises change notifications.
 * AudioManagementModeSelectionVM builds a fixed list of Pro, Edge and Legacy options and marks the
 * requested one as selected. It listens to every option so that a newly selected one raises a
 * SelectedMode change, and SelectedMode itself is recomputed from the list on every read.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace CameraAssistantExtension.Speaker.Common.Base.ViewModels
{
    internal class AudioManagementModeVM : ObservableObject
    {
        private bool isSelected;

        public AudioManagementModeVM(AudioManagementMode mode, string title, string description, string manualLink = null)
        {
            Mode = mode;
            Title = title;
            Description = description;
            ManualLink = manualLink;
        }

        public bool IsSelected
        {
            get => isSelected;
            // SetProperty raises PropertyChanged named IsSelected only when the value actually
            // changes, which is what the parent's listener keys on.
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Specifies the mode
        /// </summary>
        public AudioManagementMode Mode { get; }

        /// <summary>
        /// Specifies the title of mode
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Specifies the description of mode
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Specifies the manual link of mode
        /// </summary>
        public string ManualLink { get; }

        /// <summary>
        /// The expression body creates a new command on every read. Failures to resolve or launch
        /// the guide URL are reported instead of thrown. Legacy passes no section, so ManualLink is
        /// null for it.
        /// </summary>
        public ICommand OpenManualCommand => new RelayCommand(() =>
        {
            try
            {
                Process.Start(OptimizerUserGuide.GetOnlineGuideUrl(ManualLink));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Open Manual Failed");
            }
        });
    }

    internal class AudioManagementModeSelectionVM : ObservableObject
    {
        /// <summary>
        /// Defaults to Legacy, the same default the window uses.
        /// </summary>
        public AudioManagementModeSelectionVM() : this(AudioManagementMode.Legacy)
        {

        }

        public AudioManagementModeSelectionVM(AudioManagementMode selectedAudioManagementMode)
        {
            Modes = new List<AudioManagementModeVM>() {
                new AudioManagementModeVM(AudioManagementMode.Pro,
                                          Resources.AudioManagementModePro,
                                          Resources.SpeakerModeSelectionDescriptionPro,
                                          OptimizerUserGuide.SectionAudioManagerProMode),

                new AudioManagementModeVM(AudioManagementMode.Edge,
                                          Resources.AudioManagementModeEdge,
                                          Resources.SpeakerModeSelectionDescriptionEdge,
                                          OptimizerUserGuide.SectionAudioManagerEdgeMode),

                new AudioManagementModeVM(AudioManagementMode.Legacy,
                                          Resources.AudioManagementModeLegacy,
                                          Resources.SpeakerModeSelectionDescriptionLegacy),
            };

            // A mode not in the list leaves every option unselected, and SelectedMode then returns
            // null.
            AudioManagementModeVM modeToSelect = Modes.FirstOrDefault(m => m.Mode == selectedAudioManagementMode);
            if (modeToSelect != null)
            {
                modeToSelect.IsSelected = true;
                OnPropertyChanged("SelectedMode");
            }

            // Only transitions to true raise the notification. The list never clears the other
            // options itself, so if several are selected SelectedMode yields the first in list
            // order, e.g. Edge over Legacy.
            Modes.ForEach(option => option.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName.Equals("IsSelected"))
                {
                    if (option.IsSelected)
                    {
                        OnPropertyChanged("SelectedMode");
                    }
                }
            });
        }

        public List<AudioManagementModeVM> Modes { get; }

        public AudioManagementModeVM SelectedMode => Modes.FirstOrDefault(m => m.IsSelected == true);
    }
}
