/*
 * Declares an internal, parameter-only attribute with the name and namespace that C# compilers
 * recognise for supplying the calling member's name.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    internal sealed class CallerMemberNameAttribute : Attribute
    {
        /// <summary>
        /// Constructor for CallerMemberNameAttribute
        /// </summary>
        public CallerMemberNameAttribute()
        {
        }
    }
}
