/*
 * Tests how WebRouter trees are stored and searched, reading results back through the provider
 * registered as "default". The Add helper hangs a new router under a parent, asserts the insert
 * succeeded, then attaches the named modules, and Names projects a query to router names so that
 * orderings can be compared. The first test covers paths, URLs, child ordering, update, removal,
 * re-rooting, modules and jump links. The second builds a small tree and checks which router Route
 * picks for each module name.
 */
using System.Linq;
using Sparrow.Web.Router;
using Xunit;

namespace Sparrow.Tests
{
    /// <summary>
    /// Runs through MSSQLProvider against the SQL Server stand-in that run.sh starts.
    /// </summary>
    public class WebRouterTests
    {
        private static IWebRouterProvider Provider
        {
            // Every read-back in these tests goes through this lookup rather than through the
            // in-memory objects.
            get { return CallContext.Components.Find<IWebRouterProvider>("default"); }
        }

        private static WebRouter Add(WebRouter parent, string name, int sequence, params string[] modules)
        {
            var router = new WebRouter { Name = name, Sequence = sequence };
            Assert.True(parent.Add(router));
            foreach (var module in modules)
            {
                router.Add(new WebRouterModule { Name = module });
            }

            return router;
        }

        private static string[] Names(IQueryable<WebRouter> routers)
        {
            return routers.Select(i => i.Name).ToArray();
        }

        [Fact]
        public void StoresTheTree()
        {
            // A root is added through a blank router.
            var root = Add(new WebRouter(), "my site", 2);
            var stored = Provider.RootRouters().Single(i => i.Id == root.Id);
            Assert.Null(stored.ParentRouter);
            Assert.Equal("1", stored.RoutePath);
            // The URL joins names from the root down with '/', and the space in "my site" becomes
            // '+'.
            Assert.Equal("/my+site", stored.Url);

            var b = Add(root, "b", 3);
            var a = Add(root, "a", 1);
            // Although b was added first, a has the lower Sequence; its path "12" follows the
            // parent's "1", while the child listing still puts a before b.
            Assert.Equal("12", a.RoutePath);
            Assert.Equal(new[] { "a", "b" }, Names(stored.ChildRouters));

            var storedA = stored.ChildRouters.First();
            Assert.Equal(root.Id, storedA.ParentRouter.Id);
            Assert.Equal("/my+site/a", storedA.Url);
            // The sibling list includes the router itself, in Sequence order.
            Assert.Equal(new[] { "a", "b" }, Names(storedA.SiblingRouters));

            storedA.Name = "c";
            storedA.Sequence = 5;
            Assert.True(Provider.Update(storedA));
            // Raising the Sequence to 5 moves the renamed router after b.
            Assert.Equal(new[] { "b", "c" }, Names(stored.ChildRouters));
            Assert.Equal(root.Id, stored.ChildRouters.Single(i => i.Name == "c").ParentRouter.Id);

            Assert.True(root.Remove(b));
            Assert.Equal(new[] { "c" }, Names(stored.ChildRouters));

            // A parent set to null stays null, so the router becomes a root.
            var c = stored.ChildRouters.Single();
            c.ParentRouter = null;
            // The path resets to "1" as soon as the parent is cleared, before Update is called.
            Assert.Equal("1", c.RoutePath);
            Assert.True(Provider.Update(c));
            Assert.Empty(stored.ChildRouters);
            Assert.Contains(c.Id, Provider.RootRouters().Select(i => i.Id));

            var module = new WebRouterModule { Name = "tree" };
            Assert.True(a.Add(module));
            // Adding the same module twice still succeeds but keeps one entry.
            Assert.True(a.Add(module));
            Assert.Equal("tree", a.Modules.Single().Name);
            Assert.True(a.Remove(module));
            Assert.Empty(a.Modules);

            // A jump ties a module name to a router elsewhere in the tree.
            var jump = new JumpableWebRouter { RouterModule = module, TargetRouter = root };
            Assert.True(a.Add(jump));
            Assert.Equal(root.Id, a.JumpableRouters.Single().TargetRouter.Id);
            Assert.True(a.Remove(jump));
            Assert.Empty(a.JumpableRouters);
        }

        [Fact]
        public void RoutesInItsSearchOrder()
        {
            var portal = Add(new WebRouter(), "portal", 1, "home");
            var news = Add(portal, "news", 1, "list");
            var shop = Add(portal, "shop", 2);
            var blog = Add(portal, "blog", 3, "list");
            Add(shop, "cart1", 1, "item", "deep");
            Add(shop, "cart2", 3, "item");
            Add(news, "archive", 4, "deep");
            shop.Add(new JumpableWebRouter { RouterModule = new WebRouterModule { Name = "help" }, TargetRouter = news });

            // "help" is reached through shop's jump to news, not through a module.
            Assert.Equal("news", shop.Route(new WebRouterModule { Name = "help" }).Name);
            // "home" is found on the ancestor portal.
            Assert.Equal("portal", shop.Route(new WebRouterModule { Name = "home" }).Name);
            // Both shop children carry "item", and cart2 is the expected pick.
            Assert.Equal("cart2", shop.Route(new WebRouterModule { Name = "item" }).Name);
            // news and blog both carry "list", and blog is the expected pick.
            Assert.Equal("blog", shop.Route(new WebRouterModule { Name = "list" }).Name);
            // Path "111" lies nearer to blog's "11" than cart1's "112", whatever the Sequences.
            Assert.Equal("archive", blog.Route(new WebRouterModule { Name = "deep" }).Name);
            // A module carried by no router and no jump gives null.
            Assert.Null(shop.Route(new WebRouterModule { Name = "nowhere" }));
        }
    }
}
