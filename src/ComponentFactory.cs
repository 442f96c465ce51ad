/*
 * Resolves MEF exports from a container over the assemblies found in Configuration.AssemblyPath.
 * Find returns the single matching export or, when the container throws, the caller's fallback,
 * which is default(T) if none is given. FindAll returns all matches. The directory catalog is
 * static and built on first use, so factory instances share it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace Sparrow
{
    public class ComponentFactory
    {
        private static DirectoryCatalog _BinDirectoryCatalog;

        private CompositionContainer Container { get; set; }

        internal ComponentFactory()
        {
            Container = new CompositionContainer(BinDirectoryCatalog, new ExportProvider[0]);
        }

        public T Find<T>()
        {
            // For example, with no export this yields null for a class type and 0 for int.
            return Find(() => default(T));
        }

        public T Find<T>(Func<T> defaultInstance)
        {
            try
            {
                // Unlike CallContext.Resolve, a null export is returned as is and does not trigger
                // the fallback.
                return Container.GetExportedValue<T>();
            }
            catch (Exception)
            {
                return defaultInstance();
            }
        }

        public T Find<T>(string contractName)
        {
            return Find(contractName, () => default(T));
        }

        public T Find<T>(string contractName, Func<T> defaultInstance)
        {
            try
            {
                return Container.GetExportedValue<T>(contractName);
            }
            catch (Exception)
            {
                return defaultInstance();
            }
        }

        public IEnumerable<T> FindAll<T>()
        {
            return Container.GetExportedValues<T>();
        }

        public IEnumerable<T> FindAll<T>(string contractName)
        {
            return Container.GetExportedValues<T>(contractName);
        }

        // Properties

        internal static DirectoryCatalog BinDirectoryCatalog
        {
            get
            {
                if (_BinDirectoryCatalog == null)
                {
                    // Web applications scan the bin folder, others the application base.
                    _BinDirectoryCatalog = new DirectoryCatalog(Configuration.AssemblyPath);
                }

                return _BinDirectoryCatalog;
            }
        }
    }
}
