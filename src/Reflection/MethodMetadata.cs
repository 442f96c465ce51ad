/*
 * Turns a MethodInfo into a single Invoke entry point that takes the instance as object and the
 * arguments as an object array. The compiled expression casts each to its declared type before the
 * call, boxes any result and returns null for void methods. Attributes are recorded the same way
 * as for constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sparrow.Reflection
{
    /// <summary>
    /// Compiles one delegate per method at construction, so later Invoke calls avoid reflection.
    /// Generic method definitions and methods with ref or out parameters are invoked through
    /// reflection, which writes ref and out values back into the parameters array.
    /// </summary>
    public class MethodMetadata : MemberMetadata
    {
        public MethodMetadata(MethodInfo methodInfo)
        {
            this.Name = methodInfo.Name;

            Attributes = new List<AttributeMetadata>();
            foreach (var attribute in methodInfo.GetCustomAttributes(false))
            {
                Attributes.Add(new AttributeMetadata() { Attribute = attribute });
            }

            var instance = Expression.Parameter(typeof(object), "instance");
            var parameters = Expression.Parameter(typeof(object[]), "parameters");

            var parameterList = new List<Expression>();

            var parameterInfos = methodInfo.GetParameters();
            if (methodInfo.ContainsGenericParameters || parameterInfos.Any(i => i.ParameterType.IsByRef))
            {
                // Reflection's Invoke has the same (object, object[]) shape, so the method group
                // fits the Invoker delegate directly.
                Invoker = methodInfo.Invoke;
                return;
            }

            for (var i = 0; i < parameterInfos.Length; i++)
            {
                // Example: for M(int a, string b), parameters[0] is unboxed to int and
                // parameters[1] cast to string; too short an array throws
                // IndexOutOfRangeException, and a wrong type throws InvalidCastException.
                var item = Expression.ArrayIndex(parameters, Expression.Constant(i));
                var value = Expression.Convert(item, parameterInfos[i].ParameterType);

                parameterList.Add(value);
            }

            // A static method gets a null target; otherwise the instance is cast to ReflectedType,
            // so an unrelated object throws InvalidCastException.
            var source = methodInfo.IsStatic ? null : Expression.Convert(instance, methodInfo.ReflectedType);
            var body = Expression.Call(source, methodInfo, parameterList);

            if (body.Type == typeof(void))
            {
                // A void call has no value to convert to object, so it is compiled as an Action,
                // and the wrapper returns null to fit the shared Func signature.
                var methodCall = Expression.Lambda<Action<object, object[]>>(body, instance, parameters);
                var execute = methodCall.Compile();

                Invoker = (instance2, parameters2) => { execute(instance2, parameters2); return null; };
            }
            else
            {
                // Boxes value-type results so that every method fits the same Func signature.
                var convert = Expression.Convert(body, typeof(object));

                var methodCall = Expression.Lambda<Func<object, object[], object>>(convert, instance, parameters);
                Invoker = methodCall.Compile();
            }
        }

        private Func<object, object[], object> Invoker { get; set; }

        public object Invoke(object instance, params object[] parameters)
        {
            return Invoker(instance, parameters);
        }
    }
}
