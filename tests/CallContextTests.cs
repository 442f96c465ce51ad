/*
 * Tests the context that services are resolved from. Parts registered with ConfigurableTypeCatalog
 * and exported through MEF attributes are resolved by contract, with or without a name, and with a
 * fallback. Another thread gets its own context, whose Dispose disposes the parts it created.
 * While HttpContext.Current is set, each request keeps its own context in its Items until
 * EndRequest empties them. The static constructor registers the parts before any test reads
 * CallContext.Current.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using Xunit;

namespace Sparrow.Tests
{
    public interface IGreeter { }

    [Export(typeof(IGreeter))]
    public class Greeter : IGreeter { }

    [Export("polite", typeof(IGreeter))]
    public class PoliteGreeter : IGreeter { }

    [Export]
    public class DisposablePart : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose() { Disposed = true; }
    }

    public class CallContextTests
    {
        // The catalog is built on the first use of CallContext.Current in the process.
        static CallContextTests()
        {
            ConfigurableTypeCatalog.Configure(typeof(Greeter));
            ConfigurableTypeCatalog.Configure(typeof(PoliteGreeter));
            ConfigurableTypeCatalog.Configure(typeof(DisposablePart));
        }

        [Fact]
        public void PerCallContextResolvesConfiguredTypes()
        {
            var context = CallContext.Current;
            Assert.Same(context, CallContext.Current);

            // Greeter is exported under the plain IGreeter contract and PoliteGreeter only under
            // "polite", so unnamed resolution sees Greeter alone, as Assert.Single confirms.
            Assert.IsType<Greeter>(context.Resolve<IGreeter>());
            Assert.IsType<PoliteGreeter>(context.Resolve<IGreeter>("polite"));
            Assert.IsType<PoliteGreeter>(context.ResolveAll<IGreeter>("polite").Single());
            Assert.Single(context.ResolveAll<IGreeter>());
            // Nothing exports string: Resolve throws, and the fallback forms give the fallback.
            Assert.Throws<ImportCardinalityMismatchException>(() => context.Resolve<string>());
            Assert.Equal("fallback", context.Resolve<string>(() => "fallback"));
            Assert.Equal("fallback", context.Resolve<string>("polite", () => "fallback"));
            // The fallback is used only when nothing is exported; Greeter is, so the null from the
            // fallback is never returned.
            Assert.IsType<Greeter>(context.Resolve<IGreeter>(() => null));
        }

        [Fact]
        public void AnotherCallHasItsOwnContextAndDisposeDisposesItsParts()
        {
            CallContext other = null;
            DisposablePart part = null;
            // The context is taken on a new thread, so it belongs to another call, and its Dispose
            // must reach the part resolved from it.
            var thread = new Thread(() =>
            {
                other = CallContext.Current;
                part = other.Resolve<DisposablePart>();
                other.Dispose();
            });
            thread.Start();
            thread.Join();

            // Read back on the test thread, Current gives this thread's own context, not the one
            // the other thread built.
            Assert.NotSame(CallContext.Current, other);
            Assert.True(part.Disposed);
        }

        [Fact]
        public void WebRequestKeepsItsContextInItsItems()
        {
            var perCall = CallContext.Current;
            try
            {
                HttpContext.Current = NewRequest();
                var first = CallContext.Current;
                Assert.Same(first, CallContext.Current);
                // The request's Items hold the context under this key, which is how later reads
                // within the same request find it.
                Assert.Same(first, HttpContext.Current.Items["__CALLCONTEXT__"]);
                // While a request is current, its context takes over from the per-call one.
                Assert.NotSame(perCall, first);

                HttpContext.Current = NewRequest();
                // A new HttpContext brings new Items, so no context is found and a fresh one is
                // made.
                Assert.NotSame(first, CallContext.Current);

                // This request is served by another application instance; its end disposes its parts.
                var part = CallContext.Current.Resolve<DisposablePart>();
                EndRequest(HttpContext.Current.ApplicationInstance);
                Assert.True(part.Disposed);
                // EndRequest also removes the context from the request's Items, leaving them
                // empty.
                Assert.Empty(HttpContext.Current.Items);
            }
            finally
            {
                // Clearing the request in finally keeps a failed assertion from leaving a fake
                // request current for later tests.
                HttpContext.Current = null;
            }

            // With no request current, the per-call context taken at the start comes back
            // unchanged.
            Assert.Same(perCall, CallContext.Current);
        }

        // Raises the EndRequest event as the web host would; the event list is Mono's.
        private static void EndRequest(HttpApplication application)
        {
            // An event cannot be raised from outside its class, so the key and the protected
            // Events list are reached by reflection; with no handler registered nothing runs, and
            // the Disposed check fails.
            var key = typeof(HttpApplication).GetField("EndRequestEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var events = (EventHandlerList)typeof(HttpApplication).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(application);
            var handler = (EventHandler)events[key];
            if (handler != null) handler(application, EventArgs.Empty);
        }

        /// <summary>
        /// Each call builds a request with an empty query and a response that writes nowhere, plus
        /// its own HttpApplication, so ending one request touches only that application's handlers.
        /// </summary>
        private static HttpContext NewRequest()
        {
            return new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null))
            {
                ApplicationInstance = new HttpApplication()
            };
        }
    }
}
