/*
 * Decides whether an entry shows in a list view. The entry must have the filter's list type, and
 * it then passes if the search is empty, the entry is blank, or a text field contains the search.
 */
namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    internal class LicensePlateFilter : IListElementFilter<LicensePlateElement>
    {
        #region Properties

        public LicensePlateListType ListType { get; set; }

        public string SearchString { get; set; } = string.Empty;

        #endregion Properties

        #region Methods

        public bool IsMatch(LicensePlateElement lpElement)
        {
            return lpElement.ListType == ListType &&
                   (string.IsNullOrEmpty(SearchString) || lpElement.IsEmpty ||
                    MatchString(lpElement.LicensePlate) || MatchString(lpElement.Owner) || MatchString(lpElement.Comment));
        }

        private bool MatchString(string text)
        {
            // Both sides are lowercased, so the search "ab" matches the plate "XAB12"; a null
            // field never matches.
            return text != null && text.ToLowerInvariant().Contains(SearchString.ToLowerInvariant());
        }

        #endregion Methods
    }
}
