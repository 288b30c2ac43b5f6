/*
 * Represents one entry of a license plate list: a plate with owner and comment, its list type, an
 * active flag and a change time. The copy constructor copies the serialized values. The display
 * properties derive text and an icon from those values. Equality and hashing both use only the
 * plate text, so two entries count as the same whenever their plates match.
 */
using Telvonex.OptimizerCommon.Reflection;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    [DataContract]
    internal class LicensePlateElement : ListElement
    {
        #region Fields

        /// <summary>
        /// Shared by every instance, so all active rows reuse one recolored image instead of
        /// building one per element.
        /// </summary>
        private static Image activeIcon = Resources.Check_16x16.Colorize(DraraDex.Green);

        private static Image inactiveIcon = Resources.circle_outline_alpha50_16x16.Colorize(DraraDex.Grey6);

        #endregion Fields

        #region Constructors

        public LicensePlateElement()
        {
        }

        /// <summary>
        /// Selected is not copied, so a copy always starts unselected.
        /// </summary>
        public LicensePlateElement(LicensePlateElement element)
        {
            Id = element.Id;
            LicensePlate = element.LicensePlate;
            Owner = element.Owner;
            Comment = element.Comment;
            Active = element.Active;
            ListType = element.ListType;
            LastChanged = element.LastChanged;
        }

        #endregion Constructors

        #region Properties

        [Browsable(false)]
        public override Version CurrentVersion => new Version(1, 1);

        [DisplayName("License plate")]
        [DataMember]
        public string LicensePlate { get; set; }

        [DataMember]
        public string Owner { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DisplayName("Last changed")]
        public DateTime LastChangedLocalTime => LastChanged.ToLocalTime();

        [Browsable(false)]
        [DataMember]
        public LicensePlateListType ListType { get; set; }

        [Browsable(false)]
        [DataMember]
        public bool Active { get; set; } = true;

        [DisplayName("Active")]
        public Image ActiveIcon => Active ? activeIcon : inactiveIcon;

        public bool Selected { get; set; }

        [Browsable(false)]
        public bool IsEmpty
        {
            // True only when plate, owner and comment are all null or empty; the filter uses this
            // to keep blank entries visible.
            get => string.IsNullOrEmpty(LicensePlate) && string.IsNullOrEmpty(Owner) && string.IsNullOrEmpty(Comment);
        }

        #endregion Properties

        #region Methods

        public override bool Equals(ListElement other)
        {
            // Null or a non-license-plate element gives false; two elements whose plates are both
            // null compare equal.
            return (other as LicensePlateElement) is LicensePlateElement element && element.LicensePlate == LicensePlate;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ListElement);
        }

        public override int GetHashCode()
        {
            // Hashes only the plate, consistent with Equals; a null plate hashes to the constant
            // alone.
            return 1103420806 + EqualityComparer<string>.Default.GetHashCode(LicensePlate);
        }

        #endregion Methods
    }
}
