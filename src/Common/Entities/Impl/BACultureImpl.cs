/*
 * Converts a language code string into a ClientLanguageType once, at construction, through
 * EMailService.GetLanguageType, and exposes that value read-only.
 */
using System;
using DalnoVan.service.Backup2008;
using DalnoVan.Service.Communication;
using DalnoVan.WebService.BAService;

namespace DalnoVan.Common.Entities.Impl
{
    [Serializable]
    public class BACultureImpl : IBACulture
    {
        public BACultureImpl(string language)
        {
            this.Language = EMailService.GetLanguageType(language);
        }

        public ClientLanguageType Language { get; private set; }
    }
}
