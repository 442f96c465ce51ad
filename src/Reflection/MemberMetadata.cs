/*
 * Name and attribute list shared by member kinds, filled in by PropertyMetadata's constructor.
 */
using System.Collections.Generic;

namespace Sparrow.Reflection
{
    public class MemberMetadata
    {
        public string Name { get; set; }

        public List<AttributeMetadata> Attributes { get; set; }
    }
}
