// Stand-in for the VMS SDK (VideoOS.*): the kinds of items (each a Guid) and their names. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public static class Kind
    {
        public static readonly Guid Server = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000001");
        public static readonly Guid Hardware = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000002");
        public static readonly Guid Camera = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000003");
        public static readonly Guid Microphone = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000004");
        public static readonly Guid Speaker = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000005");
        public static readonly Guid Metadata = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000006");
        public static readonly Guid InputEvent = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000007");
        public static readonly Guid Output = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000008");
        public static readonly Guid Folder = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000009");
        public static readonly Guid TimeProfile = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000a");
        public static readonly Guid User = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000b");
        public static readonly Guid Role = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000c");
        public static readonly Guid View = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000d");
        public static readonly Guid Window = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000e");
        public static readonly Guid WorkSpace = new Guid("5d9a1a50-3f3c-4a43-9b8e-00000000000f");
        public static readonly Guid TriggerEvent = new Guid("5d9a1a50-3f3c-4a43-9b8e-000000000010");

        /// <summary>The kinds the site file names, by their names there ("Camera", "Speaker", ...).</summary>
        public static readonly Dictionary<Guid, string> DefaultTypeToNameTable = new Dictionary<Guid, string>
        {
            { Server, "Server" }, { Hardware, "Hardware" }, { Camera, "Camera" }, { Microphone, "Microphone" },
            { Speaker, "Speaker" }, { Metadata, "Metadata" }, { InputEvent, "InputEvent" }, { Output, "Output" },
            { Folder, "Folder" }, { TimeProfile, "TimeProfile" }, { User, "User" }, { Role, "Role" },
            { View, "View" }, { Window, "Window" }, { WorkSpace, "WorkSpace" }, { TriggerEvent, "TriggerEvent" }
        };

        /// <summary>The kind of a name in the site file (a kind name above or a Guid).</summary>
        public static Guid FromName(string name)
        {
            foreach (var pair in DefaultTypeToNameTable)
            {
                if (string.Equals(pair.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }
            return Guid.TryParse(name, out var kind) ? kind : Guid.Empty;
        }
    }
}
