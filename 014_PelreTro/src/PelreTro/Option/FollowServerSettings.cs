/*
 * Defines a data-contract settings object holding Point values keyed by GUID and string-to-string
 * positions, plus a store service for it. The service passes a fixed GUID, false and null to its
 * base store class.
 */
using Telvonex.OptimizerCommon.Persistence;
using PelreTro.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using VideoOS.Platform;

namespace PelreTro.Option
{
    [DataContract]
    public class FollowServerSettings
    {
        [DataMember]
        public Dictionary<Guid, Point> CustomTransformRollPitch { get; set; }
        [DataMember]
        public Dictionary<string, string> Position { get; set; }

        /// <summary>
        /// Both dictionaries start empty, so callers can add entries without a null check.
        /// </summary>
        public FollowServerSettings()
        {
            CustomTransformRollPitch = new Dictionary<Guid, Point>();
            Position = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <seealso cref="Telvonex.OptimizerCommon.Persistence.MilestoneObjectStoreService{PelreTro.Option.FollowServerSettings}" />
    class FollowServerSettingsService : MilestoneObjectStoreService<FollowServerSettings>
    {
        public FollowServerSettingsService() : base(new Guid("14E0810C-C4CD-49C1-B3F2-D0E0E47F7171"), false, null)
        {
        }
    }
}
