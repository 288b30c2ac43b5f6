/*
 * Holds one license plate entry with its owner, comment, list type and active flag, serialized as
 * a data contract and shown in a property grid through its display attributes. Equality depends on
 * the plate text alone, not on owner, comment, type or activity. The hash code uses the same text,
 * so hashed collections agree with Equals.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    using Telvonex.OptimizerCommon.UI.Util;
    using Telvonex.OptimizerCommon.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.ListManagement.LicensePlate.Services")]
    public class LicensePlateElement : ListElement
    {
		/// <summary>
		/// Both icons are built once for the type and shared by every instance; ActiveIcon only
		/// picks one of them.
		/// </summary>
		private static Image activeIcon = ImageManipulator.Colorize(new OptimizerCommonResource("UI.Controls.Icons").GetImage("Check_16x16"), DraraDex.Green);
        private static Image inactiveIcon = ImageManipulator.Colorize(new OptimizerCommonResource("UI.Controls.Icons").GetImage("circle_outline_alpha50_16x16"), DraraDex.Grey6);


        [Browsable(false)]
        [DataMember]
        public bool Active { get; set; } = true;


        #region Constructors

        public LicensePlateElement() { }


        /// <summary>
        /// Copies Id, LastChanged and every data member, but not Selected, so a copy always starts
        /// unselected.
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


        /// <summary>
        /// Computed from LastChanged on each read rather than stored, and not a data member, so it
        /// is never serialized.
        /// </summary>
        [DisplayName("Last changed")]
        public DateTime LastChangedLocalTime => LastChanged.ToLocalTime();


        [Browsable(false)]
        [DataMember]
        public LicensePlateListType ListType { get; set; }


        [DisplayName("Active")]
        public Image ActiveIcon => Active ? activeIcon : inactiveIcon;


        public bool Selected { get; set; }


        #endregion Properties


        #region Methods


        /// <summary>
        /// True only when plate, owner and comment are all null or empty; the filter lets such
        /// entries through any search text.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty => string.IsNullOrEmpty(LicensePlate) && string.IsNullOrEmpty(Owner) && string.IsNullOrEmpty(Comment);


        /// <summary>
        /// Ordinal, case-sensitive comparison of the plate text; two null plates count as equal,
        /// and a null or other element type gives false.
        /// </summary>
        public override bool Equals(ListElement other)
        {
            var otherElement = other as LicensePlateElement;

            return otherElement != null && otherElement.LicensePlate == LicensePlate;
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as ListElement);
        }


        /// <summary>
        /// Hashes only LicensePlate, to stay consistent with Equals; a null plate adds zero,
        /// leaving just the constant.
        /// </summary>
        public override int GetHashCode()
        {
            return 1103420806 + EqualityComparer<string>.Default.GetHashCode(LicensePlate);
        }


        #endregion Methods
    }
}
