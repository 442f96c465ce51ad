using System.Collections.Generic;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class PropertyMetadata : MemberMetadata
    {
        private PropertyInfo propertyInfo;

        public PropertyMetadata(PropertyInfo propertyInfo)
        {
            this.propertyInfo = propertyInfo;
            this.Name = propertyInfo.Name;
            this.Attributes = new List<AttributeMetadata>();
            foreach (var attribute in propertyInfo.GetCustomAttributes(false))
                this.Attributes.Add(new AttributeMetadata { Attribute = attribute });
        }

        /// <summary>
        /// Static properties ignore the instance; an indexed property throws here, not when built.
        /// </summary>
        public object GetValue(object instance)
        {
            return propertyInfo.GetValue(instance, null);
        }

        /// <summary>
        /// A read-only property throws here, not when built.
        /// </summary>
        public void SetValue(object instance, object value)
        {
            propertyInfo.SetValue(instance, value, null);
        }
    }
}
