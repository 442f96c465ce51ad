/*
 * Checks the process-wide component container against the exports declared here: plain and named
 * lookups of a single export, a count of repeated exports, and the null or fallback result when a
 * contract has two exports or none. A second test counts how often AutoRunner runs the exported
 * task.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Sparrow.Web;
using Xunit;

// One CallContext.Components container serves the whole process, and MEF containers are not
// thread-safe unless asked to be, so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sparrow.Tests
{
    public interface IPlugin { }

    public interface IRepeated { }

    [Export(typeof(IPlugin))]
    public class Plugin : IPlugin { }

    [Export("named", typeof(IPlugin))]
    public class NamedPlugin : IPlugin { }

    [Export(typeof(IRepeated))]
    public class FirstRepeated : IRepeated { }

    [Export(typeof(IRepeated))]
    public class SecondRepeated : IRepeated { }

    [Export(typeof(IAutoRunnable))]
    public class CountingTask : IAutoRunnable
    {
        /// <summary>
        /// Static, so the count outlives each instance and each test; the test below compares
        /// against the value read before the run, not against zero.
        /// </summary>
        public static int Runs;

        public void Run() { Runs++; }
    }

    public class ComponentFactoryTests
    {
        [Fact]
        public void FindsPartsInTheBinaryFolder()
        {
            var components = CallContext.Components;

            Assert.IsType<Plugin>(components.Find<IPlugin>());
            Assert.IsType<NamedPlugin>(components.Find<IPlugin>("named"));
            Assert.IsType<NamedPlugin>(components.FindAll<IPlugin>("named").Single());
            // FirstRepeated and SecondRepeated both export IRepeated, giving 2.
            Assert.Equal(2, components.FindAll<IRepeated>().Count());

            // More than one export, or none, gives the fallback.
            var fallback = new FirstRepeated();
            Assert.Null(components.Find<IRepeated>());
            Assert.Same(fallback, components.Find<IRepeated>(() => fallback));
            Assert.Null(components.Find<IPlugin>("missing"));
            Assert.Empty(components.FindAll<IPlugin>("missing"));
        }

        [Fact]
        public void AutoRunnerRunsEachExportedTask()
        {
            var before = CountingTask.Runs;

            AutoRunner.Run();

            // One call must raise the count by exactly one.
            Assert.Equal(before + 1, CountingTask.Runs);
        }
    }
}
