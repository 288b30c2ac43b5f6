/*
 * Shows still images and animated GIFs in one image control. Every value assigned to Source goes
 * through the dependency-property callback into OnSourceChanged. A still bitmap is passed straight
 * to the base Image.Source. A GIF is confirmed by its file extension and by decoding it, and is
 * then handed to PrepareAnimation. PrepareAnimation starts an Int32Animation on FrameIndex, and
 * each new index makes ChangingFrameIndex draw the matching decoded frame. Decoder and IsAnimating
 * are the state shared between these two paths.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CameraAssistantExtension.Speaker.Common.MediaList
{
    /// <summary>
    /// Image control that displays animated GIFs as well as still images in the list view.
    /// </summary>
    [Localizable(false)] // Those strings never need to be localized
    public class AnimatedImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// This hides the base Source with its own dependency property, so every assignment passes
        /// through OnSourceChanged. The picture actually drawn is the base Image.Source, which is
        /// written here for still images and per frame by ChangingFrameIndex.
        /// </summary>
        public ImageSource Source
        {
            get => (ImageSource) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Holds the decoded GIF frames that ChangingFrameIndex indexes into; it is replaced each
        /// time a new GIF is prepared.
        /// </summary>
        private GifBitmapDecoder Decoder { get; set; }
        /// <summary>
        /// True once a frame animation has started and false after a still image replaces it, so
        /// that frame ticks from an earlier GIF no longer overwrite the still image.
        /// </summary>
        private bool IsAnimating { get; set; }

        protected virtual void OnSourceChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            // Only BitmapImage values are handled; null or any other ImageSource type leaves the
            // currently drawn picture as it was.
            if (eventArgs.NewValue is BitmapImage newValue)
            {
                if (IsAnimatedGifImage(newValue))
                {
                    PrepareAnimation(newValue);
                }
                else
                {
                    base.Source = newValue;
                    IsAnimating = false;
                }
            }
        }

        /// <summary>
        /// Runs for each FrameIndex value the animation produces. Casting to the base Image writes
        /// the base Source rather than this class's property, so a frame swap does not re-enter
        /// OnSourceChanged.
        /// </summary>
        private static void ChangingFrameIndex(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(dependencyObject is AnimatedImage animatedGifImage) || !animatedGifImage.IsAnimating)
            {
                return;
            }

            ((System.Windows.Controls.Image) animatedGifImage).Source =
                animatedGifImage.Decoder.Frames[(int) eventArgs.NewValue];
            animatedGifImage.InvalidateVisual();
        }

        private static void OnSourceChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            ((AnimatedImage) dependencyObject).OnSourceChanged(eventArgs);
        }

        /// <summary>
        /// Maps an option name to its metadata flag. Any name it does not know yields None, which
        /// adds nothing when the results are OR-ed together.
        /// </summary>
        private static FrameworkPropertyMetadataOptions GetOption(string option)
        {
            switch (option)
            {
                case nameof(FrameworkPropertyMetadataOptions.AffectsRender):
                    return FrameworkPropertyMetadataOptions.AffectsRender;
                case nameof(FrameworkPropertyMetadataOptions.AffectsMeasure):
                    return FrameworkPropertyMetadataOptions.AffectsMeasure;
                default:
                    return FrameworkPropertyMetadataOptions.None;
            }
        }

        /// <summary>
        /// Basic animation logic: change frame every 100 milliseconds and
        /// repeat the GIF's frames forever.
        /// </summary>
        /// <param name="aBitmapImage">The gif file that we have read from disk</param>
        private void PrepareAnimation(BitmapImage aBitmapImage)
        {
            Decoder = new GifBitmapDecoder(aBitmapImage.UriSource, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);

            // The duration gives 100 ms per frame. For example, a 20-frame GIF runs the index from
            // 0 to 19 over 2 seconds and then repeats. A single-frame GIF gets To = 0 and a 0.1 s
            // duration.
            var animation = new Int32Animation
            {
                Duration = new Duration(TimeSpan.FromSeconds(Decoder.Frames.Count / 10.0)),
                FillBehavior = FillBehavior.Stop,
                From = 0,
                By = 1,
                To = Decoder.Frames.Count - 1,
                RepeatBehavior = RepeatBehavior.Forever
            };

            BeginAnimation(FrameIndexProperty, animation);
            IsAnimating = true;
        }

        private bool PathEndsWithGif(string pathToCheck)
        {
            return pathToCheck.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// A .gif ending on the URI is not enough on its own: the file is also decoded and must
        /// produce a GifBitmapDecoder. A GIF with only one frame also passes this check. A
        /// BitmapImage without a UriSource is treated as still.
        /// </summary>
        private bool IsAnimatedGifImage(BitmapImage bitmapImage)
        {
            if (bitmapImage.UriSource == null || !PathEndsWithGif(bitmapImage.UriSource.ToString()))
            {
                return false;
            }

            var bitmapDecoder = CreateBitmapDecoder(bitmapImage);

            return bitmapDecoder is GifBitmapDecoder;
        }

        private BitmapDecoder CreateBitmapDecoder(BitmapImage bitmapImage)
        {
            return BitmapDecoder.Create(bitmapImage.UriSource, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
        }

        /// <summary>
        /// Defaults to 0 and is driven by the animation from PrepareAnimation. ChangingFrameIndex
        /// maps each value to a decoded frame.
        /// </summary>
        public static readonly DependencyProperty FrameIndexProperty =
            DependencyProperty.Register("FrameIndex", typeof(int), typeof(AnimatedImage),
                new UIPropertyMetadata(0, ChangingFrameIndex));

        /// <summary>
        /// Any change marks the control for a new measure and render, and OnSourceChanged decides
        /// what is actually shown.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source",
            typeof(ImageSource),
            typeof(AnimatedImage),
            new FrameworkPropertyMetadata(null,
                GetOption(nameof(FrameworkPropertyMetadataOptions.AffectsRender)) |
                GetOption(nameof(FrameworkPropertyMetadataOptions.AffectsMeasure)), OnSourceChanged));
    }
}
