using DalnoVan.WebService.BAService;

namespace DalnoVan.service.Backup2008
{
    public static class EMailService
    {
        /// <summary>
        /// The web service's language for a language code: Dutch for NL, English for any other.
        /// </summary>
        public static ClientLanguageType GetLanguageType(string language)
        {
            return language == "NL" ? ClientLanguageType.Dutch : ClientLanguageType.English;
        }
    }
}
