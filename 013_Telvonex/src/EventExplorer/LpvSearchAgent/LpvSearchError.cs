/*
 * Wraps either an exception or a warning string as a search error, so callers can report both
 * through the same type while the error type still tells failures from warnings.
 */
using System;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.EventExplorer.LpvSearchAgent
{
    /// <summary>
    /// Represents a xprotect search error (warning or error)
    /// </summary>
    public class LpvSearchError : SearchError
    {
        public LpvSearchError(Exception ex)
        {
            ErrorType = SearchErrorType.ErrorMessage;
            Message = ex.Message;
        }

        public LpvSearchError(string warning)
        {
            ErrorType = SearchErrorType.WarningMessage;
            Message = warning;
        }
    }

}
