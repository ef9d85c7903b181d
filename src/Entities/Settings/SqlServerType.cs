/*
 * Marks a SQL server entry as existing, newly added, or removed.
 */
namespace DalnoVan.Entities.Settings
{
    public enum SqlServerType 
    {
        Existing,
        Added,
        Removed,
    }

}
