/*
 * Registers a workspace toolbar plugin that appears only on the license plate tab workspace, and
 * only in its normal state. It holds at most one LpListToolbarPluginInstance: generating a new one
 * closes the previous one, Close closes and forgets it, and Dispose disposes whichever one is
 * still held.
 */
using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.ListManagement.LicensePlate
{
    internal class LpListToolbarPlugin : WorkSpaceToolbarPlugin, IDisposable
    {
        private LpListToolbarPluginInstance instance;

        public override Guid Id => PluginId;

        [System.ComponentModel.Localizable(false)]
        public override string Name => "License plate lists plugin";

        public override void Close()
        {
            instance?.Close();
            // Clearing the field means a later Dispose skips the instance that was already closed.
            instance = null;
        }

        public override void Init()
        {
            this.WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { Definitions.LpTabWorkSpacePluginId };
            this.WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = new List<VideoOS.Platform.WorkSpaceState>() { VideoOS.Platform.WorkSpaceState.Normal };
        }

        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            // Closing the old instance first keeps only the newest one alive; the null check
            // covers the first call.
            instance?.Close();
            instance = new LpListToolbarPluginInstance();

            return instance;
        }

        #region IDisposable Support

        /// <summary>
        /// Guards Dispose so that a repeated call does nothing.
        /// </summary>
        private bool disposedValue = false;
        private static readonly Guid PluginId = new Guid("A65A6798-8493-44BB-AB04-DC34EE4AB7B1");

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    instance?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
