namespace DalnoVan.Reflection.Serialization.Specific
{
    /// <summary>
    /// Element is the default: a child element named after the member.
    /// </summary>
    public enum XmlStorageMode
    {
        Element,
        Attribute,
    }
}
