/*
 * Stores web routes, their parent-child tree, the module names attached to each route and jumpable
 * links between routes in a database, through one LINQ to SQL data context opened from the
 * "Sparrow" connection string. MEF exports it as an IWebRouterProvider under the contract name
 * "default", and NonShared creation gives each import its own instance and so its own context.
 * Write methods find the stored row, change it and call SubmitChanges at once, so every write
 * commits on its own. Read methods return deferred queries that project rows into WebRouter,
 * WebRouterModule and JumpableWebRouter objects and run against this instance's context only when
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.ComponentModel.Composition;
namespace Sparrow.Web.Router.Providers
{
    [Export("default", typeof(IWebRouterProvider))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MSSQLProvider : IWebRouterProvider
    {
        public MSSQLProvider()
        {
            // The indexer returns null rather than throwing when no entry has this name, hence the
            // explicit check below.
            var connectionString = ConfigurationManager.ConnectionStrings["Sparrow"];

            if (connectionString == null)
            {
                throw new KeyNotFoundException("Sparrow in ConnectionStrings");
            }

            // Every provider instance builds its own context, so objects tracked here are not seen
            // by other instances.
            DataContext = new WebRouterDataContext(connectionString.ConnectionString);
        }

        /// <summary>
        /// Shared by every method below; its change tracking is what lets Update and the Remove
        /// methods edit or delete the rows they fetched.
        /// </summary>
        private WebRouterDataContext DataContext { get; set; }

        #region IWebRouterProvider Members

        public bool Add(WebRouter router)
        {
            // Returns false for a null router or when a row already has the caller's Id; the check
            // runs on the incoming Id before it is replaced.
            if (router != null && DataContext.Routers.Any(i => i.Id == router.Id) == false)
            {
                // The caller's object is changed in place, so after a successful Add it carries
                // the new 36-character hyphenated GUID string as its Id.
                router.Id = Guid.NewGuid().ToString();
                Router r = new Router
                {
                    Id = router.Id,
                    Name = router.Name,
                    RoutePath = router.RoutePath,
                    Sequence = router.Sequence,
                };

                // A null parent stores a root route, which RootRouters then returns; otherwise
                // only the parent's Id is kept.
                if (router.ParentRouter == null)
                {
                    r.ParentId = null;
                }
                else
                {
                    r.ParentId = router.ParentRouter.Id;
                }

                DataContext.Routers.InsertOnSubmit(r);
                DataContext.SubmitChanges();

                return true;
            }

            // Add is the only write besides Update that can report false.
            return false;
        }

        /// <summary>
        /// Returns true for a null router, an unknown Id or a completed delete, so the result never
        /// tells whether a row existed.
        /// </summary>
        public bool Remove(WebRouter router)
        {
            if (router == null)
            {
                return true;
            }

            Router r = DataContext.Routers.FirstOrDefault(i => i.Id == router.Id);
            if (r == null)
            {
                return true;
            }

            DataContext.Routers.DeleteOnSubmit(r);
            DataContext.SubmitChanges();

            return true;
        }

        public bool Update(WebRouter router)
        {
            if (router == null)
            {
                return false;
            }

            // Fetches the tracked row; setting its properties below is enough for SubmitChanges to
            // write them.
            Router r = DataContext.Routers.FirstOrDefault(i => i.Id == router.Id);
            if (r == null)
            {
                // Unlike Remove, a missing row is reported as false.
                return false;
            }

            r.Name = router.Name;
            r.Sequence = router.Sequence;
            r.RoutePath = router.RoutePath;

            // A null ParentRouter makes this a root route. A parent left unset is read from the
            // store, so it is kept.
            if (router.ParentRouter == null)
            {
                r.ParentId = null;
            }
            else
            {
                r.ParentId = router.ParentRouter.Id;
            }

            DataContext.SubmitChanges();

            return true;
        }

        /// <summary>
        /// The projections here and below never fill ParentRouter; a WebRouter read back loads
        /// it from the store on first read, so Update keeps its ParentId.
        /// </summary>
        public IQueryable<WebRouter> Routers()
        {
            // ParentId is not selected, so the parent link has to be read through ParentRouter or
            // ChildRouters.
            return from i in DataContext.Routers
                   select new WebRouter
                   {
                       Id = i.Id,
                       Name = i.Name,
                       Sequence = i.Sequence,
                       RoutePath = i.RoutePath
                   };
        }

        public IQueryable<WebRouter> RootRouters()
        {
            // Roots are rows with a null ParentId, returned in ascending Sequence order.
            return from i in DataContext.Routers
                   where i.ParentId == null
                   orderby i.Sequence ascending
                   select new WebRouter
                   {
                       Id = i.Id,
                       Name = i.Name,
                       Sequence = i.Sequence,
                       RoutePath = i.RoutePath
                   };
        }

        public IQueryable<JumpableWebRouter> JumpableRouters(WebRouter router)
        {
            // Filters the jump rows of the given router first, then left-joins each TargetRouterId
            // to its route row, so jump rows whose target matches no stored route stay in the
            // join.
            IQueryable<JumpableWebRouter> jumpableRouters =
                from j in (from j in DataContext.JumpableRouters
                          where j.RouterId == router.Id
                          select j)
                join r in DataContext.Routers on j.TargetRouterId equals r.Id into list
                from i in list.DefaultIfEmpty()
                select new JumpableWebRouter
                {
                    // Only the module name is carried over; a module is identified by name alone
                    // throughout this provider.
                    RouterModule = new WebRouterModule
                                    {
                                        Name = j.RouterModuleName,
                                    },
                    TargetRouter = new WebRouter
                    {
                        Id = i.Id,
                        Name = i.Name,
                        Sequence = i.Sequence,
                        RoutePath = i.RoutePath
                    }
                };


            return jumpableRouters;
        }

        public IQueryable<WebRouterModule> RouterModules(WebRouter router)
        {
            // Lists the module names linked to one route through the RouterModules table.
            return from i in DataContext.RouterModules
                   where i.RouterId == router.Id
                   select new WebRouterModule
                   {
                       Name = i.RouterModuleName,
                   };
        }

        public IQueryable<WebRouter> Routers(WebRouterModule routerModule)
        {
            // The reverse of RouterModules: goes from a module name to every route linked to it,
            // reading route fields through each link row's Router reference.
            return from i in DataContext.RouterModules
                   where i.RouterModuleName == routerModule.Name
                   select new WebRouter
                   {
                       Id = i.Router.Id,
                       Name = i.Router.Name,
                       Sequence = i.Router.Sequence,
                       RoutePath = i.Router.RoutePath,
                   };
        }

        public WebRouter ParentRouter(WebRouter router)
        {
            // Self-join from the child row to the row whose Id equals its ParentId; FirstOrDefault
            // gives null for a root route or an unknown Id.
            return (from c in DataContext.Routers
                   where c.Id == router.Id
                   join i in DataContext.Routers on c.ParentId equals i.Id
                   select new WebRouter
                   {
                       Id = i.Id,
                       Name = i.Name,
                       Sequence = i.Sequence,
                       RoutePath = i.RoutePath,
                   }).FirstOrDefault();
        }

        public bool AddRouterModule(WebRouter router, WebRouterModule routerModule)
        {
            // A link is keyed by the pair of route Id and module name.
            var query = from i in DataContext.RouterModules
                        where i.RouterId == router.Id && i.RouterModuleName == routerModule.Name
                        select i;

            // An existing link counts as success, so repeated calls add nothing and the method
            // always returns true.
            if (query.Any())
            {
                return true;
            }

            RouterModule rm = new RouterModule
            {
                RouterId = router.Id,
                RouterModuleName = routerModule.Name
            };

            DataContext.RouterModules.InsertOnSubmit(rm);
            DataContext.SubmitChanges();

            return true;
        }

        public bool RemoveRouterModule(WebRouter router, WebRouterModule routerModule)
        {
            var query = from i in DataContext.RouterModules
                        where i.RouterId == router.Id && i.RouterModuleName == routerModule.Name
                        select i;

            // A missing link is treated like a removed one and also returns true.
            RouterModule rm = query.FirstOrDefault();

            if (rm == null)
            {
                return true;
            }

            DataContext.RouterModules.DeleteOnSubmit(rm);
            DataContext.SubmitChanges();

            return true;
        }

        public bool Add(WebRouter router, JumpableWebRouter jumpableRouter)
        {
            // A jump link is keyed by three values: source route Id, module name and target route
            // Id, so the same target may be linked once per module.
            var query = from i in DataContext.JumpableRouters
                        where i.RouterId == router.Id &&
                              i.RouterModuleName == jumpableRouter.RouterModule.Name &&
                              i.TargetRouterId == jumpableRouter.TargetRouter.Id
                        select i;

            // As with modules, a duplicate is not inserted and still returns true.
            if (query.Any())
            {
                return true;
            }

            JumpableRouter jr = new JumpableRouter
            {
                RouterId = router.Id,
                RouterModuleName = jumpableRouter.RouterModule.Name,
                TargetRouterId = jumpableRouter.TargetRouter.Id,
            };

            DataContext.JumpableRouters.InsertOnSubmit(jr);
            DataContext.SubmitChanges();

            return true;
        }

        public bool Remove(WebRouter router, JumpableWebRouter jumpableRouter)
        {
            // Matches on the same three values as Add, so only an exact triple is deleted.
            var query = from i in DataContext.JumpableRouters
                        where i.RouterId == router.Id &&
                              i.RouterModuleName == jumpableRouter.RouterModule.Name &&
                              i.TargetRouterId == jumpableRouter.TargetRouter.Id
                        select i;

            JumpableRouter jr = query.FirstOrDefault();

            if (jr == null)
            {
                return true;
            }

            DataContext.JumpableRouters.DeleteOnSubmit(jr);
            DataContext.SubmitChanges();

            return true;
        }

        public IQueryable<WebRouter> ChildRouters(WebRouter webRouter)
        {
            // Returns direct children only, ordered by Sequence; deeper levels need a further call
            // per child.
            return from i in DataContext.Routers
                   where i.ParentId == webRouter.Id
                   orderby i.Sequence ascending
                   select new WebRouter
                   {
                       Id = i.Id,
                       Name = i.Name,
                       Sequence = i.Sequence,
                       RoutePath = i.RoutePath
                   };
        }

        #endregion
    }
}
