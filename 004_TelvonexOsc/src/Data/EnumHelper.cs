/*
 * Looks up an enum member's EnumMember text through reflection on its field, falling back to the
 * member's ToString, and searches all values for a given text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Maps enum members to and from the text the device uses for them (their EnumMember value).
    /// </summary>
    internal static class EnumHelper
    {
        public static string GetDescription(Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            // A value that is not a single named member (an undefined number or a flags
            // combination) has no such field, so it falls back to ToString. Example:
            // FeatureStatus.Disabled gives "disabled".
            return member?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? value.ToString();
        }

        public static T ParseFromDescription<T>(string description) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                if (GetDescription(value) == description)
                {
                    return value;
                }
            }
            // The match is exact and case-sensitive; the first member in declaration order wins.
            throw new ArgumentException($"Unknown {typeof(T).Name}: {description}");
        }

        public static bool IsEqual(string description, Enum value)
        {
            return description == GetDescription(value);
        }
    }
}
