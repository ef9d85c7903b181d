/*
 * Names the main operation kind in progress: none, backup, restore or delete.
 */
using System;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public enum ActionType
    {
        None,
        Backup,
        Restore,
        Delete,
    }
}
