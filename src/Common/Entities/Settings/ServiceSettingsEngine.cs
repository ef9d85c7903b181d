/*
 * Singleton engine that supplies ServiceSettings objects to SettingsEngine and adds accessors to
 * read, replace and save, or reset the instance.
 */
using DalnoVan.Reflection;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Reflection.Serialization.Specific;
using DalnoVan.WebService.BAService;
using DalnoVan.Known.Objects.Framework;
using DalnoVan.Logging;
using DalnoVan.service.Backup2008;
using DalnoVan.Service.Communication;
using DalnoVan.Utils.IO;
using DalnoVan.Utils.System;
using DalnoVan.Utils;
using Microsoft.Win32;
using DalnoVan.Resources.Constants.Language;
using DalnoVan.Reflection.Settings;


namespace DalnoVan.Common.Entities.Settings
{
    public sealed class ServiceSettingsEngine : SettingsEngine<ServiceSettingsEngine, ServiceSettings>
    {        
        private ServiceSettingsEngine(){}

        protected override ServiceSettings CreateInstance()
        {
            // The folder is resolved the same way as in the client engine: the provider's returned
            // delegate is invoked to get it.
            return this.settingsLocation != null ? new ServiceSettings(this.settingsLocation().Invoke())
                                                 : new ServiceSettings();
        }

        public ServiceSettings GetSettingsHandler()
        {
            // Reads through Settings, so the first call triggers Load.
            return Settings;
        }

        public void SetSettingsHandler(ServiceSettings value)
        {
            // The new instance is saved immediately, unless IsReadOnly turns Save into a no-op.
            this.settingsInstance = value;
            Save();
        }
        
        public void CreateDefault()
        {
            // Always uses the parameterless constructor, ignoring any configured location, and
            // does not load.
            this.settingsInstance = new ServiceSettings();
        }
    }
}
