/*
 * Holds an attribute object and an inherit flag as plain settable data.
 */
using System;
using System.Web;

namespace Sparrow.Reflection
{
    public class AttributeMetadata
    {
        public object Attribute { get; set; }

        public bool IsInherit { get; set; }
    }
}
