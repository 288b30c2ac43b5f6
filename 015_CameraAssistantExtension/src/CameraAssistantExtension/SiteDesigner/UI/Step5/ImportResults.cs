/*
 * Provides the WPF side of the results step: a user control whose data context is a view model
 * holding the top-level ResultViewModel nodes and an export-to-CSV command. ResultViewModel wraps
 * an IResult tree lazily. Each node with children starts with a shared placeholder child, and
 * expanding the node replaces the placeholder with wrappers of the real children. Each node also
 * shows the worst result type among its descendants and the number of leaves below it, which the
 * converter formats as a count in parentheses. Selection and highlight flags flow upward, so a
 * parent is highlighted while a child is selected or highlighted.
 */
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.SiteDesigner.UI.Step5.ResultReport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Properties = CameraAssistantExtension.Properties;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.UI.Step5
{
    /// <summary>
    /// Interaction logic for ImportResults.xaml
    /// </summary>
    internal partial class ImportResults : UserControl
    {
        /// <summary>
        /// Created on the first access of ViewModel, so the constructor's DataContext and later
        /// callers share one instance.
        /// </summary>
        private ImportResultsViewModel model;

        public ImportResults()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        public ImportResultsViewModel ViewModel => model ??= new ImportResultsViewModel();
    }

    internal class ImportResultsViewModel : ObservableObject 
    {
        private readonly ObservableCollection<ResultViewModel> results;
        private readonly IManageResultCollection manageResultCollection;

        public ImportResultsViewModel()
        {
            results = new ObservableCollection<ResultViewModel>();
            manageResultCollection = new ManageResultCollection();
        }

        public string ProjectName { get; set; }

        /// <summary>
        /// Every export failure is shown in a dialog, but only failures other than IOException and
        /// UnauthorizedAccessException are reported to the tracker.
        /// </summary>
        public System.Windows.Input.ICommand ExportToCsvCommand => new CommunityToolkit.Mvvm.Input.RelayCommand(() =>
        {
            try
            {
                ExportToCsv();
            }
            catch (Exception exception)
            {
                Telvonex.OptimizerCommon.UI.Elements.InfoDisplay display = new Telvonex.OptimizerCommon.UI.Elements.InfoDisplay(string.Format(Properties.Resources.SiteDesignerImportResultExportFailed, exception.Message));
                display.ShowDialog();
                if (!(exception is IOException) && !(exception is System.UnauthorizedAccessException))
                {
                    Tracker.Instance.TrackError("Failed To Export Results", exception);
                }
            }
        });

        public ObservableCollection<ResultViewModel> Results => results;

        [Localizable(false)]
        private void ExportToCsv()
        {
            string csvFileExtension = ".csv";
            string csvFileFilter = Properties.Resources.CsvFile; 
            string saveTitle = Properties.Resources.SaveResults; 
            string saveFileNameTimestampFormat = "yyyy-MM-dd--HH-mm";

            // Built from each top-level node's wrapped IResult before the dialog opens, so the
            // tree's expansion state does not affect the output.
            var csv = manageResultCollection.Write(Results.Select(r => r.Result));

            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = csvFileFilter + "|*" + csvFileExtension,
                Title = saveTitle,
                FileName = $"{(!string.IsNullOrEmpty(ProjectName) ? GetCleanedString(ProjectName) : Properties.Resources.ResultTitle)}_{DateTime.Now.ToString(saveFileNameTimestampFormat)}{csvFileExtension}"
            };
            
            bool? showDialogResult = dialog.ShowDialog();
            var filename = dialog.FileName;

            if (showDialogResult == true && !string.IsNullOrEmpty(filename))
            {
                if (!filename.EndsWith(csvFileExtension))
                {
                    filename += csvFileExtension;
                }
                File.WriteAllText(filename, csv, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Replaces each invalid file name character with an underscore in turn; for example "A/B"
        /// becomes "A_B".
        /// </summary>
        private string GetCleanedString(string fileName)
        {
            Path.GetInvalidFileNameChars().ToList().ForEach(c =>
            {
                fileName = fileName.Replace(c, '_');
            });
            return fileName;
        }
    }

    internal class ImportTreeViewItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared placeholder added to the children of lazily loaded nodes so the tree shows an
        /// expander before the real children exist. ContainsDummy compares against it by reference.
        /// </summary>
        private static readonly ImportTreeViewItemModel Dummy = new ImportTreeViewItemModel();

        private readonly ObservableCollection<ImportTreeViewItemModel> children;
        private bool isSelected;
        private bool isExpanded;
        private bool isHighlighted;

        protected ImportTreeViewItemModel(ImportTreeViewItemModel parentIn, bool lazyLoading)
        {
            Parent = parentIn;

            children = new ObservableCollection<ImportTreeViewItemModel>();
            if (lazyLoading)
            {
                children.Add(Dummy);
            }
        }

        // This is used to create the Dummy instance.
        private ImportTreeViewItemModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<ImportTreeViewItemModel> Children => children;
        public ImportTreeViewItemModel Parent { get; private set; }
        /// <summary>
        /// True only while the placeholder is the single child, that is, before the node's first
        /// expansion.
        /// </summary>
        public bool ContainsDummy => Children.Count == 1 && Children.First() == Dummy;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // The parent becomes highlighted if any of its children is selected; the parent's
                // IsHighlighted setter then carries the change further up.
                if (Parent != null)
                {
                    Parent.IsHighlighted = Parent.Children.Where(c => c.IsSelected).Any();
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsExpanded"));
                }

                // Lazy load the child items, if necessary.
                if (ContainsDummy)
                {
                    // Runs on every set, even when the value is unchanged, so setting false on an
                    // unloaded node also loads it. Removing the placeholder first makes
                    // ContainsDummy false afterwards, so children load only once.
                    Children.Remove(Dummy);
                    LoadChildren();
                }
            }
        }

        public bool IsHighlighted
        {
            get => isHighlighted;
            set
            {
                isHighlighted = value;
                if (Parent != null)
                {
                    // Recomputed from all siblings each time, so a change climbs one level per
                    // setter call until it reaches the root.
                    Parent.IsHighlighted = Parent.Children.Where(c => c.IsHighlighted).Any();
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsHighlighted"));
            }
        }

        /// <summary>
        /// Subclasses fill Children here; it runs on the first expansion of a node created with
        /// lazy loading.
        /// </summary>
        protected virtual void LoadChildren()
        {

        }
    }

    internal class ResultViewModel : ImportTreeViewItemModel
    {
        private readonly IResult result;
        /// <summary>
        /// Computed once in the constructor, so the wrapper does not reflect later changes to the
        /// IResult tree.
        /// </summary>
        private readonly ResultType deepResultType;
        private readonly int leafCount;

        private static readonly ImageSource Success = Properties.Resources.Done_64x64.Colorize(DraraDex.Green).ToBitmapImage();
        private static readonly ImageSource Warning = Properties.Resources.Warning_24x24.Colorize(DraraDex.Yellow4).ToBitmapImage();
        private static readonly ImageSource Error = Properties.Resources.Warning_24x24.Colorize(DraraDex.Red).ToBitmapImage();

        /// <summary>
        /// Lazy loading is requested only when the result has children, so leaves get no
        /// placeholder and no expander. An explicit image overrides the type icon; otherwise the
        /// icon follows the deep result type, and a type outside the three cases leaves Icon null.
        /// </summary>
        public ResultViewModel(IResult resultIn, ResultViewModel parentIn = null, System.Drawing.Image image = null) : base(parentIn, resultIn.Children.Any())
        {
            result = resultIn;
            deepResultType = GetDeepResult(result);
            leafCount = GetLeafCount(result);
            if (image == null)
            {
                switch (deepResultType)
                {
                    case CameraAssistantExtension.SiteDesigner.ResultType.Success:
                        Icon = Success;
                        break;
                    case CameraAssistantExtension.SiteDesigner.ResultType.Warning:
                        Icon = Warning;
                        break;
                    case CameraAssistantExtension.SiteDesigner.ResultType.Error:
                        Icon = Error;
                        break;
                }
            }
            else
            {
                Icon = image.ToBitmapImage();
            }
        }

        public string Title => result.Title;
        public string Description => result.Description;
        public ResultType ResultType => deepResultType;
        public int Count => leafCount;
        public IResult Result => result;

        public ImageSource Icon { get; private set; } = null;

        protected override void LoadChildren()
        {
            foreach (IResult r in result.Children)
            {
                // Children get this node as Parent and no image, so their icons always come from
                // their result type.
                Children.Add(new ResultViewModel(r, this));
            }
        }

        /// <summary>
        /// Returns Error if any descendant is Error, else Warning if any descendant is Warning,
        /// else the node's own type. The node's own type counts only when no descendant is Error or
        /// Warning: an Error node whose children are all Warning reports Warning, and a childless
        /// node reports its own type.
        /// </summary>
        private ResultType GetDeepResult(IResult result)
        {
            var resultsTypes = new List<ResultType>();
            foreach (var items in result.Children)
            {
                resultsTypes.Add(GetDeepResult(items));
            }

            if (resultsTypes.Any((r) => r == CameraAssistantExtension.SiteDesigner.ResultType.Error))
            {
                return CameraAssistantExtension.SiteDesigner.ResultType.Error;
            }
            else if (resultsTypes.Any((r) => r == CameraAssistantExtension.SiteDesigner.ResultType.Warning))
            {
                return CameraAssistantExtension.SiteDesigner.ResultType.Warning;
            }
            else
            {
                return result.Type;
            }
        }

        /// <summary>
        /// Counts the leaves below the node, not the node itself. A node with a childless child B
        /// and a child C holding two leaves gives 1 + 2 = 3, and a leaf gives 0.
        /// </summary>
        private int GetLeafCount(IResult result)
        {
            int leaveCount = 0;
            foreach (var items in result.Children)
            {
                if (items.Children.Count > 0)
                {
                    leaveCount += GetLeafCount(items);
                }
                else
                {
                    leaveCount += 1;
                }
            }
            return leaveCount;
        }
    }

    [Localizable(false)]
    [System.Windows.Data.ValueConversion(typeof(int), typeof(string))]
    internal class ZeroToEmptyStringConverter : IValueConverter
    {
        /// <summary>
        /// Expects an int: 0 becomes an empty string, so leaves show no count, and 3 becomes "(3)".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = (int)value;
            switch (count)
            {
                case 0:
                    return string.Empty;;
            }
            return string.Format("({0})", value);
            ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
