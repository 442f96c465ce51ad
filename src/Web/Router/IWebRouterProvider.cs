/*
 * Declares the store behind the router tree. It adds, removes and updates routers, attaches
 * modules and jumpable routers to them, and answers queries for roots, children, parents and the
 * routers carrying a module. Queries come back as IQueryable, so callers can add operators before
 * running them.
 */
using System.Linq;

namespace Sparrow.Web.Router
{
    /// <summary>
    /// Stores the router tree; Factory.Provider finds the one exported under the contract "default".
    /// </summary>
    public interface IWebRouterProvider
    {
        bool Add(WebRouter router);

        bool Remove(WebRouter router);

        bool Update(WebRouter router);

        IQueryable<WebRouter> Routers();

        IQueryable<WebRouter> RootRouters();

        IQueryable<JumpableWebRouter> JumpableRouters(WebRouter router);

        IQueryable<WebRouterModule> RouterModules(WebRouter router);

        /// <summary>
        /// The reverse of RouterModules; WebRouterModule.Routers passes itself here.
        /// </summary>
        IQueryable<WebRouter> Routers(WebRouterModule routerModule);

        WebRouter ParentRouter(WebRouter router);

        bool AddRouterModule(WebRouter router, WebRouterModule routerModule);

        bool RemoveRouterModule(WebRouter router, WebRouterModule routerModule);

        bool Add(WebRouter router, JumpableWebRouter jumpableRouter);

        bool Remove(WebRouter router, JumpableWebRouter jumpableRouter);

        IQueryable<WebRouter> ChildRouters(WebRouter webRouter);
    }
}
