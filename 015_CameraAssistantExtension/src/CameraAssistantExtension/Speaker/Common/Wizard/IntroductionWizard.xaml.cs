/*
 * Pages a user through a fixed set of tutorial cards, built from resources in the constructor.
 * SelectedCardIndex is the single state that navigation changes. Its setter notifies the bound
 * SelectedCard, IsAtStartOfCardCollection and IsAtEndOfCardCollection. Navigation comes from the
 * Next and Previous buttons and from progress ellipses that register themselves as they
 * initialize; the ellipses are recoloured to follow the index. When the title binding updates, the
 * card description is rebuilt into runs and hyperlinks. Intro-related user settings are read and
 * saved through SpeakerManagerUserSettingService, and the time the window was open is reported
 * when it closes.
 */
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.UI.Wpf.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Speaker.Common.Config;

namespace CameraAssistantExtension.Speaker.Common.Wizard
{
    /// <summary>
    ///     This introduction wizard will display the information about Speaker Manager that is defined in the tutorial cards.
    /// </summary>
    public partial class IntroductionWizard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fill for every progress ellipse that is not the current card.
        /// </summary>
        private readonly SolidColorBrush ellipseColor =
            new SolidColorBrush(DraraDex.Grey4);

        /// <summary>
        /// Fill for the ellipse of the current card.
        /// </summary>
        private readonly SolidColorBrush selectedEllipseColor =
            new SolidColorBrush(DraraDex.Blue4);

        /// <summary>
        /// Filled in the order the ellipses raise Initialized. Position i is used as card index i
        /// in both the click handler and SetProgressIndicatorEllipses, so that order must match the
        /// card order.
        /// </summary>
        private readonly List<Ellipse> progressEllipses = new List<Ellipse>();
        /// <summary>
        /// Started in the constructor and stopped in IntroductionWizard_OnClosed to measure how
        /// long the window stayed open.
        /// </summary>
        private readonly Stopwatch windowStopwatch = new Stopwatch();
        /// <summary>
        /// Backing field for SelectedCardIndex. NavigateTutorialCards writes it directly in one
        /// branch, which bypasses the change notices.
        /// </summary>
        private int selectedCardIndex = 0;

        /// <summary>
        ///     Constructor for the wizard.
        ///     The cards that shall be displayed in the wizard are defined here. Any card can have any number of text and number
        ///     of images.
        /// </summary>
        public IntroductionWizard()
        {
            InitializeComponent();
            windowStopwatch.Start();

            // Seven cards, each with one image from resources. All but the last take their
            // description from a single resource string. The last card's description is split into
            // text and a link by GetSupportDescription.
            TutorialCards = new ObservableCollection<TutorialCard>
            {
                new TutorialCard
                {
                    // Every card have a title
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroWelcomeTitle,
                    // Every card can have as many descriptions as you want.
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroWelcomeDescription}
                    },
                    // ... and every card can have as many images as you want.
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap = ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.WelcomePageImage)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroCameraTitle,
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroCameraDescription}
                    },
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.AssociatedCameraImage)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroGroupsTitle,
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroGroupsDescription}
                    },
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.SpeakerGroupIntroduction)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroClipsTitle,
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroClipsDescription}
                    },
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.AudioClipIntroductionImage)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroAlarmTitle,
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroAlarmDescription}
                    },
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.AlarmManagerIntroduction)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroZonesTitle,
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText {DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroZonesDescription}
                    },
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.SynchronizationZoneImage)}
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroMoreTitle,
                    DescriptionTexts = GetSupportDescription(),
                    TutorialImages = new List<TutorialImage>
                    {
                        new TutorialImage {TutorialBitmap =
                            ImageHelper.ToBitmapImage(CameraAssistantExtension.Properties.Resources.UserGuideImage)}
                    }
                }
            };
            // The window is its own DataContext so the XAML can bind directly to TutorialCards,
            // SelectedCard and the start and end flags. It is set once the cards are assigned,
            // as TutorialCards raises no change.
            DataContext = this;
        }

        /// <summary>
        /// Raised through OnPropertyChanged, which is called only from the SelectedCardIndex
        /// setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<TutorialCard> TutorialCards { get; set; }

        /// <summary>
        /// The index of the card that is currently displayed.
        /// </summary>
        public int SelectedCardIndex
        {
            get => selectedCardIndex;
            // No range check is done here. Callers keep the value between 0 and
            // TutorialCards.Count - 1, because SelectedCard indexes the collection directly.
            // Notices go out for the three derived properties but not for SelectedCardIndex
            // itself.
            set
            {
                selectedCardIndex = value;
                OnPropertyChanged(nameof(IsAtEndOfCardCollection));
                OnPropertyChanged(nameof(IsAtStartOfCardCollection));
                OnPropertyChanged(nameof(SelectedCard));
            }
        }


        /// <summary>
        /// The content of the currently selected card.
        /// </summary>
        public TutorialCard SelectedCard => TutorialCards[SelectedCardIndex];

        /// <summary>
        /// Find out if the SelectedCardIndex points to the last card. When it does, the user settings
        /// are updated to record that all introduction pages have been shown.
        /// </summary>
        public bool IsAtEndOfCardCollection
        {
            // This getter has a side effect. Every read while on the last card loads the user
            // settings, sets ShownAllIntroPages and saves them again. For example, with seven
            // cards, index 6 returns true and writes the settings; index 5 returns false and
            // writes nothing.
            get
            {
                // Reaching the last card marks all introduction pages as shown.
                if (SelectedCardIndex == TutorialCards.Count() - 1)
                {
                    var speakerUserSettings =
                        new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
                    var userSettings = speakerUserSettings.GetUserSettings();
                    userSettings.ShownAllIntroPages = true;
                    speakerUserSettings.SetUserSettings(userSettings);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Find out if the SelectedCardIndex points to the first index of the stored cards.
        /// </summary>
        public bool IsAtStartOfCardCollection
        {
            get
            {
                if (SelectedCardIndex == 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// With CallerMemberName, a call without an argument sends the caller's name. The setter
        /// above always passes explicit names.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Splits the support description into plain text and a link to the online user guide.
        /// The link part is written within square brackets in the resource text.
        /// </summary>
        /// <returns>The description texts of the support card.</returns>
        [Localizable(false)] // These strings are never localized
        private List<DescriptionText> GetSupportDescription()
        {
            var list = new List<DescriptionText>();
            var completeString = CameraAssistantExtension.Properties.Resources.SpeakerIntroMoreDescription;
            // Because pre is greedy, the last bracket pair in the text is taken as the link. For
            // example, "Read [the guide] here" gives pre "Read ", link "the guide" and post "
            // here". Text without brackets does not match, and the card then gets an empty
            // description list.
            var matchObject = Regex.Match(completeString, @"(?<pre>.*)\[(?<link>.+)\](?<post>.*)");
            if (matchObject.Success)
            {
                // Groups lists the whole match first, under the name "0", which neither branch
                // picks up. It then lists pre, link and post in declaration order, so the list
                // ends up as text, link, text. An empty pre or post still adds an empty entry.
                foreach (Group matchGroup in matchObject.Groups)
                {
                    if (matchGroup.Name == "pre" || matchGroup.Name == "post")
                    {
                        list.Add(new DescriptionText
                        {
                            DescriptionString = matchGroup.Value
                        });
                    }
                    else if (matchGroup.Name == "link")
                    {
                        list.Add(new DescriptionText
                        {
                            DescriptionString = matchGroup.Value,
                            DescriptionLink = OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionSpeakerManager)
                        });
                    }
                }
            }

            return list;
        }

        #region buttons

        /// <summary>
        /// Handles both navigation buttons by comparing the sender. Any exception is passed to
        /// Tracker rather than rethrown.
        /// </summary>
        private void NavigateTutorialCards(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender == NextBtn && NextBtn.Content is string content)
                {
                    // The Next button's text decides what it does: the Next label from resources
                    // advances, and any other text closes the window.
                    if (content.Equals(CameraAssistantExtension.Properties.Resources.SpeakerIntroButtonNext))
                    {
                        // Advances only while a card remains. Setting the property sends the
                        // notices, and the ellipse at the new index is filled while the previous
                        // one is reset. For example, going from 5 to 6 highlights ellipse 6 and
                        // greys ellipse 5.
                        if (selectedCardIndex + 1 < TutorialCards.Count)
                        {
                            SelectedCardIndex += 1;
                            SetProgressIndicatorEllipses(SelectedCardIndex - 1);
                        }
                        else
                        {
                            // Writes the field directly, so no notices are raised and the index
                            // stays pinned to the last card.
                            selectedCardIndex = TutorialCards.Count - 1;
                        }
                    }
                    else
                    {
                        // GetWindow on this window returns the window itself, so this closes the
                        // wizard.
                        var window = GetWindow(this);
                        window?.Close();
                    }
                }
                else if (sender == PreviousBtn && PreviousBtn.Content is string previousName)
                {
                    if (previousName.Equals(CameraAssistantExtension.Properties.Resources.SpeakerIntroButtonPrevious))
                    {
                        // No lower bound is checked here; the index is expected to be above 0 when
                        // Previous is pressed. The ellipse at the new index is filled and the one
                        // after it is reset.
                        SelectedCardIndex -= 1;
                        SetProgressIndicatorEllipses(SelectedCardIndex + 1);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        #endregion

        #region progressIndicator functions

        /// <summary>
        /// Finds the ellipse whose DataContext equals the clicked ellipse's DataContext. That
        /// ellipse's position becomes the selected card, and every other ellipse is greyed. If
        /// several ellipses share that DataContext, the last one found sets the index. A sender
        /// that is not an Ellipse throws, and the exception goes to Tracker.
        /// </summary>
        private void ProgressIndicatorEllipsesClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                for (int i = 0; i < progressEllipses.Count(); i++)
                {
                    var data = ((FrameworkElement) sender).DataContext;
                    if (progressEllipses[i].DataContext == data)
                    {
                        ((Ellipse) sender).Fill = selectedEllipseColor;
                        SelectedCardIndex = i;
                    }
                    else
                    {
                        progressEllipses[i].Fill = ellipseColor;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Fills the ellipse at the current index first and then resets the ellipse at
        /// progressIndex. If both were the same index, that ellipse would end up grey. Both callers
        /// pass a neighbour of the current index.
        /// </summary>
        private void SetProgressIndicatorEllipses(int progressIndex)
        {
            progressEllipses[SelectedCardIndex].Fill = selectedEllipseColor;
            progressEllipses[progressIndex].Fill = ellipseColor;
        }

        #endregion progressIndicator functions

        private void ProgressIndicatorEllipses_OnInitialized(object sender, EventArgs e)
        {
            // A sender that is not an Ellipse is added as null.
            progressEllipses.Add(sender as Ellipse);
        }

        /// <summary>
        /// Checking the box turns the introduction off for this user.
        /// </summary>
        private void DontShowThisAgainCheck_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShouldShowIntroduction(false);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Unchecking the box turns it back on.
        /// </summary>
        private void DontShowThisAgainCheck_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShouldShowIntroduction(true);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Loads, changes and saves the settings on every call, each time with a new service for
        /// the current user's id, so each toggle is persisted at once.
        /// </summary>
        private void ShouldShowIntroduction(bool show)
        {
            var speakerUserSettings =
                new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            var userSettings = speakerUserSettings.GetUserSettings();
            userSettings.ShowIntroduction = show;
            speakerUserSettings.SetUserSettings(userSettings);
        }

        /// <summary>
        /// The click must land on an Image whose DataContext is a TutorialImage; anything else
        /// throws, and the outer catch reports it. Only images with a BitmapImageLink start a
        /// process. A failed start is reported by the inner catch and leaves the event unhandled.
        /// </summary>
        private void SelectedCardImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var image = (Image) e.OriginalSource;
                var tutorialImage = (TutorialImage) image.DataContext;
                if (tutorialImage.BitmapImageLink != null)
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(tutorialImage.BitmapImageLink));
                        e.Handled = true;
                    }
                    catch (Exception exception)
                    {
                        Tracker.Instance.TrackException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Rebuilds the card description when the title is updated, so that links can be embedded
        /// in the text of the card. Hyperlinks are handled on mouse up, since mouse down events are suppressed.
        /// </summary>
        private void OnTitleUpdated(object sender, DataTransferEventArgs e)
        {
            // Cleared first so that switching cards replaces the old inlines instead of adding to
            // them.
            CardDescription.Inlines.Clear();
            foreach (var descriptionText in SelectedCard.DescriptionTexts)
            {
                var run = new Run(descriptionText.DescriptionString);
                // A link becomes a Hyperlink only if it is a well-formed absolute URI. Otherwise
                // the text is shown as a plain run.
                if (descriptionText.DescriptionLink != null &&
                    Uri.IsWellFormedUriString(descriptionText.DescriptionLink, UriKind.Absolute))
                {
                    var link = new Hyperlink(run)
                    {
                        NavigateUri = new Uri(descriptionText.DescriptionLink)
                    };
                    CardDescription?.Inlines.Add(link);
                }
                else
                {
                    CardDescription?.Inlines.Add(run);
                }
            }
        }

        /// <summary>
        /// Opens hyperlinks from the description on mouse up.
        /// </summary>
        private void CardDescription_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The test compares the source's string form with the Hyperlink type name, so only
                // a source whose ToString gives that name is cast and opened.
                if (e.OriginalSource.ToString().Equals("System.Windows.Documents.Hyperlink"))
                {
                    try
                    {
                        Process.Start(
                            new ProcessStartInfo(((Hyperlink) e.OriginalSource).NavigateUri.ToString()));
                        e.Handled = true;
                    }
                    catch (Exception exception)
                    {
                        Tracker.Instance.TrackException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void IntroductionWizard_OnClosed(object sender, EventArgs e)
        {
            windowStopwatch.Stop();
            // Integer division truncates the result. For example, 119,999 ms reports 1 minute, and
            // a visit shorter than 60,000 ms reports 0.
            var minutes = windowStopwatch.ElapsedMilliseconds / 60000L;
            Tracker.Instance.TrackEvent("Time In Introduction Elapsed", "Minutes elapsed",
                minutes);
        }

        /// <summary>
        /// Sets the box to match the saved setting when it is created. It only ever checks the box;
        /// when the introduction is still enabled, the box keeps its XAML state.
        /// </summary>
        private void DontShowThisAgainCheck_OnInitialized(object sender, EventArgs e)
        {
            var speakerUserSettings =
                new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            var userSettings = speakerUserSettings.GetUserSettings();
            if (!userSettings.ShowIntroduction)
            {
                DontShowThisAgainCheck.IsChecked = true;
            }
        }
    }

    /// <summary>
    /// Data for one wizard page: a title, description parts that OnTitleUpdated turns into runs or
    /// hyperlinks, and its images.
    /// </summary>
    public class TutorialCard
    {
        public string TitleText { get; set; }
        public List<DescriptionText> DescriptionTexts { get; set; }
        public List<TutorialImage> TutorialImages { get; set; }
    }

    /// <summary>
    /// An image shown on a card. When BitmapImageLink is set, clicking the image opens that link.
    /// </summary>
    public class TutorialImage
    {
        public BitmapImage TutorialBitmap { get; set; }
        public string BitmapImageLink { get; set; }
    }
}
