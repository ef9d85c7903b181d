/*
 * Generic singleton base that owns one settings object per engine type. It creates that object
 * through the subclass's CreateInstance and drives the object's non-public Load and Save methods
 * by reflection. Settings loads lazily on first access, IsReadOnly suppresses saving, and
 * UseDefault suppresses loading.
 */
using System;
using System.Reflection;
using DalnoVan.Known.Objects.Framework;

namespace DalnoVan.Common.Entities.Settings
{
    public abstract class SettingsEngine<TSettingsEngineType, TSettingsType> : Singleton<TSettingsEngineType>, ISettingsEngine<TSettingsType>
        where TSettingsEngineType : class
        where TSettingsType : class, new()
    {
        protected TSettingsType settingsInstance;
        /// <summary>
        /// Delegate that resolves the settings folder; when it is null, settings types fall back to
        /// their parameterless constructors.
        /// </summary>
        protected SettingLocationProviderHandler settingsLocation;
        protected bool isLoaded;

        protected SettingsEngine()
        {
            IsReadOnly = false;
        }

        protected abstract TSettingsType CreateInstance();

        public TSettingsType Settings
        {
            get
            {
                // Loads lazily. With UseDefault set and no instance assigned, Load creates nothing
                // and this returns null.
                if (this.settingsInstance == null)
                    Load();
                return this.settingsInstance;
            }
        }

        public SettingLocationProviderHandler SettingsLocation
        {
            get { return settingsLocation; }
            set { settingsLocation = value; }
        }

        public bool IsReadOnly { get; set; }

        public bool UseDefault { get; set; }

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        public void Load()
        {
            // UseDefault marks the engine as loaded without creating or reading an instance.
            if (UseDefault)
            {
                isLoaded = true;
                return;
            }

            if (this.settingsInstance == null)
                this.settingsInstance = this.CreateInstance();

            GetMethod("Load").Invoke(this.settingsInstance, new object[0]);
            isLoaded = true;
        }

        public void Save()
        {
            if (IsReadOnly)
                return;

            if (this.settingsInstance == null)
                this.settingsInstance = this.CreateInstance();

            GetMethod("Save").Invoke(this.settingsInstance, new object[0]);
        }

        /// <summary>
        /// A null instance gets a fresh, unloaded one from CreateInstance; an existing instance is
        /// reloaded in place, so stored values overwrite its fields.
        /// </summary>
        public void Reset()
        {
            if (this.settingsInstance == null)
                this.settingsInstance = this.CreateInstance();
            else
                GetMethod("Load").Invoke(this.settingsInstance, new object[0]);

            isLoaded = true;
        }

        private MethodInfo GetMethod(string methodName)
        {
            // Looks up a parameterless, non-public instance method on the settings type, which
            // matches protected Load and Save overrides. A public or parameterised method of that
            // name is not found, and NotSupportedException is thrown.
            MethodInfo method = typeof(TSettingsType).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic, Type.DefaultBinder, Type.EmptyTypes, null);
            if (method == null)
                throw new NotSupportedException(string.Format("Class has not non-public method with name \"{0}\"", methodName));
            return method;
        }
    }
}
