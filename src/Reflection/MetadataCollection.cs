using System.Collections.Generic;

namespace Sparrow.Reflection
{
    /// <summary>
    /// Members of one kind, keyed by member name.
    /// </summary>
    public class MetadataCollection<T> where T : class
    {
        public MetadataCollection()
        {
            Items = new Dictionary<string, T>();
        }

        public Dictionary<string, T> Items { get; private set; }

        /// <summary>
        /// Null where there is no member of that name.
        /// </summary>
        public T this[string name]
        {
            get
            {
                T item;
                Items.TryGetValue(name, out item);
                return item;
            }
        }
    }
}
