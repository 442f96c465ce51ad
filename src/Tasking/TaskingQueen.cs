/*
 * Declares an empty internal class in the tasking namespace.
 */
namespace Sparrow.Tasking
{
    class TaskingQueen
    {
    }
}
