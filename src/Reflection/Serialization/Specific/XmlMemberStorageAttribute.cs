/*
 * Chooses how BaseSettings stores a field or property; Attribute mode writes it as an attribute of
 * its parent element.
 */
using System;

namespace DalnoVan.Reflection.Serialization.Specific
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class XmlMemberStorageAttribute : Attribute
    {
        public XmlMemberStorageAttribute(XmlStorageMode mode)
        {
            Mode = mode;
        }

        public XmlStorageMode Mode { get; private set; }
    }
}
