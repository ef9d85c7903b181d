/*
 * Holds one shared set of application state flags for connection, SQL work, backup, restore,
 * delete and full account. Every setter goes through ProcessChanges, which raises
 * OnApplicationStatusChanged only when the stored value actually changes. The read-only checks
 * combine those flags: online needs a connection and SQL work, and both CanBackup and CanRestore
 * also need no backup, restore or delete to be running. GetCurrentStatus hands the same instance
 * out as IAppStatus.
 */
using System;
using DalnoVan.Entities;

namespace DalnoVan.Common.Entities
{
    public delegate void ApplicationStatusChangedEvent();

    /// <summary>
    /// The values are distinct powers of two, so they can be combined with bitwise OR; for example
    /// Connection | Backup gives 5.
    /// </summary>
    [Flags]
    public enum ApplicationStates
    {
        Connection = 1,
        SqlWork = 2,
        Backup = 4,
        Restore = 8,
        AccountFull = 16,
        AccountValid = 32,
    }

    public enum ApplicationStateEnum
    {
        Connection,
        CredentialExpried,
        SqlWork,
        Backup,
        Restore,
        Account,
        Delete,
    }

    [Serializable]
    public class ApplicationStatus : IAppStatus
    {
        private bool isConnected;
        private bool isCredentialExpried = false;
        /// <summary>
        /// This starts true, so until something clears it IsStatusOnline depends only on
        /// IsConnected.
        /// </summary>
        private bool isSqlWork = true;
        private bool isBackuping;
        private bool isRestoring;
        private bool isDeleting = false;
        private bool isAccountFull;

        /// <summary>
        /// The constructor is private, so the only instance is the one created by Instance.
        /// </summary>
        private ApplicationStatus() { }

        private static ApplicationStatus instance;

        public static ApplicationStatus Instance
        {
            get
            {
                // The object is created on first access, and every later call returns that same
                // object.
                return instance ?? (instance = new ApplicationStatus());
            }
        }

        /// <summary>
        /// The field is assigned before the handler runs, so handlers read the new value. Setting
        /// the same value again raises nothing; for example, false→true→true raises the event once.
        /// </summary>
        private void ProcessChanges(ref bool oldValue, bool newValue, ApplicationStateEnum changedState)
        {
            bool changed = oldValue != newValue;
            oldValue = newValue;

            if (changed)
            {
                if (OnApplicationStatusChanged != null)
                {
                    OnApplicationStatusChanged();
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps the handler delegate out of XML serialization of this object.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ApplicationStatusChangedEvent OnApplicationStatusChanged { get; set; }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                ProcessChanges(ref isConnected, value, ApplicationStateEnum.Connection);
            }
        }

        public bool IsCredentialExpried
        {
            get
            {
                return isCredentialExpried;
            }
            set
            {
                ProcessChanges(ref isCredentialExpried, value, ApplicationStateEnum.CredentialExpried);
            }
        }

        public bool IsSqlWork
        {
            get
            {
                return isSqlWork;
            }
            set
            {
                ProcessChanges(ref isSqlWork, value, ApplicationStateEnum.SqlWork);
            }
        }

        public bool IsBackuping
        {
            get
            {
                return isBackuping;
            }
            set
            {
                ProcessChanges(ref isBackuping, value, ApplicationStateEnum.Backup);
            }
        }

        public bool IsRestoring
        {
            get
            {
                return isRestoring;
            }
            set
            {
                ProcessChanges(ref isRestoring, value, ApplicationStateEnum.Restore);
            }
        }

        public bool IsDeleting
        {
            get
            {
                return isDeleting;
            }
            set
            {
                ProcessChanges(ref isDeleting, value, ApplicationStateEnum.Delete);
            }
        }

        public bool IsAccountFull
        {
            get
            {
                return isAccountFull;
            }
            set
            {
                ProcessChanges(ref isAccountFull, value, ApplicationStateEnum.Account);
            }
        }

        #region IAppStatus Members

        public bool IsStatusOnline
        {
            get
            {
                // Both flags must hold; for example, connected with IsSqlWork false gives false.
                return IsConnected && IsSqlWork;
            }
        }

        public bool IsProcessingBackupOrRestore
        {
            get
            {
                return isBackuping || isRestoring;
            }
        }

        
        /// <summary>
        /// This is the common gate for CanBackup and CanRestore: online and no backup, restore or
        /// delete running.
        /// </summary>
        private bool CanPerformActions
        {
            get
            {
                return IsStatusOnline && !IsBackuping && !IsRestoring && !IsDeleting;
            }
        }

        #endregion

        public bool CanBackup
        {
            get
            {
                // Backup also needs free account space; for example, online, idle and
                // IsAccountFull true gives false, while CanRestore stays true.
                return CanPerformActions && !IsAccountFull;
            }
        }

        public bool CanRestore
        {
            get
            {
                return CanPerformActions;
            }
        }

        public IAppStatus GetCurrentStatus()
        {
            // This returns the live singleton rather than a snapshot, so later setter calls show
            // through the returned reference.
            return this;
        }
    }
}
