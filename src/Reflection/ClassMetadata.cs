/*
 * Captures a type's simple name and wraps each attribute declared directly on it in an
 * AttributeMetadata; passing false to GetCustomAttributes leaves out inherited attributes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class ClassMetadata : MemberMetadata
    {
        public ClassMetadata(Type type)
        {
            this.Name = type.Name;
            this.Attributes = new List<AttributeMetadata>();
            foreach (var attribute in type.GetCustomAttributes(false))
                this.Attributes.Add(new AttributeMetadata { Attribute = attribute });
        }
    }
}
