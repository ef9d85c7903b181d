using System;

namespace DalnoVan.Reflection
{
    /// <summary>
    /// Which members a class offers to reflection: their kind (fields, properties) and their
    /// visibility. A group left out counts as all of that group.
    /// </summary>
    [Flags]
    public enum ReflectingMembers
    {
        Fields = 1,
        Properties = 2,
        Instance = 4,
        Public = 8,
        NonPublic = 16,
    }
}
