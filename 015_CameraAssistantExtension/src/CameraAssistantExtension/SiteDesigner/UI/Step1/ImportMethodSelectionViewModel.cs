/*
 * Backs the first wizard step, where the user imports a site design either by typing an access
 * code or by picking a local .asds file. Both paths write into the shared wizard data and clear
 * what the other path left there, then raise IsValidChanged so the wizard can check the step
 * again. SharedData must be assigned before a code is typed or a file is opened, because both
 * paths dereference it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner.Api;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;

namespace CameraAssistantExtension.SiteDesigner.UI.Step1
{
    internal class ImportMethodSelectionViewModel : ObservableObject
    {
        [Localizable(false)]
        private const string AccessCodeRegexPattern = @"^[\d|A-Z]{4}-[\d|A-Z]{4}-[\d|A-Z]{4}$";
        [Localizable(false)]
        private const string DescriptionTextRegexPattern = @"(?<pre>.*)\[(?<link>.+)\](?<post>.*)";
        [Localizable(false)]
        private static readonly string FileFilter = Resources.SiteDesignerStep1ProjectFileFilterPrefix + " (*.asds)|*.asds";
        private string accessCodeInput;
        private string fileNameTextBoxInput;

        public event EventHandler IsValidChanged;
        public event EventHandler ShowLastResultsRequested;

        public static string DocumentationUrl => OptimizerUserGuide.GetOnlineGuideUrl();

        public static string SiteDesignerUrl => SiteDesignerDefinitions.SiteDesignerUrl;

        public bool IsValid
        {
            // A non-empty access code takes precedence, and then only its format counts. Without a
            // code, the step is valid once file content has been loaded.
            get
            {
                if (!string.IsNullOrEmpty(AccessCodeInput))
                {
                    return Regex.Match(accessCodeInput, AccessCodeRegexPattern).Success;
                }

                return !string.IsNullOrEmpty(SharedData.SiteDesignerFileContent);
            }
        }

        public string DescriptionTextPrefix { get; private set; }
        public string DescriptionTextSuffix { get; private set; }
        public string DescriptionTextLinkText { get; private set; }

        public string AccessCodeInput
        {
            get => accessCodeInput ?? string.Empty;
            set
            {
                // Null assignments are ignored entirely.
                if (value != null)
                {
                    SetProperty(ref accessCodeInput, value);
                    OnPropertyChanged(nameof(IsValid));
                    // Typing a code discards any previously opened file and parsed design.
                    ClearImport();
                    // Only a code that matches the pattern reaches the shared data, so a partly
                    // typed code leaves AccessCode empty.
                    SharedData.AccessCode = IsValid ? accessCodeInput : string.Empty;
                    IsValidChanged.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string FileNameTextBoxInput
        {
            get => fileNameTextBoxInput ?? string.Empty;
            set => SetProperty(ref fileNameTextBoxInput, value);
        }

        /// <summary>
        /// Checks the disk on every read of the property.
        /// </summary>
        public bool ShowLastResultsLink => File.Exists(SiteDesignerDefinitions.LastReportCacheLocation);

        public SdRoot SiteDesign { get; set; }
        public SiteDesignImportWizardData SharedData { get; set; }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. Exceptions are sent to the
        /// tracker and not rethrown, so a failed action leaves the UI running.
        /// </summary>
        public ICommand OpenDocumentationCommand => new RelayCommand(() =>
        {
            try
            {
                OptimizerUserGuide.OpenOnlinePage(OptimizerUserGuide.SiteDesignerIntegration);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Open Documentation");
            }
        });
        public ICommand NotifyLastResultsRequestedCommand => new RelayCommand(() =>
        {
            try
            {
                ShowLastResultsRequested?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Notify Last Results Requested");
            }
        });
        public ICommand OpenSiteDesignerCommand => new RelayCommand(() =>
        {
            try
            {
                Process.Start(SiteDesignerUrl);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Open Site Designer");
            }
        });
        public ICommand OpenDesignFileDialogCommand => new RelayCommand(() =>
        {
            try
            {
                OpenLocalDesignFile();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Open Design File Dialog");
            }
        });
                
        public ImportMethodSelectionViewModel()
        {
            SetDescriptionText();
        }
        
        public void OpenLocalDesignFile()
        {
            var localDesignDialog = new OpenFileDialog
            {
                Filter = FileFilter,
                FilterIndex = 1,
                RestoreDirectory = true,
            };
            // A cancelled dialog changes nothing.
            if (localDesignDialog.ShowDialog() == true)
            {
                ClearImport();
                // This setter runs ClearImport again, empties SharedData.AccessCode and raises
                // IsValidChanged. The file name must therefore be set afterwards, or it would be
                // blanked.
                AccessCodeInput = string.Empty;
                FileNameTextBoxInput = localDesignDialog.SafeFileName;
                Stream fileStream = localDesignDialog.OpenFile();
                // Reads the whole file as UTF-8 text. The content is parsed later, in step 2, not
                // here.
                using (StreamReader reader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    SharedData.SiteDesignerFileContent = reader.ReadToEnd();
                }
                // Raised again now that content is present, so IsValid turns true for any file,
                // even an empty one read as "" (then false).
                IsValidChanged.Invoke(this, EventArgs.Empty);
            }
        }

        private void ClearImport()
        {
            SharedData.SiteDesign = null;
            FileNameTextBoxInput = string.Empty;
            SharedData.SiteDesignerFileContent = string.Empty;
        }

        /// <summary>
        /// Splits the localized description into text before, inside and after the brackets so the
        /// view can render the middle as a link. If there is no match, all three stay null.
        /// </summary>
        private void SetDescriptionText()
        {
            var match = Regex.Match(Resources.SiteDesignerStep1Description, DescriptionTextRegexPattern);
            if (match.Success)
            {
                DescriptionTextPrefix = match.Groups[1].Value;
                DescriptionTextLinkText = match.Groups[2].Value;
                DescriptionTextSuffix = match.Groups[3].Value;
            }
        }
    }
}
