namespace Sparrow.Web.Router
{
    internal static class Factory
    {
        public static IWebRouterProvider Provider
        {
            // Resolved on every read, so each call gets the provider exported as "default" anew.
            get { return CallContext.Components.Find<IWebRouterProvider>("default"); }
        }
    }
}
