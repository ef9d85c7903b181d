namespace DalnoVan.Known.Objects
{
    /// <summary>
    /// What a filter's content names; a Folder filter ending in a backslash keeps the folder but
    /// not its content.
    /// </summary>
    public enum FilterItemType
    {
        Folder,
    }
}
