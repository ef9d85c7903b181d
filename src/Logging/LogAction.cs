namespace DalnoVan.Logging
{
    /// <summary>
    /// What the program was doing when it wrote an entry.
    /// </summary>
    public enum LogAction
    {
        LoadSettings,
        Security,
    }
}
