/*
 * DataContract settings. EnableRoleSettings decides whether non-permanent features get permission
 * checks.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    using System.Runtime.Serialization;

    [DataContract]
    public class RoleSettingConfiguration
    {
        [DataMember]
        public bool EnableRoleSettings { get; set; }

        [DataMember]
        public bool WriteTest { get; set; }
    }
}
