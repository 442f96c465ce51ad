/*
 * Gives name-based read access to the fields of a wrapped object, looking each name up in the
 * field collection that Metadata() returns and reading the value from that instance.
 */
namespace Sparrow.Reflection
{
    public class FieldProxy
    {
        public FieldProxy(object instance)
        {
            Instance = instance;
        }

        private object Instance { get; set; }

        public object this[string name]
        {
            get
            {
                var field = Instance.Metadata().Fields[name];
                // A null lookup result gives null instead of an exception.
                if (field != null)
                {
                    return field.GetValue(Instance);
                }

                return null;
            }
            set
            {
            }
        }
    }
}
