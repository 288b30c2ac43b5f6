/*
 * Wraps either a caught exception or a warning text as a search error, with severity set by the
 * constructor used.
 */
using System;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents
{
    public class CustomSearchError : SearchError
    {
        public CustomSearchError(Exception ex)
        {
            this.ErrorType = SearchErrorType.Error;
            // Only the exception's message is kept.
            this.Message = ex.Message;
        }

        public CustomSearchError(string warning)
        {
            this.ErrorType = SearchErrorType.Warning;
            this.Message = warning;
        }
    }
}
