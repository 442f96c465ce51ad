using System;
using System.Collections.Concurrent;

namespace Sparrow.Reflection
{
    /// <summary>
    /// One Metadata per type, kept for the life of the process.
    /// </summary>
    public static class MetadataCache
    {
        private static ConcurrentDictionary<Type, Metadata> _Cache = new ConcurrentDictionary<Type, Metadata>();

        public static Metadata Create(object instance)
        {
            return _Cache.GetOrAdd(instance.GetType(), type => new Metadata(type));
        }
    }
}
