namespace Sparrow.Reflection
{
    public class MethodProxy
    {
        public MethodProxy(object instance)
        {
            Instance = instance;
        }

        private object Instance { get; set; }

        /// <summary>
        /// Invokes a public method by name through the type's cached metadata, giving null when
        /// there is no such method or it returns nothing.
        /// </summary>
        public object Invoke(string name, params object[] parameters)
        {
            var method = Instance.Metadata().Methods[name];
            if (method != null)
            {
                return method.Invoke(Instance, parameters);
            }

            return null;
        }
    }
}
