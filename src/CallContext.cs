/*
 * Gives each ASP.NET request, or otherwise each thread's remoting call context, its own MEF
 * composition container built over the shared configurable type catalog. The container is resolved
 * from there. Current looks the instance up in the object pool chosen by whether
 * HttpContext.Current exists, creating and storing one on first access so that later reads in the
 * same scope reuse it. The Resolve overloads that take a factory call it when resolution throws or
 * yields null. Components is a separate process-wide ComponentFactory that reads parts from the
 * assembly directory instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Web;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.ComponentModel.Composition.Primitives;

namespace Sparrow
{
    public class CallContext : IDisposable
    {
        /// <summary>
        /// Created when the class is first used and shared by every CallContext.
        /// </summary>
        private static volatile ComponentFactory _COMPONENTS = new ComponentFactory();
        internal static readonly string CALLCONTEXT = "__CALLCONTEXT__";
        /// <summary>
        /// Thread-safe lazy creation, so one catalog instance backs every container built here.
        /// </summary>
        private static Lazy<ConfigurableTypeCatalog> _TypeCatalog = new Lazy<ConfigurableTypeCatalog>(() => new ConfigurableTypeCatalog(), true);

        private static IObjectPool ObjectPool
        {
            get
            {
                // Inside an ASP.NET request the context lives in HttpContext.Items; elsewhere it
                // is kept in the thread's remoting call context.
                if (HttpContext.Current != null)
                {
                    return WebRequestObjectPool.Instance;
                }

                return MethodCallObjectPool.Instance;
            }
        }

        private CompositionContainer Container { get; set; }


        // Properties

        internal static ConfigurableTypeCatalog TypeCatalog
        {
            get
            {
                return _TypeCatalog.Value;
            }
        }

        // Constructors

        private CallContext()
        {
            // The empty provider array means only the type catalog feeds this container.
            Container = new CompositionContainer(TypeCatalog, new ExportProvider[0]);
        }

        // Methods

        public static CallContext Current
        {
            get
            {
                var callContext = ObjectPool[ CALLCONTEXT ] as CallContext;

                if (callContext == null)
                {
                    callContext = new CallContext();
                    // Storing it is what makes the next Current read in the same scope return this
                    // instance rather than build another container.
                    ObjectPool.Add(CALLCONTEXT, callContext);
                }

                return callContext;
            }
        }

        public T Resolve<T>()
        {
            return Container.GetExportedValue<T>();
        }

        public T Resolve<T>(Func<T> defaultInstance)
        {
            try
            {
                var result = Resolve<T>();

                // A null export counts as missing, so the fallback is used.
                return (result == null) ? defaultInstance() : result;
            }
            catch (Exception)
            {
                // Any failure, such as no export or several matching a single-value request, is
                // swallowed in favour of the fallback.
                return defaultInstance();
            }
        }

        public T Resolve<T>(string contractName)
        {
            return Container.GetExportedValue<T>(contractName);
        }

        public T Resolve<T>(string contractName, Func<T> defaultInstance)
        {
            try
            {
                var result = Resolve<T>(contractName);

                return (result == null) ? defaultInstance() : result;
            }
            catch (Exception)
            {
                return defaultInstance();
            }
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return Container.GetExportedValues<T>();
        }

        public IEnumerable<T> ResolveAll<T>(string contractName)
        {
            return Container.GetExportedValues<T>(contractName);
        }

        public static ComponentFactory Components
        {
            get
            {
                return _COMPONENTS;
            }
        }

        public void Dispose()
        {
            // In a web request the pool's EndRequest handler calls this, since it disposes every
            // IDisposable item.
            Container.Dispose();
        }
    }
}
