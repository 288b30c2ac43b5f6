/*
 * Converts a collection of results to a single string and back again.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner.UI.Step5.ResultReport
{
    internal interface IManageResultCollection
    {
        /// <summary>
        /// Read takes the string form that Write produces.
        /// </summary>
        string Write(IEnumerable<IResult> results);
        IEnumerable<IResult> Read(string data);
    }
}
