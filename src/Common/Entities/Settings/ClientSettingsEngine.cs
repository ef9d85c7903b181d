/*
 * Singleton engine that supplies ClientSettings objects to the generic load and save logic of
 * SettingsEngine.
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
    public sealed class ClientSettingsEngine : SettingsEngine<ClientSettingsEngine, ClientSettings>
    {
        private ClientSettingsEngine()
        {
        }

        public void CreateDefaultInstance()
        {
            // Replaces the current instance with a fresh one without loading stored values; a
            // later Load fills that same object.
            this.settingsInstance = this.CreateInstance();
        }

        protected override ClientSettings CreateInstance()
        {
            // With a location provider, the handler is called and the delegate it returns is
            // invoked to get the settings folder, which selects the folder constructor. Without
            // one, the English-only parameterless constructor is used.
            return this.settingsLocation != null ? new ClientSettings(this.settingsLocation().Invoke()) : new ClientSettings();
        }

    }
}
