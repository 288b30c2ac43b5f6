using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;

namespace Telvonex.OptimizerCommon.Actions.Library
{
    /// <summary>
    /// Keeps the action presets in one item of the VMS configuration, shared by the Management
    /// Client (where presets are edited) and the event server (which runs them). The store is
    /// read again on every call, so each side sees what the other saved.
    /// </summary>
    public class ActionPresetLibraryService : IActionPresetLibraryService
    {
        /// <summary>
        /// How often the event server looks for a newer save date, in milliseconds.
        /// </summary>
        public const int UpdateFrequencyMs = 30000;

        /// <summary>
        /// The format version written; a library with a higher version can't be read.
        /// </summary>
        internal const int LibraryVersion = 1;

        private static readonly Guid LibraryItemId = new Guid("e31d8ef8-19a6-40f7-9036-fc445185fc0b");

        private readonly MilestoneItemStoreService<ActionPresetLibrary> storeService =
            new MilestoneItemStoreService<ActionPresetLibrary>(LibraryItemId, true);

        private readonly bool loggerInDesktopApp;

        /// <param name="loggerInDesktopApp">True where loads are logged (the event server).</param>
        public ActionPresetLibraryService(bool loggerInDesktopApp = false)
        {
            this.loggerInDesktopApp = loggerInDesktopApp;
        }

        public IList<ActionPreset> GetActionPresets()
        {
            return Load().Presets;
        }

        /// <summary>
        /// Adds the preset, or replaces the one with its Id. A preset with an empty Id gets a new
        /// one here.
        /// </summary>
        public void SaveActionPreset(ActionPreset preset)
        {
            var library = Load();

            if (preset.Id == Guid.Empty)
            {
                preset.Id = Guid.NewGuid();
            }

            int index = library.Presets.FindIndex(p => p.Id == preset.Id);
            if (index == -1)
            {
                library.Presets.Add(preset);
            }
            else
            {
                library.Presets[index] = preset;
            }

            Save(library);
        }

        public void DeleteActionPreset(ActionPreset preset)
        {
            var library = Load();

            if (library.Presets.RemoveAll(p => p.Id == preset.Id) > 0)
            {
                Save(library);
            }
        }

        /// <summary>
        /// When the library was last saved; the default DateTime while nothing is stored.
        /// </summary>
        public DateTime GetLatestSaveDate()
        {
            return Load().SaveDate;
        }

        private ActionPresetLibrary Load()
        {
            var library = storeService.Load();

            if (library.Version > LibraryVersion)
            {
                throw new IncompatibleLibraryVersionException(
                    $"Action preset library version {library.Version} is newer than the supported version {LibraryVersion}.");
            }

            library.Presets = library.Presets ?? new List<ActionPreset>();

            if (loggerInDesktopApp)
            {
                Log.Debug($"Action preset library loaded: {library.Presets.Count} presets, saved {library.SaveDate}.");
            }

            return library;
        }

        private void Save(ActionPresetLibrary library)
        {
            library.Version = LibraryVersion;
            library.SaveDate = DateTime.Now;
            storeService.Save(library);
        }
    }
}
