/*
 * Checks that client settings survive a save and reload in a fresh temporary folder. It also
 * checks that offline backup stays off unless it is stored or the language is NL, and that
 * command-line flags are read in a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using DalnoVan.Common.Entities.Settings;
using DalnoVan.Utils.IO;
using Xunit;

namespace DalnoVan.Entities.Tests
{
    public class ClientSettingsTests
    {
        private readonly string folder = TestSupport.NewFolder();
        private readonly ClientSettingsEngine engine = ClientSettingsEngine.Instance;

        [Fact]
        public void ClientSettingsAreSavedAndLoadedBack()
        {
            TestSupport.StartOn(folder);
            engine.Load();
            var settings = engine.Settings;
            settings.MinimizeToTray = true;
            settings.Language = "NL";
            settings.ShowHiddenFiles = true;
            settings.LaunchOnStartup = true;
            settings.EnableOfflineBackup = true;
            engine.Save();

            // Dropping the instance and loading again forces a read from disk, so loaded must be a
            // new object built from the file.
            engine.CreateDefaultInstance();
            engine.Load();
            var loaded = engine.Settings;
            Assert.NotSame(settings, loaded);
            Assert.True(loaded.MinimizeToTray && loaded.ShowHiddenFiles && loaded.LaunchOnStartup);
            Assert.True(loaded.EnableOfflineBackup);
            Assert.Equal("NL", loaded.Language);
            // The code NL gives the culture nl-NL.
            Assert.Equal("nl-NL", loaded.CultureInfo.Name);
            Assert.Contains("<EnableOfflineBackup>True</EnableOfflineBackup>", File.ReadAllText(FilePathProvider.ClientSettingsFilePath));
        }

        [Fact]
        public void OfflineBackupIsOffUnlessStoredOrNotEnglish()
        {
            TestSupport.StartOn(folder);
            engine.Load();
            engine.Save();
            engine.CreateDefaultInstance();
            engine.Load();
            Assert.False(engine.Settings.EnableOfflineBackup);
            // A false value is left out of the file altogether rather than written as False.
            Assert.DoesNotContain("EnableOfflineBackup", File.ReadAllText(FilePathProvider.ClientSettingsFilePath));

            var english = new ClientSettings();
            Assert.False(english.EnableOfflineBackupDependingOnLanguage);
            english.Language = "NL";
            Assert.True(english.EnableOfflineBackupDependingOnLanguage);
        }

        [Fact]
        public void CommandLineFlagsAreRead()
        {
            // The flags come from the probe's own command line, not from the folder argument it
            // hands to ClientSettings, so they are tested in a new process started under mono. The
            // upper-case /RESTART and the word traceall yield True and All.
            var probe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommandLineProbe.exe");
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" /update /RESTART traceall", probe, folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot block the
                // child process.
                Assert.Equal("True True All", process.StandardOutput.ReadToEnd().Trim());
                process.WaitForExit();
            }
        }
    }
}
