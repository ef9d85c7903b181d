/*
 * Gathers fixed values shared across the application: the name, port and numeric command codes of
 * the notification channel, service and event log names, public links, minimum window sizes,
 * auto-start delays and plugin name prefixes. It also holds static Thread fields that different
 * parts of the program set and read, so they act as shared global state. TimeOut seeds the base
 * service timeout in ServiceSettings, which multiplies it by its timeout factor.
 */
using System;
using DalnoVan.Resources;

using DalnoVan.Utils;
using System.Threading;
using DalnoVan.Known.Objects;
namespace DalnoVan.Entities
{
  /// <summary>
  /// Provides common application-wide constants
  /// </summary>
  public static class AppConstants
  {
    #region Public Constants

    #region Messaging

    /// <summary>
    /// Name and port are used together to reach the notification manager.
    /// </summary>
    public const string BAServiceNotificationManager = "DalnoVanNotificationsManager";

    public const int BAServiceNotificationManagerPort = 16681;

    public const string StatusReportMessage = @"StatusReport";
    public const string BugReportMessage = @"BugReport";
    public const string LogsMessage = @"logs";

    /// <summary>
    /// Commands are told apart by these numbers, 136 to 142, so each value must stay distinct from
    /// the others.
    /// </summary>
    public const int CancelBackupProcessCommand = 136;
    public const int DenyBackupProcessCommand = 137;
    public const int AllowBackupProcessCommand = 138;
    public const int ReloadSchedulerTasksCommand = 139;
    public const int ReloadApplicationSettingsCommand = 140;
    public const int ReloadReportsCommand = 141;
    public const int ReloadLogsCommand = 142;
    #endregion // Messaging

    #region App Services Names Constants

    /// <summary>
    /// Log source name
    /// </summary>
    public const string BALogSourceName = @"Online Backup System";

    /// <summary>
    /// Scheduler service
    /// </summary>
    public const string BAServiceDisplayName = @"OnlineBackupService";

    /// <summary>
    /// Scheduler service
    /// </summary>
    public const string BAServiceServiceName = @"OnlineBackupService";

    /// <summary>
    /// Scheduler service
    /// </summary>
    public const string BAServiceDescription = @"This service monitors and runs scheduled backup tasks";

    /// <summary>
    /// Timeout for client requests
    /// </summary>
    public const int TimeOut = 64000;

    /// <summary>
    /// public WebRef of the DalnoVan online site
    /// </summary>
    public const string BAUpdateLink = @"http://updates.backup.example/updates";

    /// <summary>
    /// Public WebRef of the DalnoVan online site
    /// </summary>
    public const string BAOnlineServicesLink = @"http://www.backup.example/Default.aspx?tabid=222";

    /// <summary>
    /// WebRef for the information
    /// </summary>
    public const string BAInfoLink = @"http://www.backup.example/Default.aspx?tabid=24";

    /// <summary>
    /// WebRef for the information
    /// </summary>
    public const string BAAccountInfoLink = @"https://www.backup.example/Default.aspx?tabid=1&ctl=Register";

    #endregion // App Services Names Constants

    #region public settings for the UI

    /// <summary>
    /// Lower bounds for the main window and wizard sizes.
    /// </summary>
    public const int BAMainMinWidth = 800;
    public const int BAMainMinHeight = 597;

    public const int WizardMinWidth = 600;
    public const int WizardMinHeight = 400;
    #endregion // public settings for the UI


    #endregion // Public Constants

    #region Properties

    /// <summary>
    /// Delays of one, five and ten minutes.
    /// </summary>
    public static readonly TimeSpan FirstAutoStartInterval = new TimeSpan(0, 1, 0);
    public static readonly TimeSpan SecondAutoStartInterval = new TimeSpan(0, 5, 0);
    public static readonly TimeSpan ThirdAutoStartInterval = new TimeSpan(0, 10, 0);
    #endregion // Properties

    #region Fields
    /// <summary>
    /// Static fields, so each holds at most one thread for the whole process and stays null until
    /// assigned.
    /// </summary>
    public static Thread InitAppThread;
    public static Thread InitPluginsThread;
    public static Thread CheckOnlineStatusThread;
    public static Thread SchedulerWin98ServiceThread;
    public static Thread SchedulerServiceThread;
    public static Thread PoolingServiceThread;
    #endregion // Fields
    #region plugin/settings idnetification

    public const string SecretKeySaltValue = "YOUR-SALT-VALUE";

    public const string ReceivedFilesFolderName = "Received Files";

    /// <summary>
    /// should be "TmpPluginsLocation" definitions/resourses
    /// </summary>
    public const string PluginTempDirPrefix = @"BAPlugins";

    public const string PluginServerExchangeOldPrefix = @"MS Exchange Server";
    public const string PluginServerExchangePrefix = @"MSExchange";
    public const string PluginServerSQLPrefix = @"MS SQL Server";
    public const string PluginServerSystemstatePrefix = @"System State";
    #endregion plugin identification

    public const string ReportResultMessagesImportance = @"ResultMessagesImportance";


    /// <summary>
    /// One second.
    /// </summary>
    public const int MinProgressCycleMilliSeconds = 1000;

  }
}
