/*
 * Gives each test a new temporary folder and makes both settings engines act as after a restart.
 * Runs are kept serial because tests share these engine singletons.
 */
using System.IO;
using System.Reflection;
using DalnoVan.Common.Entities.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalnoVan.Entities.Tests
{
    internal static class TestSupport
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Points both engines at the folder and drops their instances, as a new process starts.
        /// </summary>
        public static void StartOn(string folder)
        {
            ServiceSettingsEngine.Instance.SettingsLocation = () => () => folder;
            ClientSettingsEngine.Instance.SettingsLocation = () => () => folder;
            // Each engine keeps its loaded settings in a private settingsInstance field of its
            // base class. Clearing that field by reflection makes the next access build a new
            // instance from the new folder.
            foreach (var engine in new object[] { ServiceSettingsEngine.Instance, ClientSettingsEngine.Instance })
                engine.GetType().BaseType.GetField("settingsInstance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, null);
        }
    }
}
