/*
 * Holds license plate elements of all list types in one synchronizable list and reports how many
 * belong to each type. The counts are recomputed by scanning Elements on every read and are left
 * out of serialization. The copy constructor builds new collections and new element copies, so
 * changing the copy leaves the source list's elements untouched.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    [DataContract]
    internal class LicensePlateList : SynchronizableList<LicensePlateElement>
    {
        #region Properties

        [IgnoreDataMember]
        public int AllowCount => Elements.Count(el => el.ListType == LicensePlateListType.Allow);

        [IgnoreDataMember]
        public int BlockCount => Elements.Count(el => el.ListType == LicensePlateListType.Block);

        [IgnoreDataMember]
        public int CustomCount => Elements.Count(el => el.ListType == LicensePlateListType.Custom);

        #endregion Properties

        #region Constructors

        public LicensePlateList()
        {
        }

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
    }
}
