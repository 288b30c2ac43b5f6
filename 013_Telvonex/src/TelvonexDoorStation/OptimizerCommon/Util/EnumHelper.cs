/*
 * Turns an enum value into display text, using its Description attribute when present and
 * otherwise the value's name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Telvonex.TelvonexDoorStation.OptimizerCommon.Util
{
    public class EnumHelper
    {
        public static string GetDescription(Enum value)
        {
            // A value with no single named member, such as a flags combination "A, B", finds no
            // member and falls back to ToString.
            var fi = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attribute = fi == null ? null : fi.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;

            if (attribute != null)
            {
                return attribute.Description;
            }

            return value.ToString();
        }
    }
}
