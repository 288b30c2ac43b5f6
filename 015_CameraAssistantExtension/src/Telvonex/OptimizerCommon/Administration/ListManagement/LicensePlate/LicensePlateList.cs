/*
 * Extends a synchronizable list of license plate entries with per-type counts, which are
 * recomputed on every read and excluded from serialization.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.ListManagement.LicensePlate.Services")]
    internal class LicensePlateList : SynchronizableList<LicensePlateElement>
    {
        #region Constructors


        public LicensePlateList() { }


        /// <summary>
        /// Devices and role ids go into new lists, and each element is copied through the element
        /// copy constructor, so edits to this list's entries leave the source list unchanged.
        /// </summary>
        public LicensePlateList(SynchronizableList<LicensePlateElement> list)
        {
            Id = list.Id;
            Name = list.Name;
            Devices = list.Devices.ToList();
            UserRoleIds = list.UserRoleIds.ToList();
            IsSynchronized = list.IsSynchronized;
            Elements = list.Elements.Select(el => new LicensePlateElement(el)).ToList();
        }


        #endregion Constructors


        #region Properties


        [IgnoreDataMember]
        public int AllowCount => Elements.Count(el => el.ListType == LicensePlateListType.Allow);


        [IgnoreDataMember]
        public int BlockCount => Elements.Count(el => el.ListType == LicensePlateListType.Block);


        [IgnoreDataMember]
        public int CustomCount => Elements.Count(el => el.ListType == LicensePlateListType.Custom);


        #endregion Properties
    }
}
