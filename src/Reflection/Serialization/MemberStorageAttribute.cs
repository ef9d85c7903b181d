using System;

namespace DalnoVan.Reflection.Serialization
{
    /// <summary>
    /// Marks a member as stored or not; a SecurityKey has its value stored encrypted under that
    /// key, and CanCreate has a load make the member's object anew rather than fill the one it
    /// holds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class MemberStorageAttribute : Attribute
    {
        public MemberStorageAttribute()
            : this(true)
        {
        }

        public MemberStorageAttribute(bool stored)
        {
            Stored = stored;
        }

        public bool Stored { get; private set; }

        public bool CanCreate { get; set; }

        public string SecurityKey { get; set; }
    }
}
