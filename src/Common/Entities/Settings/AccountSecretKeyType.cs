/*
 * Names the two choices for how an account secret key is set.
 */
namespace DalnoVan.Common.Entities.Settings
{
    public enum AccountSecretKeyType
    {
        AutoGenerate,
        CertificateLicense,
    }
}
