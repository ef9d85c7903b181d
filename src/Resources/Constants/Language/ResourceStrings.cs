using System.Globalization;
using System.Resources;

namespace DalnoVan.Resources.Constants.Language
{
    /// <summary>
    /// The program's strings, in the language that the settings set.
    /// </summary>
    public static class ResourceStrings
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("DalnoVan.Resources.Constants.Language.ResourceStrings", typeof(ResourceStrings).Assembly);

        public static string Language { get; set; }

        /// <summary>
        /// The string of that name in the current Language; null where there is none.
        /// </summary>
        public static string GetString(string name)
        {
            return resourceManager.GetString(name, new CultureInfo(Languages.GetCultureInfo(Language)));
        }
    }
}
