/*
 * Wraps one constructor and, when created, records each custom attribute read from it with inherit
 * set to false, each wrapped in its own AttributeMetadata, in the order reflection returns them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class ConstructorMetadata : MemberMetadata
    {
        private ConstructorInfo constructor;
        
        public ConstructorMetadata(ConstructorInfo constructor)
        {
            this.constructor = constructor;

            Attributes = new List<AttributeMetadata>();
            foreach (var attribute in constructor.GetCustomAttributes(false))
            {
                Attributes.Add(new AttributeMetadata() { Attribute = attribute });
            }
        }
    }
}
