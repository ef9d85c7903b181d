/*
 * Marks a class, and through Inherited its subclasses, with a set of ReflectingMembers flags that
 * the read-only Members property holds.
 */
using System;

namespace DalnoVan.Reflection
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ClassReflectableAttribute : Attribute
    {
        public ClassReflectableAttribute(ReflectingMembers members)
        {
            Members = members;
        }

        public ReflectingMembers Members { get; private set; }
    }
}
