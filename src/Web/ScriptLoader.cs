/*
 * Declares an internal class with no members.
 */
namespace Sparrow.Web
{
    class ScriptLoader
    {
    }
}
