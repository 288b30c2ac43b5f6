/*
 * Wraps search failures as platform search errors: an exception becomes an Error carrying its
 * message, and a plain string becomes a Warning carrying that text.
 */
using System;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents
{
    public class OptimizerSearchError : CustomSearchError
    {

        public OptimizerSearchError(Exception ex)
            : base(ex)
        {
            ErrorType = SearchErrorType.Error;
            Message = ex.Message;
        }

        public OptimizerSearchError(string warning)
            : base(warning)
        {
            ErrorType = SearchErrorType.Warning;
            Message = warning;
        }
    }
}
