/*
 * Shows the audio clip files found in an audio group's media folder alongside the clips that its
 * speakers report, and lets the user upload local clips or remove clips from the speakers.
 * PopulateMediaListAsync reads the folder, asks the AudioGroupController for the speaker clips,
 * rebuilds the shared allClipsInList and matches entries by name to set each entry's state. Button
 * clicks and context menu items mark an entry as processing, record it in
 * mediaClipsCurrentlyProcessing and pass an upload or remove delegate to ManageMediaClips. When
 * that work ends, a continuation on the UI thread clears the mark and repopulates the list. The
 * folder fallback and the speaker availability checks read audioConfiguration, so
 * SetAudioConfiguration must run before those paths are reached.
 */
namespace CameraAssistantExtension.Speaker.Common.MediaList;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VideoOS.Platform;

public partial class MediaListUserControl : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Backing collection for the ListBox. A plain List raises no change events, so changes are
    /// followed by RefreshListBox. Folder entries are added first, and entries found only on
    /// speakers are appended after matching.
    /// </summary>
    private System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> allClipsInList = new System.Collections.Generic.List <CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>();
    /// <summary>
    /// Supplies the master folder used when the group has none, and the FolderToAudioGroupMap read
    /// by the speaker availability checks. It is set only through SetAudioConfiguration.
    /// </summary>
    private Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.AudioConfiguration audioConfiguration;
    /// <summary>
    /// The group and controller are kept from the last PopulateMediaListAsync call. Later clicks
    /// and the continuation in ManageMediaClips reuse them.
    /// </summary>
    private Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.AudioGroup audioGroup;
    private CameraAssistantExtension.Speaker.Common.AudioGroupController audioGroupController;
    /// <summary>
    /// Entries with an upload or removal in flight. An entry is added before its work starts and
    /// removed in the continuation before repopulating, so a reload started meanwhile can restore
    /// its Processing flag.
    /// </summary>
    private System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> mediaClipsCurrentlyProcessing = new System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>();
    
    public MediaListUserControl()
    {
        this.InitializeComponent();
        // The same list instance stays bound for the control's lifetime; RefreshListBox only
        // rebinds it.
        this.mediaListBox.ItemsSource = this.allClipsInList;
    }
    
    /// <summary>
    /// Returns true only when both the folder and the speakers were read and the list was rebuilt.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> PopulateMediaListAsync(CameraAssistantExtension.Speaker.Common.AudioGroupController audioGroupControllerIn, Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.AudioGroup audioGroupIn)
    {
        try
        {
            // Group and controller are stored before anything can fail, so they stay updated even
            // when this call returns false.
            this.audioGroup = audioGroupIn;
            this.audioGroupController = audioGroupControllerIn;
            // A null result means an exception was already tracked. Returning here leaves the
            // current list untouched.
            System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip> mediaInDirectory = this.GetMediaItemsInDirectory();
            if ((mediaInDirectory == null))
            {
                return false;
            }
            Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip[] mediaOnDevice = await this.GetMediaItemsOnDeviceAsync(audioGroupControllerIn);
            // Null means the speakers could not be listed. The list is left as it was.
            if ((mediaOnDevice == null))
            {
                return false;
            }
            // The list is cleared only after both sources were read successfully, so a failed read
            // never empties it.
            this.allClipsInList.Clear();
            mediaInDirectory.ForEach(new System.Action<CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip>((CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip localMedia) =>
            {
                // Every folder file starts as Local. CheckClipsAgainstSpeaker later promotes
                // matches to Uploaded.
                CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem = new CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem()
                {
                    Name = localMedia.Name,
                    Data = localMedia,
                    ClipState = CameraAssistantExtension.Speaker.Common.MediaList.State.Local
                };
                // Restores the in-flight mark across a rebuild. The item is a new instance, so
                // whether it counts as contained depends on how MediaClipItem defines equality.
                if (this.mediaClipsCurrentlyProcessing.Contains(mediaClipItem))
                {
                    mediaClipItem.Processing = true;
                }
                this.allClipsInList.Add(mediaClipItem);
            }));
            // Matching must run after all folder entries exist and before the rebind, so that the
            // ListBox shows final states.
            this.CheckClipsAgainstSpeaker(mediaOnDevice);
            this.RefreshListBox();
            return true;
        }
        catch (System.Exception ex)
        {
            // Any failure is tracked and reported to the caller as false.
            Tracker.Instance.TrackException(ex);
            return false;
        }
    }
    
    public void SetAudioConfiguration(Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.AudioConfiguration audioConfiguration)
    {
        this.audioConfiguration = audioConfiguration;
    }
    
    private void AddIconToMediaClip(System.Windows.Controls.Button button, System.Windows.Media.Imaging.BitmapImage bitmapImage)
    {
        // The same bitmap is used twice: as the button's background brush and as a 20 by 20 image
        // filling the button content.
        System.Windows.Controls.Image image = new System.Windows.Controls.Image()
        {
            Source = bitmapImage,
            Stretch = System.Windows.Media.Stretch.Fill,
            Height = 20,
            Width = 20
        };
        button.Background = new System.Windows.Media.ImageBrush(bitmapImage);
        button.Content = image;
    }
    
    /// <summary>
    /// Names are compared without case and without everything from the first dot on. For example,
    /// 'Alarm.WAV' on disk and 'alarm.mp3' on a speaker both reduce to 'alarm' and match, and
    /// 'a.b.wav' reduces to 'a'.
    /// </summary>
    private void CheckClipsAgainstSpeaker(Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip[] mediaOnDevice)
    {
        System.Collections.Generic.List<System.Tuple<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem, Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip>> matchingMediaClips = new System.Collections.Generic.List<System.Tuple<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem, Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip>>();
        System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> onlyOnSpeaker = new System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>();
        foreach (Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip mediaClip in mediaOnDevice)
        {
            bool matches = false;
            // At this point only folder entries are in the list, because speaker-only entries are
            // appended after the loop. Two speaker clips with the same base name therefore both
            // become speaker-only entries.
            foreach (CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem in this.allClipsInList)
            {
                string removeExtensionInName = mediaClipItem.Name.ToLowerInvariant();
                removeExtensionInName = removeExtensionInName.Split(new char[] {
                            '.'})[0];
                if ((removeExtensionInName == mediaClip.Name.ToLowerInvariant().Split(new char[] {
                            '.'})[0]))
                {
                    // A match counts even when the speaker copy is partially uploaded. Such a clip
                    // gets no speaker-only entry, and its folder entry stays Local, so it can be
                    // uploaded again.
                    matches = true;
                    if (!mediaClip.IsPartiallyUploaded)
                    {
                        // Updates are collected and applied after the loop. If one folder entry
                        // matches several complete speaker clips, the last one wins.
                        matchingMediaClips.Add(new System.Tuple<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem, Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip>(mediaClipItem, mediaClip));
                    }
                }
            }
            // A speaker clip with no folder counterpart gets its own entry holding the MediaClip,
            // so a click on it leads to removal.
            if (!matches)
            {
                CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem = new CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem()
                {
                    Data = mediaClip,
                    Name = mediaClip.Name,
                    ClipState = CameraAssistantExtension.Speaker.Common.MediaList.State.OnlyOnSpeaker
                };
                onlyOnSpeaker.Add(mediaClipItem);
            }
        }
        matchingMediaClips.ForEach(new System.Action<System.Tuple<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem, Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip>>((System.Tuple<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem, Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip> matchedItem) =>
        {
            // Replacing Data with the MediaClip is what routes a later click on this entry to
            // removal instead of upload.
            matchedItem.Item1.Data = matchedItem.Item2;
            matchedItem.Item1.ClipState = CameraAssistantExtension.Speaker.Common.MediaList.State.Uploaded;
        }));
        this.allClipsInList.AddRange(onlyOnSpeaker);
    }
    
    /// <summary>
    /// Sets which context menu items are enabled to match the selection each time the menu opens.
    /// </summary>
    private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>(this.mediaListBox.SelectedItems));
            System.Windows.Controls.ContextMenu menu = sender as System.Windows.Controls.ContextMenu;
            System.Windows.Controls.MenuItem removeItem = null;
            System.Windows.Controls.MenuItem uploadItem = null;
            // Both items start disabled; with an empty selection they stay so.
            if ((menu != null))
            {
                foreach (System.Windows.Controls.MenuItem item in menu.Items)
                {
                    // The remove item is found by comparing its header with the localized resource
                    // text. Every other item is taken as the upload item, and if there are
                    // several, the last one is kept.
                    if (item.Header.Equals(CameraAssistantExtension.Properties.Resources.AudioClipMenuRemove))
                    {
                        removeItem = item;
                        removeItem.IsEnabled = false;
                    }
                    else
                    {
                        uploadItem = item;
                        uploadItem.IsEnabled = false;
                    }
                }
            }
            // Upload is enabled if any selected entry is Local, and removal if any is Uploaded or
            // OnlyOnSpeaker. A mixed selection enables both.
            foreach (CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem in list)
            {
                if ((mediaClipItem.ClipState == CameraAssistantExtension.Speaker.Common.MediaList.State.Local))
                {
                    uploadItem.IsEnabled = true;
                }
                else
                {
                    removeItem.IsEnabled = true;
                }
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    [System.ComponentModel.Localizable(false)]
    private System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip> GetMediaItemsInDirectory()
    {
        try
        {
            // The file's extension is lowered before comparison, so 'Tone.WAV' is included. Only
            // files directly in the folder are read.
            System.Collections.Generic.List<string> mediaExtensions = new System.Collections.Generic.List <string>();
            mediaExtensions.Add(".au");
            mediaExtensions.Add(".snd");
            mediaExtensions.Add(".wav");
            mediaExtensions.Add(".mp3");
            // Only a null MediaDirectory falls back to the configuration's master folder; an empty
            // string is used as given.
            string directory = this.audioGroup.MediaDirectory;
            System.IO.DirectoryInfo dirInfo;
            if ((directory != null))
            {
                dirInfo = new System.IO.DirectoryInfo(this.audioGroup.MediaDirectory);
            }
            else
            {
                dirInfo = new System.IO.DirectoryInfo(this.audioConfiguration.MasterDirectory);
            }
            System.IO.FileInfo[] Files = dirInfo.GetFiles().Where(f => mediaExtensions.Contains(f.Extension.ToLowerInvariant())).ToArray();
            System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip> mediaList = new System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip>();
            // Path holds the containing folder rather than the full file path. Uploads pass Path
            // and Name separately.
            Files.ToList().ForEach(new System.Action<System.IO.FileInfo>((System.IO.FileInfo file) =>
            {
                mediaList.Add(new CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip()
                {
                    Name = file.Name,
                    Path = file.DirectoryName
                });
            }));
            return mediaList;
        }
        catch (System.Exception exp)
        {
            // Any error, such as a missing folder or an unset configuration, is tracked and turned
            // into null, which PopulateMediaListAsync treats as failure.
            Tracker.Instance.TrackException(exp);
            return null;
        }
    }
    
    /// <summary>
    /// Builds the speaker list for the current group and asks the controller for the clips on those
    /// speakers.
    /// </summary>
    private async System.Threading.Tasks.Task<Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip[]> GetMediaItemsOnDeviceAsync(CameraAssistantExtension.Speaker.Common.AudioGroupController audioGroupController)
    {
        try
        {
            // A Zone lists from its leader alone or from all its speakers, depending on
            // AudioManagementMode. Other groups list from their filtered speakers plus each zone
            // leader.
            if ((this.audioGroup is Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone))
            {
                System.Collections.Generic.List<VideoOS.Platform.FQID> speakers;
                ICommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();
                // Any mode other than the enum's default value restricts listing to the zone
                // leader.
                if ((commonAudioConfigService.AudioManagementMode != default(Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig.AudioManagementMode)))
                {
                    speakers = new System.Collections.Generic.List<VideoOS.Platform.FQID>();
                    speakers.Add(((Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone)(this.audioGroup)).Leader);
                }
                else
                {
                    speakers = ((Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone)(this.audioGroup)).SpeakerList;
                }
                // No cancellation token is passed through, so listing cannot be cancelled from
                // this control.
                return await audioGroupController.ListClipsOnSpeakersAsync(this.audioGroup, speakers, System.Threading.CancellationToken.None, true);
            }
            else
            {
                System.Collections.Generic.List<VideoOS.Platform.FQID> speakers = new System.Collections.Generic.List<VideoOS.Platform.FQID>(this.audioGroup.SpeakerList);
                // Only the group's own speakers are filtered. Zone leaders are added afterwards
                // without the filter. A group speaker missing from FolderToAudioGroupMap is kept.
                speakers = speakers.Where(speaker => this.IsSpeakerAvailableForListing(speaker)).ToList();
                this.audioGroup.ZoneList.ForEach(new System.Action<Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone>((Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone z) =>
                {
                    speakers.Add(z.Leader);
                }));
                return await audioGroupController.ListClipsOnSpeakersAsync(this.audioGroup, speakers, System.Threading.CancellationToken.None, true);
            }
        }
        catch (System.Exception exp)
        {
            // Exceptions from the controller are tracked, and the caller receives null.
            Tracker.Instance.TrackException(exp);
            return null;
        }
    }
    
    /// <summary> 
    /// Upload or remove media clips on the speaker device based on the supplied method.
    /// </summary>
    /// <param name="method">The method to use when processing the media clips.</param>
    private void ManageMediaClips(Func<object, MediaClipItem, AudioGroupController, Task> method, AudioGroupController audioGroupController, MediaClipItem mediaClipItem)
    {
        try
        {
            // FromCurrentSynchronizationContext needs a synchronization context, so this method
            // has to be called on the UI thread. The continuation then runs there and may touch
            // the list and the ListBox.
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var tasks = new List<Task>();
            // Only one task is ever queued. WhenAll wraps its failure in an AggregateException,
            // which is why InnerException is logged below.
            tasks.Add(method(mediaClipItem.Data, mediaClipItem, audioGroupController));
            Task.WhenAll(tasks.ToArray())
                .ContinueWith((Task task) =>
                {
                    // The continuation runs whether the task succeeded or failed, so the
                    // processing mark is cleared and the list reloaded either way.
                    if (task.IsFaulted)
                    {
                        Tracker.Instance.TrackError("Manage Media Clips", task.Exception.InnerException);
                    }
                    // The entry is removed from tracking before repopulating; otherwise the
                    // rebuilt entry would be marked as processing again.
                    this.mediaClipsCurrentlyProcessing.Remove(mediaClipItem);
                    mediaClipItem.Processing = false;
                    // The reload uses the audioGroup field, so it reflects whichever group the
                    // control last populated.
                    PopulateMediaListAsync(audioGroupController, audioGroup).Track(Tracker.Instance);
                }, scheduler);
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    private void MediaClipIcon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        try
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem = button?.Tag as CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem;
            // Icons are swapped only for idle entries, so an entry being processed keeps the icon
            // it had when its work started.
            if ((mediaClipItem != null)
                        && !mediaClipItem.Processing)
            {
                this.AddIconToMediaClip(button, mediaClipItem.ImageHover);
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    private void MediaClipIcon_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        try
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem = button?.Tag as CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem;
            // The normal icon is restored on leave, again only for idle entries.
            if ((mediaClipItem != null)
                        && !mediaClipItem.Processing)
            {
                this.AddIconToMediaClip(button, mediaClipItem.Image);
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    private void MediaList_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            // The button's Tag carries the MediaClipItem it belongs to.
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem = button.Tag as CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem;
            // The entry is marked and shown as busy before its work starts. It is also recorded so
            // that a reload in the meantime keeps the mark.
            mediaClipItem.Processing = true;
            this.RefreshListBox();
            this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);
            // Speaker-only entries are removed, and entries still holding a LocalMediaClip are
            // uploaded. All others hold a MediaClip after matching and are removed.
            if ((mediaClipItem.ClipState == CameraAssistantExtension.Speaker.Common.MediaList.State.OnlyOnSpeaker))
            {
                Tracker.Instance.TrackEvent("Delete Media Clip");
                this.ManageMediaClips(new Func<object, MediaClipItem, AudioGroupController, Task>(this.RemoveMediaClipAsync), this.audioGroupController, mediaClipItem);
            }
            else if ((mediaClipItem.Data is CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip))
            {
                this.ManageMediaClips(new Func<object, MediaClipItem, AudioGroupController, Task>(this.UploadMediaClipAsync), this.audioGroupController, mediaClipItem);
            }
            else
            {
                this.ManageMediaClips(new Func<object, MediaClipItem, AudioGroupController, Task>(this.RemoveMediaClipAsync), this.audioGroupController, mediaClipItem);
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    private void RefreshListBox()
    {
        // Setting ItemsSource to null and back forces WPF to regenerate the items, because the
        // List raises no change notifications.
        this.mediaListBox.ItemsSource = null;
        this.mediaListBox.ItemsSource = this.allClipsInList;
    }
    
    private async System.Threading.Tasks.Task RemoveMediaClipAsync(object item, CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem, CameraAssistantExtension.Speaker.Common.AudioGroupController audioGroupController)
    {
        Tracker.Instance.TrackEvent("Started Remove Media Clip");
        // Only entries holding a MediaClip can be removed. For any other data, this method only
        // tracks the start event and finishes.
        Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip mediaClip = item as Telvonex.OptimizerCommon.Services.SpeakerManager.MediaClip;
        if ((mediaClip != null))
        {
            // The list is copied first, because zone leaders are appended below and must not end
            // up in the group's own SpeakerList.
            System.Collections.Generic.List<VideoOS.Platform.FQID> speakers = new System.Collections.Generic.List<VideoOS.Platform.FQID>(this.audioGroup.SpeakerList);
            CommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();
            // With the default mode, every group speaker is targeted. Any other mode drops
            // speakers whose first recorded exception is Disconnected.
            if ((commonAudioConfigService.AudioManagementMode != default(Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig.AudioManagementMode)))
            {
                speakers = speakers.Where(speaker => this.IsSpeakerAvailableForRemoval(speaker)).ToList();
            }
            // Zone leaders are added without the availability check.
            this.audioGroup.ZoneList.ForEach(new System.Action<Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone>((Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone z) =>
            {
                speakers.Add(z.Leader);
            }));
            await audioGroupController.RemoveClipOnSpeakersAsync(this.audioGroup, speakers, mediaClip);
        }
    }
    
    private void RemoveMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            // Every selected entry is processed, including Local ones. For those,
            // RemoveMediaClipAsync does nothing beyond tracking, and the list then reloads.
            System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>(this.mediaListBox.SelectedItems));
            foreach (CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem in list)
            {
                mediaClipItem.Processing = true;
                // The ListBox is rebound once per selected entry, before that entry's work starts.
                this.RefreshListBox();
                this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);
                this.ManageMediaClips(new Func<object, MediaClipItem, AudioGroupController, Task>(this.RemoveMediaClipAsync), this.audioGroupController, mediaClipItem);
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    private async System.Threading.Tasks.Task UploadMediaClipAsync(object item, CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem, CameraAssistantExtension.Speaker.Common.AudioGroupController audioGroupController)
    {
        Tracker.Instance.TrackEvent("Started Upload Media Clip");
        // Only entries holding a LocalMediaClip are uploaded; others finish right away.
        CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip media = item as CameraAssistantExtension.Speaker.Common.MediaList.LocalMediaClip;
        if ((media != null))
        {
            // Copied before zone leaders are appended, as in removal, so the group's SpeakerList
            // is left unchanged.
            System.Collections.Generic.List<VideoOS.Platform.FQID> speakers = new System.Collections.Generic.List<VideoOS.Platform.FQID>(this.audioGroup.SpeakerList);
            CommonAudioConfigurationService commonAudioConfigService = new CommonAudioConfigurationService();
            // The same mode rule applies as in removal: the default mode keeps all group speakers,
            // and any other mode filters them through the upload check.
            if ((commonAudioConfigService.AudioManagementMode != default(Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig.AudioManagementMode)))
            {
                speakers = speakers.Where(speaker => this.IsSpeakerAvailableForUpload(speaker)).ToList();
            }
            this.audioGroup.ZoneList.ForEach(new System.Action<Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone>((Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig.Zone z) =>
            {
                speakers.Add(z.Leader);
            }));
            // Folder and file name are passed separately, matching how GetMediaItemsInDirectory
            // stored them.
            await audioGroupController.UploadClipOnSpeakersAsync(this.audioGroup, speakers, media.Path, media.Name);
        }
    }
    
    private void UploadMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            // Each selected entry gets its own upload task. Entries already matched to a speaker
            // hold a MediaClip, so nothing is uploaded for them.
            System.Collections.Generic.List<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem>(this.mediaListBox.SelectedItems));
            foreach (CameraAssistantExtension.Speaker.Common.MediaList.MediaClipItem mediaClipItem in list)
            {
                mediaClipItem.Processing = true;
                this.RefreshListBox();
                this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);
                this.ManageMediaClips(new Func<object, MediaClipItem, AudioGroupController, Task>(this.UploadMediaClipAsync), this.audioGroupController, mediaClipItem);
            }
        }
        catch (System.Exception exp)
        {
            Tracker.Instance.TrackException(exp);
            return;
        }
    }
    
    /// <summary>
    /// Only the first recorded exception decides. A speaker is excluded only when that exception is
    /// Unreachable; other errors leave it in. A speaker with no map entry is kept, as for uploads.
    /// </summary>
    private bool IsSpeakerAvailableForListing(VideoOS.Platform.FQID speaker)
    {
        // The speaker's map entry is looked up by ObjectId. A missing entry or an empty exception
        // list keeps the speaker; it is dropped only when the first recorded exception's Error is
        // Disconnected.
        if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId)
                    && (this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0))
        {
            Telvonex.OptimizerCommon.Services.SpeakerManager.AudioException firstException = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault();
            if ((firstException != null)
                        && (firstException.Error == Telvonex.OptimizerCommon.Services.SpeakerManager.ErrorTypes.Disconnected))
            {
                return false;
            }
        }
        return true;
    }
    
    private bool IsSpeakerAvailableForRemoval(VideoOS.Platform.FQID speaker)
    {
        // Same rule as the listing check: a speaker is excluded only when its first recorded
        // exception has Error Disconnected, and a missing entry or an empty list keeps it.
        if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId)
                    && (this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0))
        {
            Telvonex.OptimizerCommon.Services.SpeakerManager.AudioException firstException = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault();
            if ((firstException != null)
                        && (firstException.Error == Telvonex.OptimizerCommon.Services.SpeakerManager.ErrorTypes.Disconnected))
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// As in the listing and removal checks, a speaker missing from the map is kept; here it is
    /// also logged.
    /// </summary>
    private bool IsSpeakerAvailableForUpload(VideoOS.Platform.FQID speaker)
    {
        // Unlike the other two checks, a missing map entry is written to the log before the
        // speaker is kept.
        if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId))
        {
            if ((this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0))
            {
                Telvonex.OptimizerCommon.Services.SpeakerManager.AudioException firstException = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault();
                if ((firstException != null)
                            && (firstException.Error == Telvonex.OptimizerCommon.Services.SpeakerManager.ErrorTypes.Disconnected))
                {
                    return false;
                }
            }
        }
        else
        {
            Log.Error(string.Format("Speaker no longer available in audioconfiguration: {0}", speaker.ObjectId));
        }
        return true;
    }
}
