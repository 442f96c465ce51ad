using System;

namespace Sparrow.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Gives the value, or the result of init where the value is null.
        /// </summary>
        public static T LazyInit<T>(this T source, Func<T> init) where T : class
        {
            return source ?? init();
        }
    }
}
