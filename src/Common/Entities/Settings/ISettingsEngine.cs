/*
 * Declares an engine that loads, saves and resets a settings object of class type. Its location
 * comes from a provider delegate, and flags report whether it is loaded, read-only, or uses
 * defaults.
 */
using DalnoVan.Known.Objects.Framework;

namespace DalnoVan.Common.Entities.Settings
{
    public delegate Function<string> SettingLocationProviderHandler();

    public interface ISettingsEngine<TSettingsType> where TSettingsType : class
    {
        TSettingsType Settings { get; }
        SettingLocationProviderHandler SettingsLocation { get; set; }
        void Load();
        void Save();
        void Reset();
        bool IsLoaded { get; }
        bool IsReadOnly { get;  set; }
        bool UseDefault { get; set; }
    }
}
