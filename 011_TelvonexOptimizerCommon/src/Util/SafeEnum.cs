using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// An enum value read from outside data: text that names no member (by its EnumMember value or
    /// its name) gives the default member (0), while the text itself is kept, so it is written back
    /// unchanged.
    /// </summary>
    [Localizable(false)]
    public class SafeEnum<T> where T : struct, Enum
    {
        public SafeEnum(T value)
        {
            Value = value;
            Text = Names(value).First();
        }

        public SafeEnum(string text)
        {
            Text = text;
            Value = Enum.GetValues(typeof(T)).Cast<T>()
                .FirstOrDefault(v => Names(v).Any(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)));
        }

        public T Value { get; }

        public string Text { get; }

        public static implicit operator SafeEnum<T>(T value) => new SafeEnum<T>(value);

        public override string ToString() => Text;

        private static string[] Names(T value)
        {
            string name = value.ToString();
            string member = typeof(T).GetField(name)?.GetCustomAttribute<EnumMemberAttribute>()?.Value;
            return member != null ? new[] { member, name } : new[] { name };
        }
    }
}
