/*
 * Holds fixed error message texts as shared read-only string fields; creating an instance adds no
 * state.
 */
using System;

namespace CameraAssistantExtension.Speaker.Admin.SpeakerTreeView
{
    class Errors
    {
        public static readonly String AccessDenied = "Access denied.";
        /// <summary>
        /// Worded as the HTTP 413 (request too large) error text returned by a remote server.
        /// </summary>
        public static readonly String FullStorage = "The remote server returned an error: (413) Request Entity Too Large.";
        public static readonly String NoConnection = "Unable to establish connection.";
        public static readonly String EmptyMediaClipBug = "Failed to parse media clip information";

        public Errors()
        {
        }
    }
}
