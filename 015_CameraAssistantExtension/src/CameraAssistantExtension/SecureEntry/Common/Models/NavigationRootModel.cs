/*
 * Top-level navigation holder: a mutable list of menu sections that starts empty.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry.Common.Models
{
    internal class NavigationRootModel
    {
        public List<MenuSectionModel> Sections { get; } = new List<MenuSectionModel>();
    }
}
