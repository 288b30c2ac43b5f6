/*
 * String keys for reading named properties of event types, hardware device events, hardware and
 * sub devices; every class's Id key holds the same text, "Id".
 */
using System;
using System.ComponentModel;

namespace CameraAssistantExtension.EventHelper.Services
{
    [Localizable(false)]
    internal class EventTypeProperties
    {
        public const String ID = "Id";
        public const String BuiltIn = "BuiltIn";
        public const String Name = "Name";
    }

    [Localizable(false)]
    internal class HardwareDeviceEventProperties
    {
        public const String ID = "Id";
        public const String EventUsed = "EventUsed";
    }

    [Localizable(false)]
    internal class HardwareProperties
    {
        public const String Id = "Id";
    }

    [Localizable(false)]
    internal class SubDeviceProperties
    {
        /// <summary>
        /// Matches the literal "Id" the event filter reads from a sub device item.
        /// </summary>
        public const String Id = "Id";
    }
}
