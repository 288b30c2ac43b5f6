/*
 * Decides whether a license plate entry is shown. The entry's list type must equal ListType. It
 * then passes if the search text is empty, if the entry is blank, or if the search text appears in
 * its plate, owner or comment, ignoring case.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    internal class LicensePlateFilter : IListElementFilter<LicensePlateElement>
    {
        #region Properties


        public LicensePlateListType ListType { get; set; }


        public string SearchString { get; set; } = string.Empty;


        #endregion Properties


        #region IListElementFilter Members

        public bool IsMatch(LicensePlateElement lpElement)
        {
            return lpElement.ListType == ListType &&
                (string.IsNullOrEmpty(SearchString) || lpElement.IsEmpty ||
                MatchString(lpElement.LicensePlate) ||
                MatchString(lpElement.Owner) || MatchString(lpElement.Comment));
        }


        private bool MatchString(string text)
        {
            return text != null && text.ToLowerInvariant().Contains(SearchString.ToLowerInvariant());
        }


        #endregion IListElementFilter Members
    }
}
