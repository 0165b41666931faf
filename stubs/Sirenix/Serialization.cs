// Stand-in for Sirenix.Serialization: the namespace the scripts import; OdinSerialize marks a member for Odin's serializer.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
