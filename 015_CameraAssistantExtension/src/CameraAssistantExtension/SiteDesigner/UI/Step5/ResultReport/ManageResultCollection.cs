/*
 * Converts result trees to and from CSV text with one row per leaf result. Writing flattens each
 * tree, and each row records the titles of the leaf's ancestors joined by " > ". Reading splits
 * that path again and rebuilds the tree, creating any missing ancestor nodes. The field separator
 * is the current culture's list separator, read once, so text reads back correctly only with the
 * separator it was written with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CameraAssistantExtension.SiteDesigner.UI.Step5.ResultReport
{
    [System.ComponentModel.Localizable(false)]
    internal class ManageResultCollection : IManageResultCollection
    {
        private const string PathDelimiter = " > ";
        private static readonly string FieldDelimiter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        public string Write(IEnumerable<IResult> results)
        {
            string columns = string.Join(FieldDelimiter, new []{ Properties.Resources.SiteDesignerImportCsvExportResultType, Properties.Resources.SiteDesignerImportCsvExportSetting, Properties.Resources.SiteDesignerImportCsvExportDetails, Properties.Resources.SiteDesignerImportCsvExportSettingPath });

            var leafNodes = new List<IResult>();
            foreach (var result in results)
            {
                leafNodes.AddRange(GetLeafNodesWithPath(result));
            }
            
            // Each row holds type, title, description and the ancestor path that
            // GetLeafNodesWithPath stored in UserData. Newlines and separators inside values
            // become spaces so each row keeps exactly four fields.
            string csvRows = string.Join(Environment.NewLine, leafNodes.Select(el => GetCsvSafeText(el.Type.ToString()) + FieldDelimiter + GetCsvSafeText(el.Title) + FieldDelimiter + GetCsvSafeText(el.Description) + FieldDelimiter + GetCsvSafeText(el.UserData.ToString())));

            string csvContents = columns + Environment.NewLine + csvRows;

            return csvContents;
        }

        public IEnumerable<IResult> Read(string data)
        {
            // The first line is the header and is skipped; rows without exactly four fields are
            // dropped.
            var parts = data.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            var results = new List<IResult>();
            var delimiter = new[] { FieldDelimiter };

            foreach (var row in parts.Skip(1))
            {
                var fields = row.Split(delimiter, StringSplitOptions.None);
                if (fields.Length == 4)
                {
                    // An empty description becomes null, and type text that matches no ResultType
                    // name makes Enum.Parse throw.
                    CreateNodeInTree(results, new Result(fields[1], (ResultType)Enum.Parse(typeof(ResultType), fields[0]), string.IsNullOrEmpty(fields[2]) ? null : fields[2], fields[3]));
                }
            }
            return results;
        }

        /// <summary>
        /// Walks the path one title at a time, taking the first node with that title at each level
        /// or adding a Success node when there is none, then appends the leaf under the last one.
        /// Rows sharing the path "Site &gt; Cam1" end up under one "Site" node with one "Cam1"
        /// child. Ancestor types return as Success, so ResultViewModel derives their displayed type
        /// from the leaves.
        /// </summary>
        private void CreateNodeInTree(List<IResult> existingResults, Result newResult)
        {
            string[] pathParts = newResult.UserData.ToString().Split(new[] { PathDelimiter }, StringSplitOptions.None);

            foreach (var pathPart in pathParts)
            {
                var searchResult = existingResults.FirstOrDefault(t => t.Title == pathPart);
                if (searchResult is null)
                {
                    searchResult = new Result(pathPart, ResultType.Success, null, null);
                    existingResults.Add(searchResult);
                }

                existingResults = searchResult.Children;
            }

            existingResults.Add(newResult);
        }

        /// <summary>
        /// Returns copies of the leaves below result with their path in UserData; result itself is
        /// never a leaf, so a childless top-level result adds no rows. Leaf D under C under root A
        /// gets the path "A &gt; C", and a null title becomes empty.
        /// </summary>
        private List<IResult> GetLeafNodesWithPath(IResult result, string path = null)
        {
            List<IResult> leafs = new List<IResult>();
            string currentPath = string.IsNullOrEmpty(path) ? result.Title : path + PathDelimiter + result.Title;
            foreach (var r in result.Children)
            {
                if (r.Children.Count > 0)
                {
                    leafs.AddRange(GetLeafNodesWithPath(r, currentPath));
                }
                else
                {
                    leafs.Add(new Result(r.Title ?? "", r.Type, r.Description, currentPath));
                }
            }
            return leafs;
        }

        private string GetCsvSafeText(string text)
        {
            text = text?.Replace(Environment.NewLine, " ");
            text = text?.Replace(FieldDelimiter, " ");
            return text;
        }

    }
}
