/*
 * Pairs a type with a name and compares keys by value, so two separate keys with the same type and
 * name find the same entry in a dictionary.
 */
namespace Sparrow.IoC
{
    using System;

    internal class ObjectKey
    {
        public ObjectKey(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; private set; }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj is ObjectKey)
            {
                var key = obj as ObjectKey;
                return Type == key.Type && Name == key.Name;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from a string built from both parts, with null written as "null", so
            // equal keys always hash alike.
            var result = "ObjectKey.Type=" + (this.Type == null ? "null" : this.Type.ToString());
            result += ";ObjectKey.Name=" + (this.Name == null ? "null" : this.Name);

            return result.GetHashCode();
        }
    }
}
