/*
 * Describes one named outcome with a type, an optional description and user data. Its mutable
 * Children list lets outcomes nest into a tree of results.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner
{
    internal class Result : IResult
    {
        public List<IResult> Children { get; } = new List<IResult>();

        /// <summary>
        /// Type defaults to Success, and description and user data default to null.
        /// </summary>
        public Result(string title, ResultType resultType = ResultType.Success, string description = null, object userData = null)
        {
            Title = title;
            Description = description;
            Type = resultType;
            UserData = userData;
        }

        public string Title { get; }

        public string Description { get; }

        public ResultType Type { get; }

        public object UserData { get; }
    }
}
