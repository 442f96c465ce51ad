/*
 * Declares an empty public class with no state or behavior.
 */
namespace Sparrow.Web.Mvc
{
    public class Loader
    {
    }
}
