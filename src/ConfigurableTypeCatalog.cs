/*
 * A MEF type catalog whose parts come from one static list of types that Configure appends to.
 * Each new instance hands that list to the base TypeCatalog constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace Sparrow
{
    public class ConfigurableTypeCatalog : TypeCatalog
    {
        // Fields

        private static Lazy<List<Type>> _ConfiguredTypes = new Lazy<List<Type>>(() => new List<Type>(), true);

        // Constructors

        public ConfigurableTypeCatalog()
            : base(ConfiguredTypes)
        {
        }

        // Methods

        public static void Configure(Type type)
        {
            // Nothing here checks for duplicates; the same type can be appended twice.
            ConfiguredTypes.Add(type);
        }

        // Properties

        private static List<Type> ConfiguredTypes
        {
            get
            {
                return _ConfiguredTypes.Value;
            }
        }
    }
}
