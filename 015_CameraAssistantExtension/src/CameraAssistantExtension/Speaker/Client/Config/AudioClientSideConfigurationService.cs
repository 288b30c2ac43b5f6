/*
 * Stores AudioClientSideConfiguration through the MilestoneObjectStoreService base, passing it a
 * fixed Guid, false and the name "AudioClientSideConfig"; this class adds no members.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Persistence;

namespace CameraAssistantExtension.Speaker.Client.Config
{
    internal class AudioClientSideConfigurationService : MilestoneObjectStoreService<AudioClientSideConfiguration>
    {
        /// <summary>
        /// The constructor's literal strings are not for translation.
        /// </summary>
        [Localizable(false)]
        public AudioClientSideConfigurationService() : base(new Guid("38fe6825-4cdf-4751-bf1d-54973af67340"), false, "AudioClientSideConfig")
        {
        }
    }
}
