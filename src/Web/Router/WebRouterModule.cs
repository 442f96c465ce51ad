using System.Linq;

namespace Sparrow.Web.Router
{
    public class WebRouterModule
    {
        public virtual string Name { get; set; }

        /// <summary>
        /// The routers that carry this module.
        /// </summary>
        public virtual IQueryable<WebRouter> Routers
        {
            get
            {
                return Factory.Provider.Routers(this);
            }
        }
    }
}
