namespace DalnoVan.WebService.BAService
{
    /// <summary>
    /// The profile the web service gives a user at log-on; None until then.
    /// </summary>
    public enum UserProfileTypes
    {
        None,
    }
}
