/*
 * Finds all IAutoRunnable exports in the assembly directory and calls Run on each in the order the
 * container returns them; an exception from one stops the rest.
 */
using System.Runtime.CompilerServices;

namespace Sparrow.Web
{
    public class AutoRunner
    {
        public static void Run()
        {
            var list = CallContext.Components.FindAll<IAutoRunnable>();

            foreach (var run in list)
            {
                run.Run();
            }
        }
    }
}
