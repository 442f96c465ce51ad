/*
 * Implements IObjectPool on the remoting CallContext, so values are scoped to the current thread's
 * call context rather than shared across the process. The single instance holds no state of its
 * own; it forwards to GetData, SetData and FreeNamedDataSlot.
 */
namespace Sparrow
{
    public class MethodCallObjectPool : IObjectPool
    {
        // Fields

        private static IObjectPool _Instance;

        // Methods

        public object this[string name]
        {
            get
            {
                // Yields null when nothing was stored under this name, which makes
                // CallContext.Current create a new context.
                return System.Runtime.Remoting.Messaging.CallContext.GetData(name);
            }
        }

        public void Add(string name, object value)
        {
            System.Runtime.Remoting.Messaging.CallContext.SetData(name, value);
        }

        public void Remove(string name)
        {
            System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot(name);
        }


        // Properties

        public static IObjectPool Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Double-checked creation; it locks on typeof(IObjectPool), the same object
                    // WebRequestObjectPool.Instance locks on.
                    lock (typeof(IObjectPool))
                    {
                        if (_Instance == null)
                        {
                            _Instance = new MethodCallObjectPool();
                        }
                    }
                }

                return _Instance;
            }
        }
    }
}
