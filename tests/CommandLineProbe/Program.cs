using System;
using DalnoVan.Common.Entities.Settings;

namespace CommandLineProbe
{
    /// <summary>
    /// CommandLineProbe &lt;settings folder&gt; [arguments]: prints the flags ClientSettings reads.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = new ClientSettings(args[0]);
            Console.WriteLine("{0} {1} {2}", settings.UpdateInCommandLine, settings.RestartInCommandLine, settings.TraceMode);
        }
    }
}
