/*
 * Holds the connection settings for one SQL Server, given as "HOST" or "HOST\INSTANCE", with a
 * user and password or integrated security. ServerName takes the instance name from that string,
 * and Hostname uses ServerName to decide what to return. Type records whether the entry was added
 * or removed.
 */
using System;
using System.Collections.Generic;
using DalnoVan.Reflection.Serialization;

namespace DalnoVan.Entities.Settings
{
    [Serializable]
    public class SqlServerSettings
    {
        [MemberStorage(SecurityKey = "YOUR-SETTINGS-SECURITY-KEY")]
        public string SqlServer;

        [MemberStorage(SecurityKey = "YOUR-SETTINGS-SECURITY-KEY")]
        public string SqlUser;

        [MemberStorage(SecurityKey = "YOUR-SETTINGS-SECURITY-KEY")]
        public string SqlPassword;

        public bool UseIntegratedSecurity;

        public string ServerName
        {
            get
            {
                string serverName = null;
                if (SqlServer != null)
                {
                    List<string> tempNames = new List<string>(SqlServer.Split(new char[] { '\\' }));
                    if (tempNames.Count > 1)
                    {
                        // A predicate that is always true makes FindLast return the last segment;
                        // for example, "HOST\SQLEXPRESS" gives "SQLEXPRESS" and "A\B\C" gives "C".
                        serverName = tempNames.FindLast(delegate(string str) { return true; });
                    }
                    else
                    {
                        // With no backslash the default instance name is used, for example "HOST"
                        // gives "MSSQLSERVER". A null SqlServer leaves the result null.
                        serverName = "MSSQLSERVER";
                    }
                }
                return serverName;
            }
        }

        public string Hostname
        {
            get
            {
                // Needs SqlServer set. A default instance gives the host part; matching ignores
                // case, so "HOST\mssqlserver" also yields "HOST".
                if (ServerName.ToUpper().Equals("MSSQLSERVER"))
                {
                    return SqlServer.Split('\\')[0];
                }
                // A named instance returns the whole string; for example, "HOST\SQLEXPRESS" comes
                // back unchanged.
                return SqlServer;
            }
        }

        public bool IsChecked;

        [MemberStorage(false)]
        public SqlServerType Type;

        /// <summary>
        /// This leaves the server, user and password null and marks the entry as Removed.
        /// </summary>
        public SqlServerSettings()
        {
            Type = SqlServerType.Removed;
        }

        /// <summary>
        /// Starts a newly added entry with empty credentials, SQL authentication and unchecked
        /// status.
        /// </summary>
        public SqlServerSettings(string sqlServer)
        {
            SqlServer = sqlServer;
            SqlUser = String.Empty;
            SqlPassword = String.Empty;
            Type = SqlServerType.Added;
            IsChecked = false;
            UseIntegratedSecurity = false;
        }
    }
}
