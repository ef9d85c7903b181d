using System.Collections.Generic;

namespace DalnoVan.Common.Entities.Settings
{
    /// <summary>
    /// Valid Encryption Types for Encryption Settings in DalnoVan
    /// NOTE: Should be consistent with BAService.CryptoAlgorithm, except logically "no encryption"
    /// NOTE: XmlSerializer will be used on some settings thus Integer as underlying type
    /// </summary>
    public enum EncryptionTypeDefinition : int
    {
        /// <summary>
        /// -1 matches no valid type; the explicit numbers leave gaps, so cast integers with care.
        /// </summary>
        Unknown = -1,
        AES256 = 1,         // FIRST List Item - Default
        NoEncryption = 4,
    }
}
