/*
 * A WPF window that steps the user through a fixed series of tutorial cards, each with a title,
 * description fragments and an image, and binds to itself as its data context. The Next, Previous
 * and Finish controls and the clickable progress ellipses all move the selection by changing
 * SelectedCardIndex, which raises change notifications for the selected card and the start and end
 * flags; the ellipse fills are repainted in code. When the title binding updates, the description
 * area is rebuilt from the selected card's fragments. Per-user settings are read and written
 * through a settings service keyed by the current user id, and the time spent in the window is
 * reported on close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CameraAssistantExtension.Speaker.Common.Config;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.Util;
using Application = System.Windows.Application;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace CameraAssistantExtension.Speaker.Admin.Wizard
{
    /// <summary>
    /// Interaction logic for IntroductionWizard.xaml
    /// </summary>
    public partial class IntroductionWizard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fill for the ellipse of the current card; every other ellipse is painted DarkGray.
        /// </summary>
        private readonly SolidColorBrush selectedEllipseColor = new SolidColorBrush(Color.FromRgb(0, 157, 220));
        /// <summary>
        /// Filled by ProgressIndicatorEllipses_OnInitialized in the order the ellipses initialize.
        /// Code here indexes it with card indices, so entry i must belong to TutorialCards[i].
        /// </summary>
        private readonly List<Ellipse> progressEllipses = new List<Ellipse>();
        /// <summary>
        /// Backing field for SelectedCardIndex. Writing it directly, as one branch of
        /// NavigateTutorialCards does, raises no change notifications.
        /// </summary>
        private int selectedCardIndex = 0;
        /// <summary>
        /// Started in the constructor and stopped in IntroductionWizard_OnClosed, so it measures
        /// the window's whole lifetime.
        /// </summary>
        private Stopwatch windowStopwatch = new Stopwatch();

        public event PropertyChangedEventHandler PropertyChanged;

        public IntroductionWizard()
        {
            InitializeComponent();
            windowStopwatch.Start();
            // Seven cards in display order; the progress ellipses and the card indices have to
            // match this order.
            TutorialCards = new ObservableCollection<TutorialCard>
            {
                new TutorialCard
                {
                    TitleText = $"Welcome to the speaker manager!",
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText()
                        {
                            DescriptionString = "Let's show you what you can do with the speaker manager. Click Next to begin."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            // Each image comes from a project resource converted by ToBitmapImage;
                            // the cards here set only TutorialBitmap.
                            TutorialBitmap = Properties.Resources.WelcomePageImage.ToBitmapImage()
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = $"Access speakers related to your camera",
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText()
                        {
                            DescriptionString = "Connect cameras to a speaker or speaker groups, and you can access speakers from the live view. You no longer need to find your speakers manually."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.AssociatedCameraImage.ToBitmapImage()
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = $"Send audio to a group of speakers",
                    DescriptionTexts = new List<DescriptionText>
                    {
                        new DescriptionText()
                        {
                            DescriptionString = "Send audio to many speakers with a single click. Use the groups already defined in the system."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.SpeakerGroupIntroduction.ToBitmapImage()
                        }
                    }
                },
                new TutorialCard()
                {
                    TitleText = "Easy management of audio clips",
                    DescriptionTexts = new List<DescriptionText>()
                    {
                        new DescriptionText()
                        {
                            DescriptionString = "Set up your local audio clip library and upload audio clips to your speakers with a single click."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.AudioClipIntroductionImage.ToBitmapImage()
                        }
                    },
                },
                new TutorialCard()
                {
                    TitleText = $"Take immediate action with your speakers",
                    DescriptionTexts = new List<DescriptionText>()
                    {
                        new DescriptionText()
                        {
                            DescriptionString = $"Respond quickly to an alarm without leaving the Alarm Manager."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.AlarmManagerIntroduction.ToBitmapImage()
                        }
                    },
                },
                new TutorialCard()
                {
                    TitleText = $"Synchronization zones",
                    DescriptionTexts = new List<DescriptionText>()
                    {
                        new DescriptionText()
                        {
                            DescriptionString = $"If you want to use your audio system for background music, the speaker manager can help you set up zones to synchronize the audio between your speakers."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.SynchronizationZoneImage.ToBitmapImage()
                        }
                    },
                },
                new TutorialCard()
                {
                    TitleText = $"Want to learn more?",
                    DescriptionTexts = new List<DescriptionText>()
                    {
                        new DescriptionText()
                        {
                            // The last card's text is split into three fragments so OnTitleUpdated
                            // can render the middle one, which has a link, as a hyperlink between
                            // two plain runs.
                            DescriptionString = $"Go to the "
                        },
                        new DescriptionText()
                        {
                            DescriptionString = "technical support guide",
                            DescriptionLink = OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionSpeakerManager)
                        },
                        new DescriptionText()
                        {
                            DescriptionString = $" if you want to learn more about how to set up and use the speaker manager."
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = Properties.Resources.UserGuideImage.ToBitmapImage()
                        }
                    },
                }
            };
            // DataContext is set only after TutorialCards is filled. The TutorialCards property
            // raises no change notification, so bindings must first resolve against a populated
            // collection.
            DataContext = this;
        }

        /// <summary>
        /// Plain auto-property. Replacing the collection after DataContext is set would not notify
        /// the bindings.
        /// </summary>
        public ObservableCollection<TutorialCard> TutorialCards { get; set; }
       

        /// <summary>
        /// The setter does no range check and does not notify for its own name. It raises
        /// notifications for the three properties derived from it, so bindings re-read the selected
        /// card and the start and end flags.
        /// </summary>
        public int SelectedCardIndex
        {
            get => selectedCardIndex;
            set
            {
                selectedCardIndex = value;
                // These strings must match the property names exactly, or the bound elements will
                // not refresh.
                OnPropertyChanged("IsAtEndOfCardCollection");
                OnPropertyChanged("IsAtStartOfCardCollection");
                OnPropertyChanged("SelectedCard");
            }
        }

        /// <summary>
        /// Read-only view over TutorialCards; an index outside 0..Count-1 throws when this is read.
        /// </summary>
        public TutorialCard SelectedCard {get => TutorialCards[SelectedCardIndex]; }
        public bool IsAtEndOfCardCollection
        {
            get
            {
                // With seven cards this is true only at index 6. Every read at that index also
                // loads the user settings, sets ShownAllIntroPages and saves them, so bindings
                // that re-read the flag repeat the write.
                if (SelectedCardIndex == TutorialCards.Count() - 1)
                {
                    SpeakerManagerUserSettingService userSettingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
                    UserSettings userSettings = userSettingService.GetUserSettings();
                    userSettings.ShownAllIntroPages = true;
                    userSettingService.SetUserSettings(userSettings);
                    return true;
                }

                return false;
            }
        }
        public bool IsAtStartOfCardCollection
        {
            get
            {
                // True only for index 0. Unlike the end flag, it has no side effects.
                if (SelectedCardIndex == 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given; the calls in this
        /// class all pass explicit names.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Picks the action from the text of the sender's content, so the sender must be a
        /// ContentControl whose Content is a TextBlock. Any other shape fails the cast, and the
        /// exception is tracked instead of thrown. The comparisons are exact and case-sensitive.
        /// </summary>
        private void NavigateTutorialCards(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (((TextBlock)((ContentControl)sender).Content).Text == "Next")
                {
                    // Example with seven cards at index 5: 5 + 1 < 7, so the index becomes 6,
                    // ellipse 6 is colored and ellipse 5, the old index, turns gray.
                    if (selectedCardIndex + 1 < TutorialCards.Count)
                    {
                        SelectedCardIndex += 1;
                        SetProgressIndicatorEllipses(SelectedCardIndex - 1);
                    }
                    else
                    {
                        // At the last card the index is pinned through the field, so no
                        // notifications are raised and the ellipses are left unchanged.
                        selectedCardIndex = TutorialCards.Count - 1;
                    }
                }
                else if (((TextBlock)((ContentControl)sender).Content).Text == "Previous")
                {
                    SelectedCardIndex -= 1;
                    // Passes the old index, which is the new index plus one, so that card's
                    // ellipse turns gray while the new current one is colored.
                    SetProgressIndicatorEllipses(SelectedCardIndex + 1);
                } else if (((TextBlock)((ContentControl) sender).Content).Text == "Finish")
                {
                    // Since this class is itself a Window, GetWindow returns this instance, and
                    // Finish closes the wizard.
                    Window window = Window.GetWindow(this);
                    window?.Close();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Finds the clicked ellipse's card by comparing its DataContext by reference with each
        /// registered ellipse's DataContext. The matching position becomes the selection, and every
        /// other ellipse is grayed.
        /// </summary>
        private void ProgressIndicatorEllipsesClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                for (int i = 0; i < progressEllipses.Count(); i++)
                {
                    // The clicked element's DataContext is its TutorialCard. It is read on every
                    // pass, but the value is the same each time.
                    object tutorialCard = ((FrameworkElement)sender).DataContext;

                    if (progressEllipses[i].DataContext == tutorialCard)
                    {
                        ((Ellipse)sender).Fill = selectedEllipseColor;
                        // Goes through the property so the card view and the start and end flags
                        // refresh.
                        SelectedCardIndex = i;
                    }
                    else
                    {
                        progressEllipses[i].Fill = Brushes.DarkGray;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }


        /// <summary>
        /// Both indices must be valid positions in progressEllipses. It colors the current card's
        /// ellipse and grays the one at progressIndex.
        /// </summary>
        private void SetProgressIndicatorEllipses(int progressIndex)
        {
            progressEllipses[SelectedCardIndex].Fill = selectedEllipseColor;
            progressEllipses[progressIndex].Fill = Brushes.DarkGray;
        }

        private void ProgressIndicatorEllipses_OnInitialized(object sender, EventArgs e)
        {
            // The "as" cast adds null if the sender is not an Ellipse.
            progressEllipses.Add(sender as Ellipse);
        }

        /// <summary>
        /// Checking the box stores ShowIntroduction = false for the current user.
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
        /// Unchecking restores ShowIntroduction = true.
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
        /// Builds a new service for the current user id, loads the settings, changes one flag and
        /// writes them all back. Any other field changed elsewhere in the meantime is overwritten
        /// with the loaded values.
        /// </summary>
        private void ShouldShowIntroduction(bool show)
        {
            SpeakerManagerUserSettingService userSettingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            UserSettings userSettings = userSettingService.GetUserSettings();
            userSettings.ShowIntroduction = show;
            userSettingService.SetUserSettings(userSettings);
        }

        /// <summary>
        /// Expects the click to originate on an Image whose DataContext is a TutorialImage. The
        /// outer catch covers the casts, and the inner catch covers launching the link.
        /// </summary>
        private void SelectedCardImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image cardImage = (Image)e.OriginalSource;
                TutorialImage tutorialCardImage = (TutorialImage)cardImage.DataContext;

                // Images without a BitmapImageLink ignore the click and leave the event unhandled.
                if (tutorialCardImage.BitmapImageLink != null)
                {
                    try
                    {
                        // Hands the link string to Process.Start. The event is marked handled only
                        // if the start does not throw.
                        System.Diagnostics.Process.Start(tutorialCardImage.BitmapImageLink);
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
        /// Runs when the title binding's target updates, which happens whenever the selected card
        /// changes. It clears the description and rebuilds it from that card's fragments in order.
        /// </summary>
        private void OnTitleUpdated(object sender, DataTransferEventArgs e)
        {
            CardDescription.Inlines.Clear();

            foreach (DescriptionText description in SelectedCard.DescriptionTexts)
            {
                Run descriptionString = new Run(description.DescriptionString);

                // Only a non-null link that is a well-formed absolute URI becomes a hyperlink. Any
                // other fragment is added as plain text, so a malformed link shows its text
                // without a link.
                if (description.DescriptionLink != null && Uri.IsWellFormedUriString(description.DescriptionLink, UriKind.Absolute))
                {
                    Hyperlink descriptionLink = new Hyperlink(descriptionString)
                    {
                        NavigateUri = new Uri(description.DescriptionLink)
                    };
                    CardDescription.Inlines.Add(descriptionLink);
                }
                else
                {
                    CardDescription.Inlines.Add(descriptionString);
                }
            }
        }

        /// <summary>
        /// Opens a clicked hyperlink's NavigateUri. The hyperlink is detected by comparing the
        /// original source's ToString with the type's full name, which a Hyperlink returns because
        /// it does not override ToString.
        /// </summary>
        private void CardDescription_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click on the plain runs produces a different string and is ignored.
                if (e.OriginalSource.ToString() == "System.Windows.Documents.Hyperlink")
                {
                    try
                    {
                        System.Diagnostics.Process.Start(((Hyperlink)e.OriginalSource).NavigateUri.ToString());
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
            // Integer division truncates. For example, 119,999 ms reports 1 minute, and any stay
            // under 60,000 ms reports 0.
            long minutesInWindow = windowStopwatch.ElapsedMilliseconds / 60000;
            Tracker.Instance.TrackEvent("Time In Introduction Elapsed", "Minutes elapsed", minutesInWindow);
        }

        /// <summary>
        /// Sets the checkbox from the stored setting when it is created. It only ever sets it to
        /// checked and otherwise leaves the default state.
        /// </summary>
        private void DontShowThisAgainCheck_OnInitialized(object sender, EventArgs e)
        {
            SpeakerManagerUserSettingService userSettingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            UserSettings userSettings = userSettingService.GetUserSettings();
            if (!userSettings.ShowIntroduction)
            {
                DontShowThisAgainCheck.IsChecked = true;
            }
        }
    }
}
