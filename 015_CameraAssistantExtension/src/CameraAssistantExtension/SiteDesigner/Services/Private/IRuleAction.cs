/*
 * A rule action: a name plus string parameters keyed by name.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IRuleAction
    {
        String Name { get; }

        Dictionary<String, String> Parameters { get; }
    }
}
