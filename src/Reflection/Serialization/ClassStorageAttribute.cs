using System;

namespace DalnoVan.Reflection.Serialization
{
    /// <summary>
    /// Names the members of a class that the settings storage keeps. A class without it keeps
    /// its instance fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ClassStorageAttribute : Attribute
    {
        public ClassStorageAttribute(ReflectingMembers members)
        {
            Members = members;
        }

        public ReflectingMembers Members { get; private set; }

        public StoragePlacement Placement { get; set; }
    }
}
