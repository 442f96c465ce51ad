/*
 * Contract for parts that AutoRunner finds through CallContext.Components and runs.
 */
namespace Sparrow.Web
{
    public interface IAutoRunnable
    {
        void Run();
    }
}
