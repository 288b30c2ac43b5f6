/*
 * Runs a step-by-step introduction window for the speaker features. The constructor builds seven
 * tutorial cards, each with a title, description parts and an image, and the window then binds to
 * itself. Next, Previous and Finish clicks, and clicks on the progress ellipses, move
 * SelectedCardIndex; its setter makes the bindings reread the selected card and the start and end
 * flags, while the ellipse colors are changed by hand. Per-user settings record whether the
 * introduction should show again and whether the last card was reached, and closing the window
 * tracks how many whole minutes it stayed open.
 */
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
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.UI.Wpf;
using CameraAssistantExtension.Speaker.Common.Config;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Window = System.Windows.Window;

namespace CameraAssistantExtension.Speaker.Legacy.Wizard
{
    public partial class IntroductionWizard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fill for the ellipse of the current card; the other ellipses are set to
        /// Brushes.DarkGray.
        /// </summary>
        private readonly SolidColorBrush selectedEllipseColor = new SolidColorBrush(Color.FromRgb(0, 157, 220));

        /// <summary>
        /// Filled by ProgressIndicatorEllipses_OnInitialized as each ellipse is created, in
        /// creation order; a position in this list is used as a card index, so the ellipses must be
        /// created in card order.
        /// </summary>
        private readonly List<System.Windows.Shapes.Ellipse> progressEllipses = new List<System.Windows.Shapes.Ellipse>();
        /// <summary>
        /// Backing field of SelectedCardIndex; writing it directly skips the change notifications.
        /// </summary>
        private int selectedCardIndex = 0;

        /// <summary>
        /// Started in the constructor and stopped in IntroductionWizard_OnClosed to measure how
        /// long the window stayed open.
        /// </summary>
        private Stopwatch windowStopwatch = new Stopwatch();

        public IntroductionWizard()
        {
            InitializeComponent();

            windowStopwatch.Start();

            // The order here is the order the user steps through; the last card's description
            // comes from GetSupportDescription so it can hold a link.
            TutorialCards = new ObservableCollection<TutorialCard>()
            {
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroWelcomeTitle,
                    DescriptionTexts = new List<DescriptionText>()
                    {
                        new DescriptionText()
                        {
                            DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroWelcomeDescription
                        }
                    },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            // ToBitmapImage turns each embedded resource image into a WPF
                            // BitmapImage that the card template can bind to.
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.WelcomePageImage.ToBitmapImage()
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroCameraTitle,
                    DescriptionTexts = new List<DescriptionText>()
                     {
                         new DescriptionText()
                         {
                             DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroCameraDescription
                         }
                     },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.AssociatedCameraImage.ToBitmapImage()
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroGroupsTitle,
                    DescriptionTexts = new List<DescriptionText>()
                     {
                         new DescriptionText()
                         {
                             DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroGroupsDescription
                         }
                     },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.SpeakerGroupIntroduction.ToBitmapImage(),
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroClipsTitle,
                    DescriptionTexts = new List<DescriptionText>()
                     {
                         new DescriptionText()
                         {
                             DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroClipsDescription
                         }
                     },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.AudioClipIntroductionImage.ToBitmapImage(),
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroAlarmTitle,
                    DescriptionTexts = new List<DescriptionText>()
                     {
                         new DescriptionText()
                         {
                             DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroAlarmDescription
                         }
                     },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.AlarmManagerIntroduction.ToBitmapImage(),
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroZonesTitle,
                    DescriptionTexts = new List<DescriptionText>()
                     {
                         new DescriptionText()
                         {
                             DescriptionString = CameraAssistantExtension.Properties.Resources.SpeakerIntroZonesDescription
                         }
                     },
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.SynchronizationZoneImage.ToBitmapImage(),
                        }
                    }
                },
                new TutorialCard
                {
                    TitleText = CameraAssistantExtension.Properties.Resources.SpeakerIntroMoreTitle,
                    DescriptionTexts = GetSupportDescription(),
                    TutorialImages = new List<TutorialImage>()
                    {
                        new TutorialImage()
                        {
                            TutorialBitmap = CameraAssistantExtension.Properties.Resources.UserGuideImage.ToBitmapImage(),
                        }
                    }
                }
            };
            // Set after TutorialCards is filled; bindings resolve against this window's own
            // properties, such as TutorialCards and SelectedCard.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<TutorialCard> TutorialCards { get; set; }
        /// <summary>
        /// The setter raises change notifications only for the properties derived from the index,
        /// not for SelectedCardIndex itself.
        /// </summary>
        public int SelectedCardIndex
        {
            get
            {
                return selectedCardIndex;
            }
            set
            {
                selectedCardIndex = value;
                OnPropertyChanged(nameof(IsAtEndOfCardCollection));
                OnPropertyChanged(nameof(IsAtStartOfCardCollection));
                OnPropertyChanged(nameof(SelectedCard));
            }
        }

        /// <summary>
        /// Indexes straight into TutorialCards, so an index below zero, or at or past Count, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TutorialCard SelectedCard => TutorialCards[SelectedCardIndex];

        /// <summary>
        /// Reading this on the last card also saves ShownAllIntroPages = true for the current user.
        /// Each time a binding rereads it while the index is on the last card (index 6 of seven),
        /// the settings are written again.
        /// </summary>
        public bool IsAtEndOfCardCollection
        {
            get
            {
                if (SelectedCardIndex == TutorialCards.Count() - 1)
                {
                    // Keep track of if user went to end of intro cards.
                    var settingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
                    var userSettings = settingService.GetUserSettings();
                    userSettings.ShownAllIntroPages = true;
                    settingService.SetUserSettings(userSettings);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True only at index 0; bindings reread it whenever SelectedCardIndex is set.
        /// </summary>
        public bool IsAtStartOfCardCollection
        {
            get
            {
                if (SelectedCardIndex == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// CallerMemberName supplies propertyName when this is called from a property with no
        /// argument; the SelectedCardIndex setter passes names explicitly for the derived
        /// properties.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Splits the localized text around one bracketed part: "See the [guide] here" gives "See
        /// the ", then "guide" carrying the online guide URL, then " here". The whole-match group
        /// is named "0" and matches neither name, so it is skipped, and the named groups come in
        /// the order pre, link, post. Text with no brackets gives an empty list, so the card shows
        /// no description.
        /// </summary>
        [Localizable(false)]
        private List<DescriptionText> GetSupportDescription()
        {
            var descriptionList = new List<DescriptionText>();
            var regexObj = Regex.Match(CameraAssistantExtension.Properties.Resources.SpeakerIntroMoreDescription, @"(?<pre>.*)\[(?<link>.+)\](?<post>.*)");

            if (regexObj.Success)
            {
                foreach (Group matchGroup in regexObj.Groups)
                {
                    if (matchGroup.Name == "pre" || matchGroup.Name == "post")
                    {
                        descriptionList.Add(new DescriptionText()
                        {
                            DescriptionString = matchGroup.Value
                        });
                    }
                    else if (matchGroup.Name == "link")
                    {
                        descriptionList.Add(new DescriptionText()
                        {
                            DescriptionString = matchGroup.Value,
                            DescriptionLink = OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionSpeakerManager)
                        });
                    }
                }
            }

            return descriptionList;
        }

        /// <summary>
        /// Tells the buttons apart by comparing the clicked TextBlock's text with the localized
        /// captions, so the captions in the XAML must equal these resource strings. A sender that
        /// is not a ContentControl holding a TextBlock throws InvalidCastException, which the catch
        /// tracks.
        /// </summary>
        private void NavigateTutorialCards(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (((TextBlock)((ContentControl)sender).Content).Text == CameraAssistantExtension.Properties.Resources.SpeakerIntroButtonNext)
                {
                    // From index 2 of 7, Next moves to 3, colors ellipse 3 and grays ellipse 2,
                    // the old index.
                    if (selectedCardIndex + 1 < TutorialCards.Count)
                    {
                        SelectedCardIndex++;
                        SetProgressIndicatorEllipses(SelectedCardIndex - 1);
                    }
                    else
                    {
                        // On the last card, Next keeps the index there by writing the field, so no
                        // notifications fire.
                        selectedCardIndex = TutorialCards.Count - 1;
                    }
                }
                else if (((TextBlock)((ContentControl)sender).Content).Text == CameraAssistantExtension.Properties.Resources.SpeakerIntroButtonPrevious)
                {
                    // Previous grays the ellipse of the card just left, which is one above the new
                    // index.
                    SelectedCardIndex--;
                    SetProgressIndicatorEllipses(SelectedCardIndex + 1);
                }
                else if (((TextBlock)((ContentControl)sender).Content).Text == CameraAssistantExtension.Properties.Resources.SpeakerIntroButtonFinish)
                {
                    // GetWindow on a Window returns that window, so this closes the introduction
                    // itself.
                    var window = Window.GetWindow(this);
                    window?.Close();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Compares the clicked ellipse's DataContext with each stored ellipse's DataContext. The
        /// match is colored and its list position becomes the card index, and every other ellipse
        /// is grayed.
        /// </summary>
        private void ProgressIndicatorEllipsesClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                for (var i = 0; i < progressEllipses.Count(); i++)
                {
                    var dataContext = ((FrameworkElement)sender).DataContext;
                    if (progressEllipses[i].DataContext == dataContext)
                    {
                        ((System.Windows.Shapes.Ellipse)sender).Fill = selectedEllipseColor;
                        SelectedCardIndex = i;
                    }
                    else
                    {
                        progressEllipses[i].Fill = Brushes.DarkGray;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Colors the ellipse at the current index and grays the one at progressIndex, the card
        /// that was selected before.
        /// </summary>
        private void SetProgressIndicatorEllipses(int progressIndex)
        {
            progressEllipses[SelectedCardIndex].Fill = selectedEllipseColor;
            progressEllipses[progressIndex].Fill = Brushes.DarkGray;
        }

        private void ProgressIndicatorEllipses_OnInitialized(object sender, EventArgs e)
        {
            // Runs once per ellipse as it is created, so the list follows creation order.
            progressEllipses.Add(sender as System.Windows.Shapes.Ellipse);
        }

        /// <summary>
        /// Checking saves ShowIntroduction = false, and unchecking below saves true, both through
        /// ShouldShowIntroduction.
        /// </summary>
        private void DontShowThisAgainCheck_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShouldShowIntroduction(false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DontShowThisAgainCheck_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShouldShowIntroduction(true);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Reads the current user's whole settings object through a new service instance, changes
        /// only ShowIntroduction, and writes the whole object back.
        /// </summary>
        private void ShouldShowIntroduction(bool show)
        {
            var settingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            var userSettings = settingService.GetUserSettings();
            userSettings.ShowIntroduction = show;
            settingService.SetUserSettings(userSettings);
        }

        /// <summary>
        /// Opens the image's link only when BitmapImageLink is set. The casts throw, and the
        /// exception is tracked, if the clicked element is not an Image bound to a TutorialImage.
        /// </summary>
        private void SelectedCardImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var image = (Image)e.OriginalSource;
                var tutorialImage = (TutorialImage)image.DataContext;

                if (tutorialImage.BitmapImageLink != null)
                {
                    try
                    {
                        // Starts the link string as a process; a failure is tracked here and the
                        // event stays unhandled.
                        Process.Start(new ProcessStartInfo(tutorialImage.BitmapImageLink));
                        e.Handled = true;
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Runs when a binding target update fires on the title, which follows each SelectedCard
        /// change. It rebuilds the description inlines from the new card's parts, in order.
        /// </summary>
        private void OnTitleUpdated(object sender, DataTransferEventArgs e)
        {
            CardDescription.Inlines.Clear();

            foreach (var descriptionText in SelectedCard.DescriptionTexts)
            {
                var run = new Run(descriptionText.DescriptionString);

                // Only an absolute, well-formed link becomes a Hyperlink; any other part,
                // including one with a malformed link, stays plain text.
                if (descriptionText.DescriptionLink != null && Uri.IsWellFormedUriString(descriptionText.DescriptionLink, UriKind.Absolute))
                {
                    var hyperLink = new Hyperlink(run)
                    {
                        NavigateUri = new Uri(descriptionText.DescriptionLink)
                    };
                    CardDescription.Inlines.Add(hyperLink);
                }
                else
                {
                    CardDescription.Inlines.Add(run);
                }
            }
        }

        private void CardDescription_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The test compares the source's ToString result with the Hyperlink type name,
                // then starts the hyperlink's NavigateUri as a process.
                if (e.OriginalSource.ToString() == "System.Windows.Documents.Hyperlink")
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(((Hyperlink)e.OriginalSource).NavigateUri.ToString()));
                        e.Handled = true;
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void IntroductionWizard_OnClosed(object sender, EventArgs e)
        {
            windowStopwatch.Stop();

            // Integer division keeps whole minutes only: 150000 ms gives 2, and anything under
            // 60000 ms gives 0.
            var minutesOpen = windowStopwatch.ElapsedMilliseconds / 60000;
            Tracker.Instance.TrackEvent("Time In Introduction Elapsed", "Minutes elapsed", minutesOpen);
        }

        /// <summary>
        /// Checks the box when the stored setting turns the introduction off; otherwise the box
        /// keeps its XAML state.
        /// </summary>
        private void DontShowThisAgainCheck_OnInitialized(object sender, EventArgs e)
        {
            var settingService = new SpeakerManagerUserSettingService(new XProtectUserService().GetUserId());
            var userSettings = settingService.GetUserSettings();
            if (userSettings.ShowIntroduction == false)
            {
                DontShowThisAgainCheck.IsChecked = true;
            }
        }
    }
}
