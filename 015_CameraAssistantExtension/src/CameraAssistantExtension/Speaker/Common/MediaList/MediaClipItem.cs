/*
 * Represents one media clip row in a list and turns its ClipState and Processing flag into display
 * values: text color, font style, tooltip, display name, and the normal and hover icons. Each
 * getter computes its result fresh on every read from those two properties and the stored name,
 * and nothing is cached. The class raises no change notifications, so a caller that changes
 * ClipState or Processing must make the UI read the properties again. Data carries an arbitrary
 * object for the clip, which this class never reads. Equality and hashing use the displayed name
 * rather than the stored one.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CameraAssistantExtension.Speaker.Common.MediaList
{
    /// <summary>
    /// Class for the UI item displayed for a media clip in the media clips list in the SpeakerBoard plugin
    /// </summary>
    internal class MediaClipItem
    {
        #region Private constatns and instances

        /// <summary>
        /// Pack URI prefix for icons compiled as resources into the CameraAssistantExtension
        /// assembly; every icon path below except the ImageHover default is built from it.
        /// </summary>
        [Localizable(false)]
        private static readonly string ImagesPath = @"/CameraAssistantExtension;Component/Resources/Speaker/Admin/MediaList/";

        [Localizable(false)]
        private static readonly string AddHoverImagePath = ImagesPath + "AddCircle_Hover_24x24.png";

        [Localizable(false)]
        private static readonly string AddImagePath = ImagesPath + "AddCircleGray_24x24.png";

		[Localizable(false)]
		private static readonly string RemoveFromServerHoverImagePath = ImagesPath + "TrashcanHover_24x24.png";

        [Localizable(false)]
        private static readonly string RemoveFromServerImagePath = ImagesPath + "TrashcanGray_24x24.png";

        [Localizable(false)]
        private static readonly string RemoveHoverImagePath = ImagesPath + "RemoveCircle_Hover_24x24.png";

        [Localizable(false)]
        private static readonly string RemoveImagePath = ImagesPath + "RemoveCircleGray_24x24.png";

        private string name;
        #endregion Private constatns and instances

        #region Public constatns and instances

        [Localizable(false)]
        public static BitmapImage LoadingImage
        {
            // Each read builds a new image from Images\Loader.gif in the folder next to the
            // executing assembly on disk, not from embedded resources as the other icons are.
            get
            {
                BitmapImage image = new BitmapImage();
                // CodeBase is a URI string, so UriBuilder parses it and its path is unescaped, for
                // example %20 back to a space, to get a local file path whose directory holds the
                // Images folder.
                string path = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(path);
                string localPath = Uri.UnescapeDataString(uri.Path);

                image.BeginInit();
                image.UriSource = new Uri(System.IO.Path.GetDirectoryName(localPath) + @"\Images\Loader.gif");
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// Gets the color of the text in the UI
        /// </summary>
        public Brush Color
        {
            get
            {
                // Only Local clips are drawn in light gray; every other state, including values
                // outside the three named ones, falls to black.
                switch (this.ClipState)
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

        /// <summary>
        /// Gets or sets ClipState property. 
        /// Holds the current state of the clip
        /// </summary>
        public State ClipState { get; set; } = State.Local;

        /// <summary>
        /// Gets or sets Data property.
        /// An object containing the reference to the clip props.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets the image displayed in the UI
        /// </summary>
        public BitmapImage Image
        {
            // A new BitmapImage is created on each read, with a relative pack URI chosen by
            // ClipState.
            get
            {
				BitmapImage image = new BitmapImage();
                image.BeginInit();

                // While Processing is true the loading animation replaces the state icon, whatever
                // ClipState holds.
                if (!Processing)
                {
                    switch (this.ClipState)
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
        /// Gets the image displayed in the UI when hovered
        /// </summary>
        [Localizable(false)]
        public BitmapImage ImageHover
        {
            // Mirrors Image but with the hover variants of each icon, and it also shows the
            // loading animation while Processing.
            get
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                if (!Processing)
                {
                    switch (this.ClipState)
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
                            // States outside the three named ones use a path outside ImagesPath,
                            // unlike the default branch of Image, which reuses AddImagePath.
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

        /// <summary>
        /// Gets or sets the name of a clip
        /// </summary>
        [Localizable(false)]
        public string Name
        {
            get
            {
                string text = this.name;

                // The extension check is a substring test, and the cut keeps only the text before
                // the first dot, so "intro.v2.wav" is shown as "intro".
                if (name.Contains(".mp3") || name.Contains(".snd") || name.Contains(".wav") || name.Contains(".au"))
                {
                    text = name.Split('.')[0];
                }

                // The suffix is added to the returned text only; the stored name keeps its
                // original value.
                if (this.ClipState == State.OnlyOnSpeaker)
                {
                    text += " (" + CameraAssistantExtension.Properties.Resources.AudioClipOnlyOnSpeaker + ")";
                }

                return text;
            }

            set => this.name = value;
        }

        /// <summary>
        /// Gets or sets Processing. Is true when the clip is currently being uploaded
        /// </summary>
		public bool Processing { get; set; } = false;

        /// <summary>
        /// Returned as a plain string: "Italic" for Local clips and "Normal" for every other state.
        /// </summary>
        [Localizable(false)]
        public string TextStyle
        {
            get
            {
                if (this.ClipState == State.Local)
                {
                    return "Italic";
                }
                else
                {
                    return "Normal";
                }
            }
        }

        /// <summary>
        /// Returns the tooltip text based on state
        /// </summary>
        public string ToolTipText
        {
            get
            {
                // Processing takes precedence, so a clip being uploaded shows the uploading
                // tooltip whatever its state.
                if (!Processing)
                {
                    switch (this.ClipState)
                    {
                        case State.Local:
                            return CameraAssistantExtension.Properties.Resources.AudioClipTooltipUpload;

                        case State.Uploaded:
                            return CameraAssistantExtension.Properties.Resources.AudioClipTooltipRemove;

                        case State.OnlyOnSpeaker:
                            return CameraAssistantExtension.Properties.Resources.AudioClipTooltipDeleteFromSpeaker;

                        default:
                            break;
                    }
                }
                else
                {
                    return CameraAssistantExtension.Properties.Resources.AudioClipTooltipUploading;
                }
                // Reached only for a state outside the three handled ones, which gives an empty
                // tooltip.
                return string.Empty;
            }
        }

        #endregion Public constatns and instances

        #region Public methods

        /// <summary>
        /// Two items are equal when their displayed names match, so the extension is stripped and
        /// the speaker suffix counts: "a.wav" and "a.mp3" in the same state are equal, while the
        /// same name as Uploaded and as OnlyOnSpeaker is not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MediaClipItem u)
            {
                return u.Name == this.Name;
            }
            return false;
        }

        /// <summary>
        /// Hashes the displayed Name so that items equal under Equals get the same hash; a null
        /// stored name hashes to 0 without reading Name.
        /// </summary>
        public override int GetHashCode() => name == null ? 0 : Name.GetHashCode();

		#endregion Public methods
	}
}
