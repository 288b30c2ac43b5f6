/*
 * A view model for a searchable speaker picker that shows audio targets sorted by name, grouped by
 * IsStandalone and filtered by a search text. PopulateList builds the collection view. Changing
 * Search re-runs the filter, and ClearSearchCommand resets the search to empty.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace CameraAssistantExtension.Speaker.Client.VM
{
    internal class SidePanelAdvancedPickerVM : ObservableObject
    {
        private ICollectionView audioTargetsView;
        private readonly List<IAudioTarget> allAudioTargets = new List<IAudioTarget>();
        private string search = string.Empty;

        public List<IAudioTarget> AudioTargets { get; private set; } = new List<IAudioTarget>();

        public SidePanelAdvancedPickerVM()
        {
            ClearSearchCommand = new RelayCommand(() =>
            {
                try
                {
                    Search = string.Empty;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Clear speaker search bar");
                }
            });
        }

        public IAudioTarget SelectedAudioTarget { get; set; }

        public ICollectionView AudioTargetsView
        {
            get => audioTargetsView;

            private set
            {
                // Null is ignored, so the view can only be replaced, never cleared.
                if (value != null)
                {
                    SetProperty(ref audioTargetsView, value);
                }
            }
        }

        public string Search
        {
            get => search;
            set
            {
                SetProperty(ref search, value);
                // Refreshing the view requires PopulateList to have run first, because the view is
                // only created there.
                AudioTargetsView.Refresh();
            }
        }

        public ICommand ClearSearchCommand { get; }

        public void PopulateList(IEnumerable<IAudioTarget> audioTargets)
        {
            // allAudioTargets collects the targets from every call, while the view is rebuilt only
            // from the current call's targets.
            allAudioTargets.AddRange(audioTargets);
            InitAudioTargetsView(audioTargets.ToList());
        }

        private void InitAudioTargetsView(List<IAudioTarget> audioTargets)
        {
            this.AudioTargets = audioTargets;
            CollectionViewSource collectionViewSource = new CollectionViewSource { Source = AudioTargets };
            collectionViewSource.SortDescriptions.Add(new SortDescription { PropertyName = "Name", Direction = ListSortDirection.Ascending });
            collectionViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("IsStandalone"));
            collectionViewSource.View.Filter = new Predicate<object>((o) => Filter(o as IAudioTarget));

            AudioTargetsView = collectionViewSource.View;
        }

        private bool Filter(IAudioTarget audioTarget)
        {
            // Case-insensitive substring match; for example, "lob" matches "Lobby Speaker", and an
            // empty search shows every target.
            return string.IsNullOrEmpty(Search) || audioTarget.Name.ToLowerInvariant().Contains(Search.ToLowerInvariant());
        }
    }
}
