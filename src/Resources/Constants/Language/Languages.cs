namespace DalnoVan.Resources.Constants.Language
{
    public static class Languages
    {
        /// <summary>
        /// The culture name for a language code the program knows, EN or NL; English for any
        /// other code.
        /// </summary>
        public static string GetCultureInfo(string language)
        {
            switch (language)
            {
                case "NL":
                    return "nl-NL";
                default:
                    return "en-US";
            }
        }
    }
}
