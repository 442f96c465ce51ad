/*
 * Pairs a router module with the target router that WebRouter.Route jumps to.
 */
namespace Sparrow.Web.Router
{
    public class JumpableWebRouter
    {
        public WebRouterModule RouterModule { get; set; }

        public WebRouter TargetRouter { get; set; }
    }
}
