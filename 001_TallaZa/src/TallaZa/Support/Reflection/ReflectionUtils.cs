using System;
using System.Linq;
using System.Reflection;

namespace TallaZa.Support.Reflection
{
    /// <summary>
    /// Attribute look-ups on types and members.
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>The first TAttribute on the member (or its bases when inherit), or null.</summary>
        public static TAttribute GetCustomAttribute<TAttribute>(MemberInfo member, bool inherit)
            where TAttribute : Attribute
        {
            return member.GetCustomAttributes(typeof(TAttribute), inherit).OfType<TAttribute>().FirstOrDefault();
        }

        public static bool HasAttribute<TAttribute>(this MemberInfo member)
            where TAttribute : Attribute
        {
            return member.IsDefined(typeof(TAttribute), true);
        }

        /// <summary>True when the member carries a TAttribute that the predicate accepts.</summary>
        public static bool HasAttribute<TAttribute>(this MemberInfo member, Func<TAttribute, bool> predicate)
            where TAttribute : Attribute
        {
            return member.GetCustomAttributes(typeof(TAttribute), true).OfType<TAttribute>().Any(predicate);
        }
    }
}
