/*
 * Demonstrates the library in one run. It registers Counter and resolves it from the per-call
 * context, then finds the router provider exported as "default". It reads and writes a Counter
 * through cached reflection metadata, a method proxy and a dynamic wrapper, and tries two string
 * helpers. Last, it builds a small router tree, prints every router the provider lists, and routes
 * five module names from two routers.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Sparrow.Extensions;
using Sparrow.Reflection;
using Sparrow.Web.Router;

namespace Sparrow.Example
{
    /// <summary>
    /// With no contract named, Export offers Counter under its own type, which is the contract that
    /// Resolve&lt;Counter&gt; asks for.
    /// </summary>
    [Export]
    public class Counter
    {
        public int Count { get; set; }

        public string Describe(string unit)
        {
            return Count + " " + unit;
        }
    }

    public class Program
    {
        public static void Main()
        {
            // Per-call services: one context, and so one shared Counter, within this call.
            ConfigurableTypeCatalog.Configure(typeof(Counter));
            CallContext.Current.Resolve<Counter>().Count++;
            Console.WriteLine("per-call: one context {0}, count {1}",
                ReferenceEquals(CallContext.Current, CallContext.Current), CallContext.Current.Resolve<Counter>().Count);

            // Component discovery: the library's own provider, exported as "default".
            var provider = CallContext.Components.Find<IWebRouterProvider>("default");
            Console.WriteLine("components: default provider {0}", provider.GetType().Name);

            // Reflection and dynamic access.
            var counter = new Counter();
            counter.Metadata().Properties["Count"].SetValue(counter, 5);
            dynamic dynamic = counter.Dynamic();
            dynamic.Count = dynamic.Count + 1;
            // Count is 5 from the metadata write plus 1 from the dynamic one, so both calls
            // describe 6, giving "6 items" and "6 boxes".
            Console.WriteLine("reflection: {0}, {1}", counter.Proxy().Methods.Invoke("Describe", "items"), dynamic.Describe("boxes"));

            // String helpers.
            Console.WriteLine("strings: {0} {1} {2} {3}", "abc".Fix(5), "abcdef".Fix(4), "42".As<int>(), "x".As<int>());

            // The router tree, stored through the SQL Server stand-in.
            var site = new WebRouter { Name = "site" };
            new WebRouter().Add(site);
            site.Add(new WebRouterModule { Name = "home" });
            // news and shop sit under site with sequences 1 and 2, and archive sits under news, so
            // the module "list" is carried at two depths.
            var news = Add(site, "news", 1, "list");
            var shop = Add(site, "shop", 2, "cart");
            var archive = Add(news, "archive", 1, "list");
            // The entry's module is "help" and its target is news, so "help" belongs to no router
            // of its own.
            shop.Add(new JumpableWebRouter { RouterModule = new WebRouterModule { Name = "help" }, TargetRouter = news });

            foreach (var router in provider.Routers().ToList())
            {
                Console.WriteLine("router: {0} path {1}", router.Url, router.RoutePath);
            }

            // The cases, seen from shop unless noted: "help" is only on shop's jumpable entry,
            // "home" is on shop's parent, "list" is on shop's sibling news and on archive, "cart"
            // is on shop as seen from archive, and "none" is on no router.
            Route(shop, "help");
            Route(shop, "home");
            Route(shop, "list");
            Route(archive, "cart");
            Route(archive, "none");
        }

        /// <summary>
        /// Attaches a named child with the given sequence under parent, gives it one module, and
        /// returns it so later calls can nest under it.
        /// </summary>
        private static WebRouter Add(WebRouter parent, string name, int sequence, string module)
        {
            var router = new WebRouter { Name = name, Sequence = sequence };
            parent.Add(router);
            router.Add(new WebRouterModule { Name = module });
            return router;
        }

        private static void Route(WebRouter from, string module)
        {
            // A null result prints as "nothing".
            var to = from.Route(new WebRouterModule { Name = module });
            Console.WriteLine("route: {0} from {1} goes to {2}", module, from.Name, to == null ? "nothing" : to.Name);
        }
    }
}
