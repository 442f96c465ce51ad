/*
 * Extension methods on any object give either its metadata through MetadataCache.Create, or a new
 * Proxy wrapping it.
 */
using System.Dynamic;
using System.Linq.Expressions;

namespace Sparrow.Reflection
{
    public static class LinqExtensions
    {
        public static Metadata Metadata(this object instance)
        {
            return MetadataCache.Create(instance);
        }

        public static Proxy Proxy(this object instance)
        {
            return new Proxy(instance);
        }

        /// <summary>
        /// Builds the same Proxy as Proxy() but returns it typed as object, so callers reach its
        /// members only by casting.
        /// </summary>
        public static object Dynamic(this object instance)
        {
            return new Proxy(instance);
        }
    }
}
