/*
 * Each public method forwards to Write with its own event-log entry type, and WriteInformation
 * passes no exception; Write joins the message, type and action into one text under the source
 * AppConstants.BALogSourceName.
 */
using System;
using System.Diagnostics;
using DalnoVan.Entities;

namespace DalnoVan.Logging
{
    /// <summary>
    /// Writes the program's entries to the event log under its log source.
    /// </summary>
    public static class EventLogWriter
    {
        public static void WriteError(string message, Exception exception, LogAction action, LogType type)
        {
            Write(message, exception, action, type, EventLogEntryType.Error);
        }

        public static void WriteWarning(string message, Exception exception, LogAction action, LogType type)
        {
            Write(message, exception, action, type, EventLogEntryType.Warning);
        }

        public static void WriteInformation(string message, LogAction action, LogType type)
        {
            Write(message, null, action, type, EventLogEntryType.Information);
        }

        private static void Write(string message, Exception exception, LogAction action, LogType type, EventLogEntryType entryType)
        {
            // The message Disk full with LogType.Error and LogAction.LoadSettings gives three
            // lines: Disk full, LogType: Error, LogAction: LoadSettings.
            var text = string.Format("{0}{1}LogType: {2}{1}LogAction: {3}", message, Environment.NewLine, type, action);
            if (exception != null)
                text += Environment.NewLine + exception;
            EventLog.WriteEntry(AppConstants.BALogSourceName, text, entryType);
        }
    }
}
