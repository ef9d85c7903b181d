/*
 * Holds the settings folder set by Init and builds file paths inside it; BaseSettings reads
 * SettingsFolder and refuses to load or save while it is empty.
 */
using System.IO;

namespace DalnoVan.Utils.IO
{
    /// <summary>
    /// The paths of the settings files in the settings folder given to Init; empty before Init.
    /// </summary>
    public static class FilePathProvider
    {
        private static string settingsFolder = string.Empty;

        public static void Init(string folder)
        {
            // A null folder is kept as empty, so SettingsFolder is never null.
            settingsFolder = folder ?? string.Empty;
        }

        public static string SettingsFolder
        {
            get { return settingsFolder; }
        }

        public static string ClientSettingsFilePath
        {
            get { return GetFilePath("ClientSettings.xml"); }
        }

        public static string ServiceSettingsFilePath
        {
            get { return GetFilePath("ServiceSettings.xml"); }
        }

        public static string DefaultFiltersFilePath
        {
            get { return GetFilePath("Default.filters"); }
        }

        private static string GetFilePath(string fileName)
        {
            // Before Init, or after Init with null or an empty folder, each path is empty rather
            // than a bare file name; after Init(@"C:\Settings"), ServiceSettingsFilePath is
            // C:\Settings\ServiceSettings.xml.
            return settingsFolder.Length == 0 ? string.Empty : Path.Combine(settingsFolder, fileName);
        }
    }
}
