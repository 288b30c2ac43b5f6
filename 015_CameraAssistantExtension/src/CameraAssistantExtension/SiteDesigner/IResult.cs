/*
 * Result tree for site designer operations: each result has a title, a description, a success,
 * warning or error type, user data, and child results.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner
{
    internal enum ResultType
    {
        Success,
        Warning,
        Error
    }

    internal interface IResult
    {
        string Title { get; }
        string Description { get; }
        List<IResult> Children { get; }
        ResultType Type { get; }
        object UserData { get; }
    }
}
