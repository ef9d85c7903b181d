/*
 * The outcome of storing a secret key: stored now, stored earlier, or not stored.
 */
namespace DalnoVan.Entities
{
    public enum SecretKeyStorageResult
    {
        KeyStored,
        KeyStoredPreviously,
        KeyNotStored,
    }
}
