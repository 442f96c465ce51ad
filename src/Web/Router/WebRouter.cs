/*
 * Models one node of a router tree whose relations come from Factory.Provider: parent, children,
 * siblings, jump links and modules are fetched on demand. Each router carries a RoutePath built
 * from its parent's path and sequence, and a URL built along the parent chain. Route picks the
 * router that should handle a module, trying in turn a jump link, the parent, the children, the
 * siblings and, last, the closest router among those listing the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Concurrent;
using Sparrow.Extensions;

namespace Sparrow.Web.Router
{
    public class WebRouter
    {
        private WebRouter _ParentRouter;
        /// <summary>
        /// Set once ParentRouter is assigned, so an assigned null is not reloaded from the provider.
        /// </summary>
        private bool _ParentRouterSet;
        /// <summary>
        /// Starts at 1, and the setter keeps it at 1 or more.
        /// </summary>
        private int _Sequence = 1;

        public WebRouter()
        {
            // Only this constructor sets Parameters to an empty array; the parent constructor
            // leaves it null.
            this.Parameters = new string[0];
        }

        public WebRouter(WebRouter parentRouter)
        {
            _ParentRouter = parentRouter;
        }

        public virtual string Id { get; set; }

        public virtual WebRouter ParentRouter
        {
            get
            {
                // Until the setter runs, reads go through LazyInit with a provider lookup as the
                // source of the value, even when a parent came from the constructor.
                if (!_ParentRouterSet)
                    _ParentRouter = _ParentRouter.LazyInit(() => Factory.Provider.ParentRouter(this));
                return _ParentRouter;
            }
            set
            {
                _ParentRouter = value;
                _ParentRouterSet = true;
                // Assigning a parent recomputes RoutePath at once, so the parent's own RoutePath
                // and Sequence should be final before children are attached.
                Reroute();
            }
        }

        public virtual IQueryable<WebRouter> ChildRouters
        {
            get
            {
                return Factory.Provider.ChildRouters(this);
            }
        }

        public virtual IQueryable<WebRouter> SiblingRouters
        {
            get
            {
                // A router with no parent takes the root routers as its siblings.
                if (ParentRouter == null)
                    return Factory.Provider.RootRouters();

                return ParentRouter.ChildRouters;
            }
        }

        public virtual IQueryable<JumpableWebRouter> JumpableRouters
        {
            get
            {
                return Factory.Provider.JumpableRouters(this);
            }
        }

        public virtual IQueryable<WebRouterModule> Modules { get { return Factory.Provider.RouterModules(this); } }

        public virtual bool Add(JumpableWebRouter router)
        {
            return Factory.Provider.Add(this, router);
        }

        public virtual bool Remove(JumpableWebRouter router)
        {
            return Factory.Provider.Remove(this, router);
        }

        public virtual bool Add(WebRouter router)
        {
            // Sets the child's parent first, which reroutes its RoutePath, before the provider
            // stores it.
            router.ParentRouter = this;
            return Factory.Provider.Add(router);
        }

        public virtual bool Remove(WebRouter router)
        {
            // Also assigns the parent, so the child's RoutePath is recomputed from this router
            // before the provider removes it.
            router.ParentRouter = this;
            return Factory.Provider.Remove(router);
        }

        public virtual bool Add(WebRouterModule action)
        {
            return Factory.Provider.AddRouterModule(this, action);
        }

        public virtual bool Remove(WebRouterModule action)
        {
            return Factory.Provider.RemoveRouterModule(this, action);
        }

        public virtual string Name { get; set; }

        public virtual int Sequence
        {
            get
            {
                return this._Sequence;
            }
            set
            {
                // Zero and negative values are ignored and the previous sequence is kept.
                if (value > 0)
                    this._Sequence = value;
            }
        }

        public virtual string RoutePath { get; set; }

        public virtual void Reroute()
        {
            if (ParentRouter == null)
            {
                // All root routers share the path "1".
                this.RoutePath = "1";
                return;
            }

            // Appends the parent's sequence, not this router's: under a root with sequence 2 every
            // child gets "12", and below a child with sequence 3 every grandchild gets "123".
            this.RoutePath = ParentRouter.RoutePath + ParentRouter.Sequence.ToString();
        }

        public virtual string Url
        {
            get
            {
                // Each level adds a slash and its URL-encoded Name; at the root,
                // Configuration.RootRouter is prefixed with no slash added between them.
                if (ParentRouter != null)
                    return ParentRouter.Url + "/" + HttpUtility.UrlEncode(Name);

                return Configuration.RootRouter + HttpUtility.UrlEncode(this.Name);
            }
        }

        public string[] Parameters { get; set; }

        public virtual WebRouter Route(WebRouterModule action)
        {
            WebRouter result = null;

            // A jump link with a matching module name wins outright, ahead of the parent and
            // children.
            var jumpable = this.JumpableRouters.Where(i => i.RouterModule.Name == action.Name).Select(i => i.TargetRouter).FirstOrDefault();
            if (jumpable != null) return jumpable;

            // Next comes the direct parent, when it lists the module.
            if (ParentRouter != null && ParentRouter.Modules.Any(i => i.Name == action.Name)) return ParentRouter;

            // Among children listing the module the highest Sequence wins; AsEnumerable moves the
            // filter into memory, so each child's Modules is queried one by one.
            result = ChildRouters.AsEnumerable().Where(i => i.Modules.Any(v => v.Name == action.Name))
                .OrderByDescending(i => i.Sequence).FirstOrDefault();
            if (result != null) return result;

            // Siblings are searched the same way, again preferring the highest Sequence.
            result = SiblingRouters.AsEnumerable().Where(i => i.Modules.Any(v => v.Name == action.Name))
                .OrderByDescending(i => i.Sequence).FirstOrDefault();
            if (result != null) return result;

            // Fallback over every router listing the module: the lowest score wins, and a tie
            // keeps the router met first because the comparison is strict.
            long minSequence = long.MaxValue;
            foreach (var router in action.Routers)
            {
                if (router.RoutePath == this.RoutePath)
                {
                    // On the same path the score is only the sequence gap; sequences 3 and 5 score
                    // 2.
                    int seq = Math.Abs(this.Sequence - router.Sequence);
                    if (seq < minSequence)
                    {
                        minSequence = seq;
                        result = router;
                    }
                }
                else
                {
                    // On different paths, each path goes through Fix(19, '0') and is parsed as a
                    // long; the score is the gap between those numbers plus both sequences.
                    long path = Math.Abs(long.Parse(this.RoutePath.Fix(19, '0')) - long.Parse(router.RoutePath.Fix(19, '0'))) + router.Sequence + this.Sequence;
                    if (path < minSequence)
                    {
                        minSequence = path;
                        result = router;
                    }
                }
            }

            // Null when action.Routers is empty.
            return result;
        }
    }
}
