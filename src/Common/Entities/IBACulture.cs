/*
 * Exposes a client language through one read-only property.
 */
using DalnoVan.WebService.BAService;

namespace DalnoVan.Common.Entities
{
    public interface IBACulture
    {
        
        ClientLanguageType Language { get; }
        
    }
}
