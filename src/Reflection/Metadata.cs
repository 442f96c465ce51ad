/*
 * Builds reflection metadata for one type lazily and caches it: the class, constructors,
 * properties, fields and methods each sit behind a Lazy whose factory runs on the first read of
 * the matching property, and later reads reuse the result. The true flag makes each Lazy
 * thread-safe, so concurrent first reads build one collection. Collections are keyed by member
 * name, with numbered keys for constructors.
 */
using System;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class Metadata
    {
        private Lazy<ClassMetadata> _Class;
        private Lazy<MetadataCollection<ConstructorMetadata>> _Constructors;
        private Lazy<MetadataCollection<PropertyMetadata>> _Properties;
        private Lazy<MetadataCollection<FieldMetadata>> _Fields;
        private Lazy<MetadataCollection<MethodMetadata>> _Methods;

        public Metadata(Type type)
        {
            Type = type;

            // The constructor only registers the factories; no reflection runs until a property is
            // read.
            _Class = new Lazy<ClassMetadata>(InitClassMetadata, true);
            _Constructors = new Lazy<MetadataCollection<ConstructorMetadata>>(InitConstructorMetadata, true);
            _Properties = new Lazy<MetadataCollection<PropertyMetadata>>(InitPropertyMetadata, true);
            _Fields = new Lazy<MetadataCollection<FieldMetadata>>(InitFieldMetadata, true);
            _Methods = new Lazy<MetadataCollection<MethodMetadata>>(InitMethodMetadata, true);
        }

        private ClassMetadata InitClassMetadata()
        {
            return new ClassMetadata(Type);
        }

        private MetadataCollection<ConstructorMetadata> InitConstructorMetadata()
        {
            var collection = new MetadataCollection<ConstructorMetadata>();

            // Every ConstructorInfo is named .ctor, so keys add a 1-based position in
            // GetConstructors order: .ctor#1, .ctor#2.
            var index = 1;
            foreach (var constructor in Type.GetConstructors())
            {
                collection.Items.Add(constructor.Name + "#" + index.ToString(), new ConstructorMetadata(constructor));
                index++;
            }

            return collection;
        }

        private MetadataCollection<PropertyMetadata> InitPropertyMetadata()
        {
            var collection = new MetadataCollection<PropertyMetadata>();

            // GetProperties with no binding flags returns public instance and static properties,
            // inherited ones included.
            foreach (var property in Type.GetProperties())
            {
                // Overloaded indexers share a name; the first one GetProperties returns keeps it.
                if (!collection.Items.ContainsKey(property.Name))
                    collection.Items.Add(property.Name, new PropertyMetadata(property));
            }

            return collection;
        }

        private MetadataCollection<FieldMetadata> InitFieldMetadata()
        {
            var collection = new MetadataCollection<FieldMetadata>();

            foreach (var field in Type.GetFields())
            {
                // Keys are plain field names, without the duplicate check used for properties and
                // methods.
                collection.Items.Add(field.Name, new FieldMetadata(field));
            }

            return collection;
        }

        private MetadataCollection<MethodMetadata> InitMethodMetadata()
        {
            var collection = new MetadataCollection<MethodMetadata>();

            // GetMethods also returns property accessors such as get_Name and public methods
            // inherited from object, such as ToString.
            foreach (var method in Type.GetMethods())
            {
                // Overloads share a name; the first one GetMethods returns keeps it.
                if (!collection.Items.ContainsKey(method.Name))
                    collection.Items.Add(method.Name, new MethodMetadata(method));
            }

            return collection;
        }

        /// <summary>
        /// The described type, set once in the constructor and read by every factory.
        /// </summary>
        private Type Type { get; set; }

        /// <summary>
        /// Reading Value runs the factory on first use; because the Lazy is thread-safe, an
        /// exception from a factory is cached and thrown again on later reads.
        /// </summary>
        public ClassMetadata Class															{ get { return _Class.Value; } }

        public MetadataCollection<ConstructorMetadata> Constructors         { get { return _Constructors.Value; } }

        public MetadataCollection<PropertyMetadata> Properties              { get { return _Properties.Value;	} }

        public MetadataCollection<FieldMetadata> Fields                			{ get { return _Fields.Value;		} }

        public MetadataCollection<MethodMetadata> Methods                   { get { return _Methods.Value;	} }
    }
}
