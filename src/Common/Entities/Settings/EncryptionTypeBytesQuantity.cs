/*
 * Each value is an AES key length in bytes: 16 bytes is 128 bits and 32 bytes is 256 bits.
 */
namespace DalnoVan.Common.Entities.Settings
{
    public enum EncryptionTypeBytesQuantity
    {
        AES128 = 16,
        AES256 = 32
    }
}
