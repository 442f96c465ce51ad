/*
 * Resolves the element provider from the shared container anew on every read of Provider.
 */
using Sparrow;
using Sparrow.IoC;

namespace Sparrow.Globalization
{
    internal static class Factory
    {
        public static IElementProvider Provider
        {
            get { return ContextContainer.Shared.Resolve<IElementProvider>(); }
        }
    }
}
