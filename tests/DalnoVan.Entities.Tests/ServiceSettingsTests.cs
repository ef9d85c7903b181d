/*
 * Checks the engine's round trip through ServiceSettings.xml in a temporary folder, with secrets
 * kept out of the plain text. It also covers repair of hand-edited values, migration of old
 * filters, the save event and the fallback for an unreadable file, then the rules in
 * ServiceSettings, SqlServerSettings, CompressionSettings and Account. TestSupport.StartOn between
 * steps drops the loaded instance, so each Load reads the file as a new process would.
 */
using System;
using System.IO;
using System.Xml;
using DalnoVan.Common.Entities.Settings;
using DalnoVan.Entities.Settings;
using DalnoVan.Known.Objects;
using DalnoVan.Utils.IO;
using Xunit;

namespace DalnoVan.Entities.Tests
{
    public class ServiceSettingsTests
    {
        private readonly string folder = TestSupport.NewFolder();
        private readonly ServiceSettingsEngine engine = ServiceSettingsEngine.Instance;

        /// <summary>
        /// Loads defaults, applies the change, saves, then restarts and loads, so the result comes
        /// from the file. Called with an empty change, it just produces a saved file to edit.
        /// </summary>
        private ServiceSettings SaveAndReload(Action<ServiceSettings> change)
        {
            TestSupport.StartOn(folder);
            engine.Load();
            change(engine.Settings);
            engine.Save();
            TestSupport.StartOn(folder);
            engine.Load();
            return engine.Settings;
        }

        private void EditFile(string element, string value)
        {
            var document = new XmlDocument();
            document.Load(FilePathProvider.ServiceSettingsFilePath);
            // Elements sit under DalnoVan/Settings. A missing element makes SelectSingleNode
            // return null, and the assignment throws.
            document.SelectSingleNode("DalnoVan/Settings/" + element).InnerText = value;
            document.Save(FilePathProvider.ServiceSettingsFilePath);
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBackWithSecretsEncrypted()
        {
            TestSupport.StartOn(folder);
            engine.Load();
            // An empty folder gives defaults: the temp path is the folder plus \Temp\0, and the
            // default filters include Cookies\.
            Assert.True(engine.Settings.UseDefaultSettings);
            Assert.Equal(folder + @"\Temp\0", engine.Settings.TempDirectoryPath);
            Assert.Contains(engine.Settings.DefaultFilters, f => f.Content == @"Cookies\");
            Assert.NotEmpty(engine.Settings.Exchange2007AdminAccount);

            var settings = engine.Settings;
            settings.Account.UserName = "alice";
            settings.Account.Password = "pa55word";
            settings.SqlServers = new[] { new SqlServerSettings(@"HOST\SQLEXPRESS") { SqlUser = "sa", SqlPassword = "sqlSecret" } };
            settings.CompressionSettings.Extensions = ".zip; .7z";
            settings.BandwidthUsage = 40;
            settings.SendBackupStatusReport = false;
            engine.Save();

            var text = File.ReadAllText(FilePathProvider.ServiceSettingsFilePath);
            Assert.DoesNotContain("pa55word", text);
            Assert.DoesNotContain("sqlSecret", text);
            // The SQL instance name is kept out of the file too, not only the passwords.
            Assert.DoesNotContain("SQLEXPRESS", text);

            TestSupport.StartOn(folder);
            engine.Load();
            var loaded = engine.Settings;
            Assert.NotSame(settings, loaded);
            Assert.Equal("alice", loaded.Account.UserName);
            Assert.Equal("pa55word", loaded.Account.Password);
            Assert.Equal(@"HOST\SQLEXPRESS", loaded.SqlServers[0].SqlServer);
            Assert.Equal("sqlSecret", loaded.SqlServers[0].SqlPassword);
            Assert.Equal("sa", loaded.SqlServers[0].SqlUser);
            // The text .zip; .7z comes back as .ZIP and .7Z.
            Assert.Equal(new[] { ".ZIP", ".7Z" }, loaded.CompressionSettings.GetExtensionsBlackList());
            Assert.Equal(40, loaded.BandwidthUsage);
            Assert.False(loaded.SendBackupStatusReport);
            // With a user name saved, the settings no longer count as started without one.
            Assert.False(loaded.StartedWithoutAccountName);
            Assert.Equal(folder + @"\Temp\0", loaded.TempDirectoryPath);
            // Loading writes the default filters to their own file, and folder filters end in a
            // backslash.
            Assert.True(File.Exists(FilePathProvider.DefaultFiltersFilePath));
            Assert.Contains(loaded.DefaultFilters, f => f.Type == FilterItemType.Folder && f.Content == @"Temp\");
        }

        [Fact]
        public void OutOfRangeValuesWrittenByHandAreRepaired()
        {
            SaveAndReload(s => { });
            EditFile("ShowTasksOnHomePage", "0");
            EditFile("RetentionUpdateBufferSize", "5000");
            EditFile("TimeoutFactor", "1");

            TestSupport.StartOn(folder);
            engine.Load();
            // The hand-written 0, 5000 and 1 come back as 5, 1000 and 5. ServiceTimeOut follows
            // the repaired factor: 64000 × 5 = 320000.
            Assert.Equal(5, engine.Settings.ShowTasksOnHomePage);
            Assert.Equal(1000, engine.Settings.RetentionUpdateBufferSize);
            Assert.Equal(5, engine.Settings.TimeoutFactor);
            Assert.Equal(64000 * 5, engine.Settings.ServiceTimeOut);
        }

        [Fact]
        public void OldFolderFiltersKeepTheFolderOnly()
        {
            SaveAndReload(s => { });
            // An old file holding the folder Temp without a trailing backslash loads as that one
            // filter with the backslash added, with no default filters beside it.
            IOHelper.SaveSerialized(new FilterItems { new FilterItem { Type = FilterItemType.Folder, Content = "Temp" } },
                FilePathProvider.DefaultFiltersFilePath);

            TestSupport.StartOn(folder);
            engine.Load();
            Assert.Equal(@"Temp\", Assert.Single(engine.Settings.DefaultFilters).Content);
        }

        [Fact]
        public void SavingFiresSettingsSavedAndHandlerSaves()
        {
            TestSupport.StartOn(folder);
            var settings = engine.GetSettingsHandler();
            var saved = 0;
            settings.SettingsSaved += (sender, e) => saved++;
            settings.Language = "NL";
            // SetSettingsHandler saves and raises SettingsSaved once, and the restart after it
            // shows the language reached the file.
            engine.SetSettingsHandler(settings);
            Assert.Equal(1, saved);
            Assert.Equal("nl-NL", settings.CultureInfo.Name);

            TestSupport.StartOn(folder);
            Assert.Equal("NL", engine.GetSettingsHandler().Language);
        }

        [Fact]
        public void UnreadableFileFallsBackToDefaults()
        {
            var eventLog = TestSupport.NewFolder();
            // Mono's EventLog, set to local:<folder>, writes its entries as files under that
            // folder, so the test can read the logged error.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            // An unclosed document cannot be parsed, so Load falls back to defaults and logs the
            // error instead of throwing.
            File.WriteAllText(Path.Combine(folder, "ServiceSettings.xml"), "<DalnoVan><Settings>");
            TestSupport.StartOn(folder);
            engine.Load();
            Assert.True(engine.Settings.UseDefaultSettings);
            Assert.Equal(5, engine.Settings.ShowTasksOnHomePage);
            Assert.Contains("Error loading application settings",
                File.ReadAllText(Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories)[0]));

            // The constructor that takes a location throws ApplicationException when the location
            // does not exist.
            Assert.Throws<ApplicationException>(() => new ServiceSettings(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void BandwidthLimitFollowsUsageAndOfficeHours()
        {
            var settings = new ServiceSettings();
            Assert.False(settings.IsBandwidthUsageLimited);
            settings.BandwidthUsage = 50;
            Assert.True(settings.IsBandwidthUsageLimited);

            // With office hours on, the limit applies only inside the window. 00:00 to 23:59:59
            // covers any time, while a window from 20:00 to 08:00 gives no limit whatever the
            // clock says.
            settings.LimitBandwidthUsageDuringOfficeHoursOnly = true;
            settings.BandwidthUsageLimitationOfficeStartHour = "00:00";
            settings.BandwidthUsageLimitationOfficeEndHour = "23:59:59";
            Assert.True(settings.IsBandwidthUsageLimited);
            settings.BandwidthUsageLimitationOfficeStartHour = "20:00";
            settings.BandwidthUsageLimitationOfficeEndHour = "08:00";
            Assert.False(settings.IsBandwidthUsageLimited);
        }

        [Fact]
        public void ServiceExpiresTwoDaysAfterTheFirstFailedLogin()
        {
            TestSupport.StartOn(folder);
            var settings = engine.Settings;
            Assert.False(settings.OnlineBackupServiceIsExpired);
            // A first failure one day ago leaves the service live, and one three days ago expires
            // it.
            settings.FirstFailedLoginDate = DateTime.Now.AddDays(-1);
            Assert.False(settings.OnlineBackupServiceIsExpired);
            settings.FirstFailedLoginDate = DateTime.Now.AddDays(-3);
            Assert.True(settings.OnlineBackupServiceIsExpired);
        }

        [Fact]
        public void EqualityComparesStoredValuesAndNestedSettings()
        {
            var first = new ServiceSettings();
            var second = new ServiceSettings();
            Assert.True(first.Equals(second));
            // Equality looks into the nested CompressionSettings and at stored values such as
            // RetentionValue.
            second.CompressionSettings.Enabled = false;
            Assert.False(first.Equals(second));
            first.CompressionSettings.Enabled = false;
            first.RetentionValue = 7;
            Assert.False(first.Equals(second));
        }

        [Fact]
        public void SqlServerNamesComeFromTheInstancePart()
        {
            var named = new SqlServerSettings(@"HOST\SQLEXPRESS");
            Assert.Equal("SQLEXPRESS", named.ServerName);
            Assert.Equal(@"HOST\SQLEXPRESS", named.Hostname);

            var plain = new SqlServerSettings("HOST");
            // Without an instance part, the server name is MSSQLSERVER and the host name is the
            // whole text.
            Assert.Equal("MSSQLSERVER", plain.ServerName);
            Assert.Equal("HOST", plain.Hostname);
        }

        [Fact]
        public void CompressionBlackListIsParsedUpperCasedAndReparsedOnChange()
        {
            var compression = new CompressionSettings { Extensions = ".gif; .Png" };
            Assert.Equal(new[] { ".GIF", ".PNG" }, compression.GetExtensionsBlackList());
            // Setting Extensions again reparses the list, and empty text gives an empty list.
            compression.Extensions = "";
            Assert.Empty(compression.GetExtensionsBlackList());
            Assert.False(compression.Equals((object)null));
        }

        [Fact]
        public void AccountSecretKeyFollowsTheLastRequestedEncryptionType()
        {
            var account = new Account { SecretKey = "My Secret" };
            var other = new Account { SecretKey = "My Secret" };
            // AES256 gives a 32-byte key and NoEncryption gives 16 bytes. Equality compares these
            // derived bytes, so equal secrets differ until both were last derived for the same
            // type.
            Assert.Equal(32, account.SecretKeyBytes(EncryptionTypeDefinition.AES256).Length);
            Assert.Equal(16, other.SecretKeyBytes(EncryptionTypeDefinition.NoEncryption).Length);
            Assert.False(account.Equals(other));

            other.SecretKeyBytes(EncryptionTypeDefinition.AES256);
            Assert.True(account.Equals((object)other));
            // Derivation ignores the secret's case: My Secret and my secret give the same bytes.
            Assert.Equal(account.SecretKeyBytes(EncryptionTypeDefinition.AES256),
                new Account { SecretKey = "my secret" }.SecretKeyBytes(EncryptionTypeDefinition.AES256));
        }
    }
}
