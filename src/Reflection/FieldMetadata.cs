/*
 * Records a field's name and its directly declared attributes, and compiles a getter delegate once
 * at construction so that later reads through GetValue skip per-call reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class FieldMetadata : MemberMetadata
    {
        public FieldMetadata(FieldInfo fieldInfo)
        {
            this.Name = fieldInfo.Name;
            this.Attributes = new List<AttributeMetadata>();
            foreach (var attribute in fieldInfo.GetCustomAttributes(false))
                this.Attributes.Add(new AttributeMetadata { Attribute = attribute });

            var instance = Expression.Parameter(typeof(Object), "instance");
            // Static fields get a null target expression, so the instance argument is ignored for
            // them; instance fields cast it to the reflected type, which throws
            // InvalidCastException when a mismatched object is passed.
            var instanceCast = fieldInfo.IsStatic ? null : Expression.Convert(instance, fieldInfo.ReflectedType);
            var fieldAccess = Expression.Field(instanceCast, fieldInfo);
            // Boxes value-type fields, so a single Func<object, object> signature fits every field
            // type.
            UnaryExpression castfieldAccess = Expression.Convert(fieldAccess, typeof(object));
            var getter = Expression.Lambda<Func<object, object>>(castfieldAccess, instance);
            Getter = getter.Compile();
        }

        /// <summary>
        /// Holds the compiled delegate; GetValue only forwards to it.
        /// </summary>
        private Func<object, object> Getter { get; set; }

        public object GetValue(object instance)
        {
            return Getter(instance);
        }
    }
}
