/*
 * Command-line example that points the service and client settings engines at one folder, loads
 * both, optionally replaces the account's user name and password, saves both and prints the
 * resulting values. With five arguments it also sets the web service address and stores and
 * verifies a secret key through SecretKeyService. The exit code is 2 for a wrong argument count
 * and 0 otherwise.
 */
using System;
using DalnoVan.Common.Entities.Settings;
using DalnoVan.Entities;
using DalnoVan.Service.Communication;

namespace Example
{
    /// <summary>
    /// Example &lt;settings folder&gt; [&lt;user&gt; &lt;password&gt; [&lt;service address&gt; &lt;secret key&gt;]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only one, three or five arguments are accepted, matching the usage line.
            if (args.Length != 1 && args.Length != 3 && args.Length != 5)
            {
                Console.Error.WriteLine("usage: Example <settings folder> [<user> <password> [<service address> <secret key>]]");
                return 2;
            }

            var folder = args[0];
            var service = ServiceSettingsEngine.Instance;
            var client = ClientSettingsEngine.Instance;
            // Each engine is given a function that yields a function returning the folder, and
            // this is set before the first Load.
            service.SettingsLocation = () => () => folder;
            client.SettingsLocation = () => () => folder;
            service.Load();
            client.Load();

            var settings = service.Settings;
            if (args.Length >= 3)
            {
                // The credentials are set after Load, so they replace what was read, and before
                // Save.
                settings.Account.UserName = args[1];
                settings.Account.Password = args[2];
            }
            service.Save();
            client.Save();

            Console.WriteLine("UseDefaultSettings: {0}", settings.UseDefaultSettings);
            Console.WriteLine("UserName: {0}", settings.Account.UserName);
            Console.WriteLine("TempDirectoryPath: {0}", settings.TempDirectoryPath);
            Console.WriteLine("RestoreDirectory: {0}", settings.RestoreDirectory);
            // DefaultFilters may be null, and then no filter lines are printed.
            if (settings.DefaultFilters != null)
                foreach (var filter in settings.DefaultFilters)
                    Console.WriteLine("Default filter: {0} {1}", filter.Type, filter.Content);
            Console.WriteLine("StartedWithoutAccountName: {0}", settings.StartedWithoutAccountName);
            Console.WriteLine("Language: {0}, CultureInfo: {1}", settings.Language, settings.CultureInfo);
            Console.WriteLine("Client Language: {0}, CultureInfo: {1}", client.Settings.Language, client.Settings.CultureInfo);

            if (args.Length == 5)
            {
                // webref is set after Save, so this run does not save the address;
                // CommunicationService.Service takes its Url from
                // ServiceSettingsEngine.Instance.Settings.webref, the engine whose Settings this
                // line changes.
                settings.webref = args[3];
                Console.WriteLine("StoreSecretKey: {0}", SecretKeyService.StoreSecretKey(args[4]));
                Console.WriteLine("VerifySecretKey: {0}", SecretKeyService.VerifySecretKey(args[4], CommunicationService.Service));
            }
            return 0;
        }
    }
}
