/*
 * Named storage that CallContext uses to keep one context per request or call scope.
 */
namespace Sparrow
{
    public interface IObjectPool
    {
        object this[string name]
        {
            get;
        }

        void Add(string name, object value);

        void Remove(string name);
    }
}
