using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Sparrow
{
    /// <summary>
    /// Keeps objects in HttpContext.Items, so each lives for a single web request.
    /// </summary>
    public class WebRequestObjectPool : IObjectPool
    {
        // Fields

        private static IObjectPool _Instance;

        // Constructor

        public WebRequestObjectPool()
        {
            // The application-state flag keeps the handler from being added once per constructor
            // call. Add attaches it to the other application instances.
            if (HttpContext.Current.Application.Get("WebRequestObjectPool_cleaner") == null)
            {
                HttpContext.Current.ApplicationInstance.EndRequest += ApplicationInstance_EndRequest;
                HttpContext.Current.Application.Set("WebRequestObjectPool_cleaner", true);
            }
        }

        void ApplicationInstance_EndRequest(object sender, EventArgs e)
        {
            // Disposes every pooled IDisposable, including the CallContext stored here, before the
            // items are emptied.
            foreach (var item in HttpContext.Current.Items.Values.OfType<IDisposable>())
            {
                item.Dispose();
            }

            HttpContext.Current.Items.Clear();
        }

        // Methods

        public object this[string name]
        {
            get
            {
                return HttpContext.Current.Items[ name ];
            }
        }

        public void Add(string name, object value)
        {
            // Items.Add throws if the name is already present in this request.
            HttpContext.Current.Items.Add(name, value);

            // Each pooled application instance raises its own EndRequest, so the handler is
            // attached to the one serving this request; removing it first keeps it there once.
            HttpContext.Current.ApplicationInstance.EndRequest -= ApplicationInstance_EndRequest;
            HttpContext.Current.ApplicationInstance.EndRequest += ApplicationInstance_EndRequest;
        }

        public void Remove(string name)
        {
            HttpContext.Current.Items.Remove(name);
        }

        // Properties

        public static IObjectPool Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Double-checked so that only one pool is ever built; the lock object is
                    // shared with MethodCallObjectPool.
                    lock (typeof(IObjectPool))
                    {
                        if (_Instance == null)
                        {
                            _Instance = new WebRequestObjectPool();
                        }
                    }
                }

                return _Instance;
            }
        }
    }
}
