namespace DalnoVan.WebService.BAService
{
    /// <summary>
    /// The languages the backup web service writes to its clients in.
    /// </summary>
    public enum ClientLanguageType
    {
        English,
        Dutch,
    }
}
