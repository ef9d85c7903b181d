namespace DalnoVan.Reflection.Serialization
{
    /// <summary>
    /// Where a class's storage lies: a file of its own, or the place its specific storage
    /// attribute (such as XmlClassStorage) names.
    /// </summary>
    public enum StoragePlacement
    {
        File,
        SpecificLocationByAttribute,
    }
}
