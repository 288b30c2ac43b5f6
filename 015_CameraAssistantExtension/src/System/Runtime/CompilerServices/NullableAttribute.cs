/*
 * Declares internal copies of the nullable metadata attributes in the framework's own namespace.
 * The first type can mark classes, members, parameters, return values and generic parameters, and
 * holds a byte array of flags. The second marks classes, structs, methods, interfaces and
 * delegates with a single flag byte. Neither can be applied more than once or is inherited.
 */
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Event
        | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue
        | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single byte is wrapped into a one-element array, so NullableFlags is an array for both
        /// constructors.
        /// </summary>
        public NullableAttribute(byte a) => NullableFlags = new byte[] { a };
        /// <summary>
        /// The array is stored as given.
        /// </summary>
        public NullableAttribute(byte[] a) => NullableFlags = a;
    }

    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte a) => Flag = a;
    }
}
