/*
 * Holds the client's settings, persisted through the reflection storage attributes to
 * ClientSettings.xml under the DalnoVan/Settings path. The folder-taking constructor records the
 * machine name, points FilePathProvider at the folder, parses the process command line into
 * update, restart and trace flags, and reads EnableOfflineBackup straight from the XML file. Load
 * and Save are protected and are reached by SettingsEngine through reflection. Load makes the
 * stored Language the active resource language. Save lets the base write the file, then reopens it
 * and appends EnableOfflineBackup when that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Collections;
using DalnoVan.Reflection;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Reflection.Serialization.Specific;
using DalnoVan.Resources.Constants.Language;
using DalnoVan.Utils;
using DalnoVan.Utils.IO;
using DalnoVan.Reflection.Settings;

namespace DalnoVan.Common.Entities.Settings
{
    [ClassReflectable(ReflectingMembers.Instance | ReflectingMembers.Public | ReflectingMembers.NonPublic)]
    [ClassStorage(ReflectingMembers.Instance | ReflectingMembers.Public | ReflectingMembers.NonPublic, Placement = StoragePlacement.SpecificLocationByAttribute)]
    [XmlClassStorage("ClientSettings.xml", "DalnoVan/Settings", RelativePerProject = false)]
    public class ClientSettings : BaseSettings
    {
        public bool MinimizeToTray;
        public bool MinimizeToTrayOnStart;
        public bool ShowHiddenFiles;
        public string Language;
        [MemberStorage(false)]
        public bool EnableOfflineBackup;

        [MemberStorage(false)]
        public bool EnableOfflineBackupDependingOnLanguage
        {
            // Any Language other than exactly "EN" (case-sensitive, null included) forces true;
            // for example "NL" gives true, while "EN" returns the stored EnableOfflineBackup.
            get
            {
                var value = EnableOfflineBackup;
                if (this.Language != "EN")
                    value = true;
                return value;
            }
        }

        public bool ShowAcountTooSmallWarning = true;

        [MemberStorage(false)] public readonly string ComputerName;
        [MemberStorage(false)] public bool UpdateInCommandLine;
        [MemberStorage(false)] public bool RestartInCommandLine;

        private const string CommandLineArgUpdate = "/UPDATE";
        private const string CommandLineArgRestart = "/RESTART";
        private const string CommandLineArgTraceAll = "TRACEALL";
        private const string CommandLineArgTraceObjects = "TRACEOBJECTS";

        [MemberStorage(false)] private TraceModes traceMode;

        [MemberStorage(false)]
        public bool LanguageChanged;

        /// <summary>
        /// Upper-cased copies of every command-line argument, filled by AnalyzeCommandLine and
        /// searched by IsCommandLineArg.
        /// </summary>
        [MemberStorage(false)]
        private IList<string> cmdArgs = new List<string>();

        /// <summary>
        /// Used when no settings folder is known: it sets English for both ResourceStrings and
        /// Language and skips command-line parsing and the offline-backup read, so ComputerName
        /// stays null.
        /// </summary>
        public ClientSettings()
            : base("DalnoVan.Common.Entities.ClientSettings")
        {
            ResourceStrings.Language = "EN";
            Language = "EN";
        }

        /// <summary>
        /// Save later reads FilePathProvider.ClientSettingsFilePath, so the provider is initialised
        /// here with the same folder before anything else runs; the command line is parsed once per
        /// instance.
        /// </summary>
        public ClientSettings(string settingsFolder)
            : base("DalnoVan.Common.Entities.ClientSettings")
        {
            ComputerName = Environment.MachineName;
            FilePathProvider.Init(settingsFolder);
            AnalyzeCommandLine();
            InitializeEnableLocalBackup(settingsFolder);
        }

        private void InitializeEnableLocalBackup(string settingsFolder)
        {
            // Any failure here is swallowed and EnableOfflineBackup keeps false, including a
            // missing file, malformed XML, or text that Convert.ToBoolean rejects such as "yes".
            // "True" or "false" in any letter case are accepted.
            try
            {
                XmlDocument document = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities that
                // the file refers to.
                document.XmlResolver = null;
                document.Load(Path.Combine(settingsFolder, "ClientSettings.xml"));
                // The path is anchored at the document root, so the element is found only directly
                // under DalnoVan/Settings.
                XmlNode node = document.SelectSingleNode("DalnoVan/Settings/EnableOfflineBackup");
                if (node != null)
                    this.EnableOfflineBackup = Convert.ToBoolean(node.InnerText);
            }
            catch(Exception){}
        }

        [MemberStorage(false)]
        private bool launchOnStartup;

        public bool LaunchOnStartup
        {
            get { return launchOnStartup; }
            set
            {
                if (launchOnStartup != value)
                    launchOnStartup = value;
            }
        }

        [MemberStorage(false)]
        public TraceModes TraceMode
        {
            get { return traceMode; }
        }

        [MemberStorage(false)]
        public CultureInfo CultureInfo
        {
            get
            {
                // A new CultureInfo is built on every read, from the value
                // Languages.GetCultureInfo returns for Language.
                return new CultureInfo(Languages.GetCultureInfo(this.Language));
            }
        }

        /// <summary>
        /// Called by SettingsEngine through reflection; after the base fills the fields, the loaded
        /// Language becomes the active resource language.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            ResourceStrings.Language = Language;
        }

        protected override void Save()
        {
            // The base save writes the file first; it is then reloaded so EnableOfflineBackup can
            // be added as raw XML and written back.
            base.Save();
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(FilePathProvider.ClientSettingsFilePath);

            SaveEnableOfflineBackup(document);

            document.Save(FilePathProvider.ClientSettingsFilePath);
        }

        private void SaveEnableOfflineBackup(XmlDocument xmlDocument)
        {
            // Only ever adds: when the flag is true and no Settings/EnableOfflineBackup element
            // exists, one with text "True" is appended to the first //Settings match. When the
            // flag is false, nothing is written or removed.
            if (this.EnableOfflineBackup)
            {
                if (xmlDocument.SelectSingleNode("//Settings/EnableOfflineBackup") == null)
                {
                    XmlElement element = xmlDocument.CreateElement("EnableOfflineBackup");
                    element.InnerText = "True";
                    XmlNode node = xmlDocument.SelectSingleNode("//Settings");
                    if (node != null)
                        node.AppendChild(element);
                }
            }
        }

        private void AnalyzeCommandLine()
        {
            // Environment.GetCommandLineArgs includes the executable path as its first element;
            // every entry is upper-cased so that matching ignores case.
            foreach (string commandArg in Environment.GetCommandLineArgs())
                cmdArgs.Add(commandArg.ToUpper());
            UpdateInCommandLine = IsCommandLineArg(CommandLineArgUpdate);
            RestartInCommandLine = IsCommandLineArg(CommandLineArgRestart);
            // TRACEALL wins over TRACEOBJECTS when both are given; with neither, the mode is None.
            traceMode = IsCommandLineArg(CommandLineArgTraceAll) ? TraceModes.All : IsCommandLineArg(CommandLineArgTraceObjects) ? TraceModes.Objects : TraceModes.None;
        }

        private bool IsCommandLineArg(string argument)
        {
            // Matches whole arguments only: "/update" matches "/UPDATE", but "/UPDATE:1" or
            // "UPDATE" do not.
            return (cmdArgs.IndexOf(argument) >= 0);
        }
    }
}
