/*
 * Describes the visual profiles that can go with an outgoing audio action. Profiles from the
 * client manager are wrapped in item models, and an item with no profile, the default entry, is
 * put first. The initial selection and enabled state come from the profiles' paging defaults and
 * are kept as a baseline. HasUserChanges compares the current selection, enabled flag and custom
 * text against that baseline.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    /// <summary>
    /// A null Profile marks the default entry; IsDefault, Text and DisplayName all branch on it.
    /// </summary>
    public class VisualProfileItemModel
    {
        public VisualProfileItemModel(AudioVisualProfile profile = null)
        {
            Profile = profile;
        }

        public AudioVisualProfile Profile { get; }
        public bool IsDefault => Profile == null;
        public bool IsDefaultForPaging => Profile?.IsDefaultForPaging ?? false;
        public bool IsDefaultAndEnabledForPaging => Profile?.IsDefaultAndEnabledForPaging ?? false;
        /// <summary>
        /// Text wraps the localized default in angle brackets and DisplayName wraps it in
        /// parentheses, so the default entry shows differently in each place.
        /// </summary>
        public string Text => IsDefault ? $"<{Properties.Resources.Default}>" : Profile?.Text;
        public string DisplayName => IsDefault ? $"({Properties.Resources.Default})" : Profile.Name;
        public override string ToString() => DisplayName;
    }

    public class VisualProfileVM : ObservableObject
    {
        private readonly VisualProfileItemModel defaultProfile;
        /// <summary>
        /// The baseline is fixed at construction; later profile changes in the manager do not move
        /// it.
        /// </summary>
        private readonly bool defaultIsEnabled;
        private VisualProfileItemModel selectedProfile;
        private string customText;
        private bool isEnabled;

        public VisualProfileVM()
        {
            AvailableProfiles = AudioTargetClientManager.Instance.GetVisualProfiles()
                .Select(ap => new VisualProfileItemModel(ap))
                .ToList();
            // The inserted default entry guarantees a non-empty list, so the First() fallbacks
            // here and in ClearSelectedProfile cannot throw.
            AvailableProfiles.Insert(0, new VisualProfileItemModel());
            // For profiles A and B with B marked default for paging, the list is [(Default), A, B]
            // and the baseline is B; with none marked it is the default entry.
            defaultProfile = AvailableProfiles.FirstOrDefault(p => p.IsDefaultForPaging) ?? AvailableProfiles.First();
            // Enabled by default if any profile is both default and enabled for paging, whichever
            // profile ends up selected.
            defaultIsEnabled = AvailableProfiles.Any(p => p.IsDefaultAndEnabledForPaging);

            SelectedProfile = defaultProfile;
            IsEnabled = defaultIsEnabled;
        }

        /// <summary>
        /// Compares by profile Id, and the default entry's Id is null. With baseline B, picking
        /// (Default) compares null with B's Id and reports a change. Empty custom text counts as no
        /// change.
        /// </summary>
        public bool HasUserChanges =>
             (IsEnabled != defaultIsEnabled ||
             SelectedProfile?.Profile?.Id != defaultProfile?.Profile?.Id ||
             !string.IsNullOrEmpty(CustomText));

        public List<VisualProfileItemModel> AvailableProfiles { get; }
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
        public VisualProfileItemModel SelectedProfile
        {
            get => selectedProfile;
            set => SetProperty(ref selectedProfile, value);
        }
        public string CustomText
        {
            get => customText;
            set => SetProperty(ref customText, value);
        }

        public ICommand ClearSelectedProfile => new RelayCommand(() =>
        {
            try
            {
                // Restores the same selection the constructor chose and clears the text, but
                // leaves IsEnabled alone, so HasUserChanges can still be true afterwards.
                SelectedProfile = AvailableProfiles.FirstOrDefault(p => p.IsDefaultForPaging) ?? AvailableProfiles.First();
                CustomText = null;
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Error clearing selected profile");
            }
        });
        public ICommand ClearCustomText => new RelayCommand(() =>
        {
            try
            {
                CustomText = null;
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Error clearing custom text");
            }
        });
    }
}
