/*
 * The kind of an event-log entry, printed by name in its text.
 */
namespace DalnoVan.Logging
{
    public enum LogType
    {
        Error,
        Security,
    }
}
