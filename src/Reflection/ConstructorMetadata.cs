using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sparrow.Reflection
{
    public class ConstructorMetadata : MemberMetadata
    {
        private ConstructorInfo contructor;
        
        public ConstructorMetadata(ConstructorInfo contructor)
        {
            this.contructor = contructor;

            Attributes = new List<AttributeMetadata>();
            // Passing false leaves out inherited attributes, so only those declared on the
            // constructor are kept.
            foreach (var attribute in contructor.GetCustomAttributes(false))
            {
                Attributes.Add(new AttributeMetadata() { Attribute = attribute });
            }
        }
    }
}
