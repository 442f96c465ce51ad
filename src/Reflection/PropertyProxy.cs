namespace Sparrow.Reflection
{
    public class PropertyProxy
    {
        public PropertyProxy(object instance)
        {
            Instance = instance;
        }

        private object Instance { get; set; }

        /// <summary>
        /// Reads and writes a public property by name through the type's cached metadata; an
        /// unknown name reads as null and is not written.
        /// </summary>
        public object this[string name]
        {
            get
            {
                var property = Instance.Metadata().Properties[name];
                if (property != null)
                {
                    return property.GetValue(Instance);
                }

                return null;
            }
            set
            {
                var property = Instance.Metadata().Properties[name];
                if (property != null)
                {
                    property.SetValue(Instance, value);
                }
            }
        }
    }
}
