/*
 * Read-only view of the application state flags and the derived online, busy and
 * can-backup/can-restore checks. ApplicationStatus implements it.
 */
namespace DalnoVan.Entities
{
    public interface IAppStatus
    {
        bool IsConnected { get; }
        bool IsSqlWork { get; }
        bool IsBackuping { get; }
        bool IsRestoring { get; }
        bool IsDeleting { get; }
        bool IsAccountFull { get; }

        bool IsStatusOnline { get; }
        bool IsProcessingBackupOrRestore { get; }
        bool CanBackup { get; }
        bool CanRestore { get; }
    }
}
