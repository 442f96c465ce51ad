using System.Data.Linq;

namespace Sparrow.Web.Router.Providers
{
    /// <summary>
    /// The LINQ to SQL context over the tables that the entities in Router.cs map.
    /// </summary>
    public class WebRouterDataContext : DataContext
    {
        public WebRouterDataContext(string connection)
            : base(connection)
        {
        }

        public Table<Router> Routers { get { return GetTable<Router>(); } }

        public Table<RouterModule> RouterModules { get { return GetTable<RouterModule>(); } }

        public Table<JumpableRouter> JumpableRouters { get { return GetTable<JumpableRouter>(); } }
    }
}
