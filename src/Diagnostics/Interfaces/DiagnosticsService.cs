/*
 * The private constructor leaves Singleton's Instance, which creates the object through
 * reflection, as the way to get this logger.
 */
using System.Diagnostics;
using DalnoVan.Known.Objects.Framework;

namespace DalnoVan.Diagnostics.Interfaces
{
    /// <summary>
    /// Writes diagnostics lines to System.Diagnostics.Trace.
    /// </summary>
    public sealed class DiagnosticsService : Singleton<DiagnosticsService>
    {
        private DiagnosticsService()
        {
        }

        public void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
