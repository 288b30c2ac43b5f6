namespace CameraAssistantExtension.Speaker.Admin.MediaList
{
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Tracking;
    using CameraAssistantExtension.Speaker.Common;
    using CameraAssistantExtension.Speaker.Common.Config;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using VideoOS.Platform;

    /// <summary>
    /// Interaction logic for MediaListUserControl.xaml
    /// </summary>
    public partial class MediaListUserControl : UserControl
    {
        #region ----- Private Members -----
        /// <summary>
        /// Set through SetAudioConfiguration; the directory lookup and the speaker filters read it,
        /// so it must be set before PopulateMediaListAsync runs.
        /// </summary>
        private AudioConfiguration audioConfiguration;
        private AudioGroup audioGroup;
        private AudioGroupController audioGroupController;
        /// <summary>
        /// Bound as the ListBox ItemsSource. A plain List raises no change notifications, so every
        /// mutation has to be followed by RefreshListBox to show up.
        /// </summary>
        private List<MediaClipItem> allClipsInList = new List<MediaClipItem>();
        /// <summary>
        /// Holds items whose upload or remove is still running, so a repopulate can mark matching
        /// rows as Processing again.
        /// </summary>
        private List<MediaClipItem> mediaClipsCurrentlyProcessing = new List<MediaClipItem>();
        #endregion

        #region ----- Constructor -----
        public MediaListUserControl()
        {
            InitializeComponent();
            this.mediaListBox.ItemsSource = this.allClipsInList;
        }
        #endregion
        #region ----- Protected Members -----
        #endregion
        #region ----- Public Members -----
        /// <summary>
        /// Rebuilds the list: local files first as Local, then speaker clips merged in by name.
        /// Returns false when the media directory cannot be read or an exception is tracked.
        /// </summary>
        public async Task<bool> PopulateMediaListAsync(AudioGroupController audioGroupControllerIn, AudioGroup audioGroupIn)
        {
            // Starting off we want to populate the media list with media items we have on this device and then with media items we find on the speaker. 
            // We should also make sure and cache items that we are currently "Processing" on another thread so that we don't get interrupted.
            try
            {
                this.audioGroup = audioGroupIn;
                this.audioGroupController = audioGroupControllerIn;

                List<LocalMediaClip> mediaInDirectory = this.GetMediaItemsInDirectory();
                // A null result means the directory read failed and was already tracked, so the
                // list is left as it was.
                if (mediaInDirectory == null) return false;  // Failed to get media items in the media directory

                // This can be null when the device query fails. The failure was already tracked,
                // so the list is left as it was.
                MediaClip[] mediaOnDevice = await this.GetMediaItemsOnDeviceAsync(audioGroupControllerIn);
                if (mediaOnDevice == null) return false;


                this.allClipsInList.Clear();
                mediaInDirectory.ForEach(localMedia => 
                {
                    MediaClipItem mediaListItem = new MediaClipItem() { Name = localMedia.Name, Data = localMedia, ClipState = State.Local };

                    // Contains uses MediaClipItem equality on a freshly created item. It only
                    // matches a cached item if that type compares by value rather than by
                    // reference.
                    if (this.mediaClipsCurrentlyProcessing.Contains(mediaListItem))
                    {
                        mediaListItem.Processing = true;
                    }

                    this.allClipsInList.Add(mediaListItem); 
                });

                this.CheckClipsAgainstSpeaker(mediaOnDevice);
                this.RefreshListBox();
                return true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return false;
            }
        }

        public void SetAudioConfiguration(AudioConfiguration audioConfiguration)
        {
            this.audioConfiguration = audioConfiguration;
        }
        #endregion
        #region ----- Private Members -----
        private void AddIconToMediaClip(System.Windows.Controls.Button button, System.Windows.Media.Imaging.BitmapImage bitmapImage)
        {
            System.Windows.Controls.Image newImage = new System.Windows.Controls.Image
            {
                Source = bitmapImage,
                Stretch = System.Windows.Media.Stretch.Fill,
                Height = 20,
                Width = 20,
            };

            button.Background = new System.Windows.Media.ImageBrush(bitmapImage);
            button.Content = newImage;
        }
        /// <summary>
        /// Matches clips on the lowercased text before the first dot, so "Bell.wav" locally and
        /// "bell.mp3" on a speaker count as one clip. Matched local items take the speaker clip as
        /// Data and become Uploaded. Unmatched speaker clips are appended as OnlyOnSpeaker.
        /// </summary>
        private void CheckClipsAgainstSpeaker(MediaClip[] mediaOnDevice)
        {
            List<Tuple<MediaClipItem, MediaClip>> itemsToBeModified = new List<Tuple<MediaClipItem, MediaClip>>();
            List<MediaClipItem> newItems = new List<MediaClipItem>();

            // We only care about those clips that are exclusive to the Speaker. If there are clips in the Speaker that are already in the App then we assume that they are the same thing. 
            foreach (MediaClip speakerClip in mediaOnDevice)
            {
                bool found = false;
                foreach (MediaClipItem item in this.allClipsInList)
                {
                    // A name with no dot compares whole. "a.b.wav" compares as "a", so different
                    // files sharing a first segment also match.
                    if (item.Name.ToLower().Split('.')[0] == speakerClip.Name.ToLower().Split('.')[0])
                    {
                        found = true;
                        itemsToBeModified.Add(new Tuple<MediaClipItem, MediaClip>(item, speakerClip));
                    }
                }
                if (!found)
                {
                    MediaClipItem newItem = new MediaClipItem() { Data = speakerClip, Name = speakerClip.Name, ClipState = State.OnlyOnSpeaker };
                    newItems.Add(newItem);
                }
            }

            // Mutations happen after the scan so allClipsInList is not changed while it is being
            // enumerated. The new items are also appended afterwards for the same reason.
            itemsToBeModified.ForEach(matchedItem => 
            {
                matchedItem.Item1.Data = matchedItem.Item2;
                matchedItem.Item1.ClipState = State.Uploaded;
            });
            
            this.allClipsInList.AddRange(newItems);
        }

        /// <summary>
        /// Starts with both items disabled, then enables Upload if any selected item is Local and
        /// Remove if any is not. With nothing selected, both stay disabled.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                List<MediaClipItem> mediaClipList = this.mediaListBox.SelectedItems.Cast<MediaClipItem>().ToList();
                ContextMenu contextMenu = sender as ContextMenu;

                MenuItem removeItem = null;
                MenuItem uploadItem = null;

                if (contextMenu != null)
                {
                    // Any header other than "Remove" is treated as Upload, so adding a third menu
                    // item would break this mapping.
                    foreach (MenuItem item in contextMenu.Items)
                    {
                        if (item.Header.Equals("Remove"))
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

                foreach (MediaClipItem item in mediaClipList)
                {
                    if (item.ClipState == State.Local)
                    {
                        // All selected items are Local, so allow user to upload 
                        uploadItem.IsEnabled = true;
                    }
                    else
                    {
                        // Found a "Uploaded" item, so allow user to remove instead of upload. 
                        removeItem.IsEnabled = true;
                    }
                }


            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
       
        /// <summary>
        /// Lists .au, .snd, .wav and .mp3 files, comparing extensions case-insensitively. Falls
        /// back to the configuration MasterDirectory when the group has no MediaDirectory. Returns
        /// null on any failure, such as a missing directory.
        /// </summary>
        private List<LocalMediaClip> GetMediaItemsInDirectory()
        {
            try
            {
                string[] mediaExtensions = new string[] {
                    ".au",
                    ".snd",
                    ".wav",
                    ".mp3"
                };
                DirectoryInfo directoryInfo;

                string mediaDirectory = this.audioGroup.MediaDirectory;
                if (mediaDirectory == null)
                {
                    directoryInfo = new DirectoryInfo(this.audioConfiguration.MasterDirectory);
                }
                else
                {
                    directoryInfo = new DirectoryInfo(this.audioGroup.MediaDirectory);
                }
                FileInfo[] files = directoryInfo.GetFiles().Where(f => mediaExtensions.Contains(f.Extension.ToLower())).ToArray();

                List<LocalMediaClip> mediaList = new List<LocalMediaClip>();
                files.ToList().ForEach(file =>
                {
                    // Path stores the containing directory only, and Name the file name with its
                    // extension. Upload passes both separately.
                    mediaList.Add(new LocalMediaClip() { Name = file.Name, Path = file.DirectoryName });
                });
                return mediaList;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null on failure, and callers must handle that.
        /// </summary>
        private async Task<MediaClip[]> GetMediaItemsOnDeviceAsync(AudioGroupController audioGroupController)
        {
            // There is a slight difference between fetching media items for a "zone" and for either a "single speaker" or a "group of speakers". 
            // A zone actually only holds on to the "Fqid" of the "Leader". The leader is actually speaker.  With this we can confidently ask for media items as normal. 
            // A zone can not be identified by it's own Fqid. (when calling list_clips over ONVIF).  We have to instead ask a single device within that zone for the media items. 
            //
            // For a Speaker there are some speaker exceptions. If the speaker has an exception that can not be handled, for example "DISCONNECTED". Then we should not ask the speaker for clips, we should just skip it. 
            try
            {
                if (this.audioGroup is Zone == true) // Process in case given audiogroup is Zone
                {
                    // A zone is queried through its Leader only. Its own speakers and zones are
                    // not added.
                    return await audioGroupController.ListClipsOnSpeakersAsync(audioGroup, new List<FQID> { (audioGroup as Zone).Leader });
                }
            
                List<FQID> speakers = new List<FQID>(this.audioGroup.SpeakerList);
                speakers = speakers.Where(speaker => {
                    // Speakers whose first recorded exception is Disconnected are skipped. Speakers
                    // missing from FolderToAudioGroupMap are kept, as in the upload path.
                    if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId) && this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0)
                    {
                        // FirstOrDefault() -> First() -> Error. MS Analysis throws a warning (6602) because it thinks that it could return null. This is a false positive. 
                        ErrorTypes? error = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault()?.Error;  
                        if (error == ErrorTypes.Disconnected)
                        {
                            return false;
                        }
                    }
                    return true;
                }).ToList();

                // Add zones in list
                foreach (Zone zone in this.audioGroup.ZoneList)
                {
                    // Zone leaders are always queried, regardless of their exception state.
                    speakers.Add(zone.Leader);
                }

                return await audioGroupController.ListClipsOnSpeakersAsync(audioGroup, speakers);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                return null;
            }
        }

        /// <summary>
        /// Starts the operation and returns without awaiting it. The continuation runs on the UI
        /// scheduler because it clears the Processing flag and repopulates the bound list, both of
        /// which touch WPF objects.
        /// </summary>
        private void ManageMediaClips(Func<dynamic, MediaClipItem, AudioGroupController, Task> method, AudioGroupController audioGroupController, MediaClipItem mediaClipItem)
        {
            try
            {
                // This must be called on the UI thread, because it captures that thread's
                // SynchronizationContext and throws if there is none.
                TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                List<Task> tasks = new List<Task>();

                var task = method.Invoke(mediaClipItem.Data, mediaClipItem, audioGroupController);
                tasks.Add(task);

                Task.WhenAll(tasks.ToArray()).ContinueWith(t =>
                {
                    // The failure is logged, but cleanup and repopulation still run, so a failed
                    // item never stays marked Processing.
                    if (t.IsFaulted) Tracker.Instance.TrackError("Manage Media Clips", t.Exception.InnerException);

                    // The item is removed from the cache before repopulating, so the rebuilt row
                    // shows as idle.
                    this.mediaClipsCurrentlyProcessing.Remove(mediaClipItem);
                    mediaClipItem.Processing = false;

                    this.PopulateMediaListAsync(audioGroupController, this.audioGroup).Track(Tracker.Instance);
                }, uiScheduler);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The hover icon is skipped while Processing, so it does not override the busy image.
        /// </summary>
        private void MediaClipIcon_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var button = sender as Button;
                MediaClipItem clipItem = button?.Tag as MediaClipItem;

                if (clipItem != null && !clipItem.Processing)
                {
                    this.AddIconToMediaClip(button, clipItem.ImageHover);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        private void MediaClipIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                MediaClipItem clipItem = button?.Tag as MediaClipItem;

                if (clipItem != null && !clipItem.Processing)
                {
                    this.AddIconToMediaClip(button, clipItem.Image);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        /// <summary>
        /// The icon button removes a clip that exists only on a speaker or has already been
        /// uploaded, and uploads it when its Data is still a LocalMediaClip.
        /// </summary>
        private void MediaList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                MediaClipItem mediaClipItem = button.Tag as MediaClipItem;
                // Processing is set and the list refreshed before the task starts, so the row
                // shows as busy right away.
                mediaClipItem.Processing = true;
                this.RefreshListBox();
                this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);
                
                if (mediaClipItem.ClipState == State.OnlyOnSpeaker)
                {
                    Tracker.Instance.TrackEvent("Delete Media Clip");
                    this.ManageMediaClips(this.RemoveMediaClipAsync, this.audioGroupController, mediaClipItem);
                }
                else
                {
                    if (mediaClipItem.Data is LocalMediaClip) 
                    {
                        this.ManageMediaClips(this.UploadMediaClipAsync, this.audioGroupController, mediaClipItem);
                    }
                    else 
                    {
                        this.ManageMediaClips(this.RemoveMediaClipAsync, this.audioGroupController, mediaClipItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        /// <summary>
        /// Resetting to null forces WPF to rebuild the items, because the List gives no change
        /// notification.
        /// </summary>
        private void RefreshListBox()
        {
            this.mediaListBox.ItemsSource = null;
            this.mediaListBox.ItemsSource = allClipsInList;
        }
        /// <summary>
        /// Does nothing unless item is a MediaClip. For a Local item, Data is a LocalMediaClip, so
        /// Remove quietly has no effect on it.
        /// </summary>
        private async Task RemoveMediaClipAsync(dynamic item, MediaClipItem mediaClipItem, AudioGroupController audioGroupController)
        {
            Tracker.Instance.TrackEvent("Started Remove Media Clip");
            MediaClip media = item as MediaClip;
            if (media != null)
            {
                List<FQID> speakers = new List<FQID>(this.audioGroup.SpeakerList);
                speakers = speakers.Where(speaker => {
                    if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId) && this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0)
                    {
                        // FirstOrDefault() -> First() -> Error. MS Analysis throws a warning (6602) because it thinks that it could return null. This is a false positive. 
                        ErrorTypes? error = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault()?.Error;
                        if (error == ErrorTypes.Disconnected)
                        {
                            return false;
                        }
                    }
                    return true;
                }).ToList();

                // Add zones in list
                foreach (Zone zone in this.audioGroup.ZoneList)
                {
                    speakers.Add(zone.Leader);
                }
                // Removal is done by the speaker clip Number, not by name.
                await audioGroupController.RemoveClipOnSpeakersAsync(this.audioGroup, speakers, media.Number);
            }
        }
        private void RemoveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<MediaClipItem> mediaClipList = this.mediaListBox.SelectedItems.Cast<MediaClipItem>().ToList();
                // Each selected item starts its own operation. Every completion repopulates the
                // whole list.
                foreach (MediaClipItem mediaClipItem in mediaClipList)
                {
                    mediaClipItem.Processing = true;
                    this.RefreshListBox();
                    this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);

                    this.ManageMediaClips(this.RemoveMediaClipAsync, this.audioGroupController, mediaClipItem);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        private async Task UploadMediaClipAsync(dynamic item, MediaClipItem mediaClipItem, AudioGroupController audioGroupController)
        {
            Tracker.Instance.TrackEvent("Started Upload Media Clip");
            LocalMediaClip media = item as LocalMediaClip;
            if (media != null)
            {
                List<FQID> speakers = new List<FQID>(this.audioGroup.SpeakerList);
                speakers = speakers.Where(speaker => {
                    // As in the list and remove paths, speakers missing from the map are still
                    // targeted instead of throwing; here they are also logged.
                    if (this.audioConfiguration.FolderToAudioGroupMap.ContainsKey(speaker.ObjectId))
                    {
                        if (this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.Count > 0)
                        {
                            // FirstOrDefault() -> First() -> Error. MS Analysis throws a warning (6602) because it thinks that it could return null. This is a false positive. 
                            ErrorTypes? error = this.audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].AudioExceptions.FirstOrDefault()?.Error;
                            if (error == ErrorTypes.Disconnected)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Log.Error($"Speaker no longer available in audioconfiguration: {speaker.ObjectId}");
                    }
                    return true;
                }).ToList();

                // Add zones in list
                foreach (Zone zone in this.audioGroup.ZoneList)
                {
                    speakers.Add(zone.Leader);
                }
                
                // Unreachable (Disconnected) speakers are excluded, and zone leaders are always
                // included.
                await audioGroupController.UploadClipOnSpeakersAsync(this.audioGroup, speakers, media.Path, media.Name);
            }
        }
        private void UploadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<MediaClipItem> mediaClipList = this.mediaListBox.SelectedItems.Cast<MediaClipItem>().ToList();
                foreach (MediaClipItem mediaClipItem in mediaClipList)
                {
                    mediaClipItem.Processing = true;
                    this.RefreshListBox();
                    this.mediaClipsCurrentlyProcessing.Add(mediaClipItem);

                    this.ManageMediaClips(this.UploadMediaClipAsync, this.audioGroupController, mediaClipItem);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion
    }
}
