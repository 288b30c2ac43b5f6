/*
 * Acts as a list item for one media clip, deriving its display name, text style, color, tooltip
 * and icons from two settable values, ClipState and Processing. Each image getter builds a new
 * BitmapImage on every read. The image is chosen by state, or is the loader GIF while Processing
 * is true. Equality and hashing use the displayed Name, so trimming and the speaker-only note
 * decide which items match. The class implements no change notification, so bound views do not
 * refresh on their own when ClipState or Processing change.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CameraAssistantExtension.Speaker.Admin.MediaList
{
    internal class MediaClipItem
    {
        /// <summary>
        /// Pack-relative root shared by all six icon paths; the component part names the assembly
        /// that holds the PNG resources.
        /// </summary>
        private static readonly string ImagesPath = "/CameraAssistantExtension;Component/Resources/Speaker/Admin/MediaList/";
        private static readonly string AddHoverImagePath = ImagesPath + "AddCircle_Hover_24x24.png";
        private static readonly string AddImagePath = ImagesPath + "AddCircleGray_24x24.png";
        private static readonly string RemoveFromServerHoverImagePath = ImagesPath + "TrashcanHover_24x24.png";
        private static readonly string RemoveFromServerImagePath = ImagesPath + "TrashcanGray_24x24.png";
        private static readonly string RemoveHoverImagePath = ImagesPath + "RemoveCircle_Hover_24x24.png";
        private static readonly string RemoveImagePath = ImagesPath + "RemoveCircleGray_24x24.png";

        private string name;

        /// <summary>
        /// Builds a fresh image on each read from a file on disk, not a resource. It takes the
        /// assembly's CodeBase URI, unescapes its path (for example %20 becomes a space), takes the
        /// directory and appends Images\Loader.gif, so that file must sit beside the assembly.
        /// </summary>
        public static BitmapImage LoadingImage
        {
            get
            {
                var image = new BitmapImage();
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uriBuilder = new UriBuilder(codeBase);
                string codeBasePath = Uri.UnescapeDataString(uriBuilder.Path);

                image.BeginInit();
                image.UriSource = new Uri(System.IO.Path.GetDirectoryName(codeBasePath) + "\\Images\\Loader.gif");
                image.EndInit();

                return image;
            }
        }

        /// <summary>
        /// Only Local clips are light gray; Uploaded, OnlyOnSpeaker and any other value are black.
        /// </summary>
        public Brush Color
        {
            get
            {
                switch (ClipState)
                {
                    case State.Local:
                        return Brushes.LightGray;
                    case State.Uploaded:
                        return Brushes.Black;
                    case State.OnlyOnSpeaker:
                        return Brushes.Black;
                    default:
                        return Brushes.Black;
                }
            }
        }

        public object Data { get; set; }

        /// <summary>
        /// While Processing is true it returns LoadingImage early, abandoning the image already
        /// begun. Otherwise Local maps to the add icon, Uploaded to remove, OnlyOnSpeaker to the
        /// trashcan, and any other value falls back to add.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                var image = new BitmapImage();

                image.BeginInit();

                if (!Processing)
                {
                    switch (ClipState)
                    {
                        case State.Local:
                            image.UriSource = new Uri(AddImagePath, UriKind.Relative);
                            break;
                        case State.Uploaded:
                            image.UriSource = new Uri(RemoveImagePath, UriKind.Relative);
                            break;
                        case State.OnlyOnSpeaker:
                            image.UriSource = new Uri(RemoveFromServerImagePath, UriKind.Relative);
                            break;
                        default:
                            image.UriSource = new Uri(AddImagePath, UriKind.Relative);
                            break;
                    }
                }
                else
                {
                    return LoadingImage;
                }

                image.EndInit();

                return image;
            }
        }

        /// <summary>
        /// Same mapping as Image with hover variants, except the default case uses an icon directly
        /// under Resources rather than the MediaList folder.
        /// </summary>
        public BitmapImage ImageHover
        {
            get
            {
                var image = new BitmapImage();

                image.BeginInit();

                if (!Processing)
                {
                    switch (ClipState)
                    {
                        case State.Local:
                            image.UriSource = new Uri(AddHoverImagePath, UriKind.Relative);
                            break;
                        case State.Uploaded:
                            image.UriSource = new Uri(RemoveHoverImagePath, UriKind.Relative);
                            break;
                        case State.OnlyOnSpeaker:
                            image.UriSource = new Uri(RemoveFromServerHoverImagePath, UriKind.Relative);
                            break;
                        default:
                            image.UriSource = new Uri("/CameraAssistantExtension;Component/Resources/AddCircle_24x24.png", UriKind.Relative);
                            break;
                    }
                }
                else
                {
                    return LoadingImage;
                }

                image.EndInit();

                return image;
            }
        }

        public string Name
        {
            get
            {
                var showName = name;
                // These are substring tests, not extension tests. A matching name is cut at its
                // first dot, so "intro.v2.mp3" shows as "intro", and "x.audio" also matches ".au".
                // A null name throws here.
                if (showName.Contains(".mp3") || showName.Contains(".snd") || showName.Contains(".wav") || showName.Contains(".au"))
                {
                    showName = name.Split('.')[0];
                }

                if (ClipState == State.OnlyOnSpeaker)
                {
                    // Appended after trimming, so "intro.mp3" on the speaker only shows as "intro"
                    // followed by this note.
                    showName += " (Clip not available in local audio library.)";
                }
                return showName;
            }
            set => name = value;
        }

        public State ClipState { get; set; } = State.Local;

        /// <summary>
        /// Returned as a string, not a FontStyle value; only Local clips are italic.
        /// </summary>
        public string TextStyle
        {
            get
            {
                if (ClipState == State.Local)
                {
                    return "Italic";
                }
                return "Normal";
            }
        }

        public string ToolTipText
        {
            get
            {
                // While Processing the text is "Uploading" whatever the state, including during
                // removals.
                if (!Processing)
                {
                    switch (ClipState)
                    {
                        case State.Local:
                            return "Upload";
                        case State.Uploaded:
                            return "Remove";
                        case State.OnlyOnSpeaker:
                            return "Delete from speaker";
                    }
                }
                else
                {
                    return "Uploading";
                }

                // Reached only for a state value not listed above.
                return string.Empty;
            }
        }

        public bool Processing { get; set; } = false;

        /// <summary>
        /// Compares displayed names, so "a.mp3" and "a.wav" are equal, while the same clip as
        /// Uploaded and as OnlyOnSpeaker is not. Changing Name or ClipState alters equality and
        /// hash while an item sits in a set or dictionary.
        /// </summary>
        public override bool Equals(object obj)
            => obj is MediaClipItem item ? item.Name == this.Name : false;

        public override int GetHashCode()
            => name == null ? 0 : Name.GetHashCode();
    }
}
