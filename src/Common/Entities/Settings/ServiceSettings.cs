/*
 * Keeps the backup service's settings: values written to an XML settings file, runtime-only state
 * marked MemberStorage(false), and the Account credentials. Load lets the base class read the
 * file, then clamps out-of-range numbers and reads a few nodes straight from the XML. It probes
 * the machine for domain controller and VSS support when the file lacks them, loads or seeds the
 * default filters, and then sets the temp folder, the Exchange identity and the account status, in
 * that order. Save marks SQL settings as encrypted, writes through the base class, syncs oldWebref
 * and raises SettingsSaved. Init, run by the folder-taking constructor, prepares the temp folder
 * and the FilePathProvider paths that Load later reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;


using DalnoVan.Entities;
using DalnoVan.Entities.Settings;

using DalnoVan.Known.Objects;

using DalnoVan.Known.Objects.Framework;

using DalnoVan.Logging;

using DalnoVan.Reflection;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Reflection.Serialization.Specific;
using DalnoVan.Reflection.Settings;

using DalnoVan.Resources;
using DalnoVan.Resources.Constants.Language;

using DalnoVan.Utils;
using DalnoVan.Utils.IO;

using DalnoVan.WebService.BAService;

namespace DalnoVan.Common.Entities.Settings
{
  #region ServiceSettings

  /// <summary>
  /// Persisted as ServiceSettings.xml in a location not tied to a project. Fields and properties
  /// are both reflected, and any member marked MemberStorage(false) is neither written to nor read
  /// from the file. XmlInclude lets FilterItem instances be serialized where the declared type is
  /// more general.
  /// </summary>
  [Serializable]
  [XmlClassStorage("ServiceSettings.xml", "DalnoVan/Settings", RelativePerProject = false)]
  [XmlInclude(typeof (FilterItem))]
  [ClassStorage(ReflectingMembers.Fields | ReflectingMembers.Properties, Placement = StoragePlacement.File)]
  [ClassReflectable(ReflectingMembers.Fields | ReflectingMembers.Properties)]
  public class ServiceSettings : BaseSettings, IEquatable<ServiceSettings>
  {
    #region Constructors

    /// <summary>
    /// Init is not run, so TempDirectory stays empty, Account stays null and this instance sets up
    /// no FilePathProvider paths; it only forces English for both the resource strings and
    /// Language.
    /// </summary>
    public ServiceSettings()
      : base("DalnoVan.Common.Entities.ServiceSettings")
    {
      ResourceStrings.Language = "EN";
      Language = "EN";
    }

    /// <summary>
    /// Throws ApplicationException from Init when settingsFolder does not exist. Otherwise the Temp
    /// subfolder, machine name, file paths, an empty Account and the restore folder are all in
    /// place before any Load.
    /// </summary>
    public ServiceSettings(string settingsFolder)
      : base("DalnoVan.Common.Entities.ServiceSettings")
    {
      Init(settingsFolder);
    }

    #endregion // Constructors

    #region Nested Types

    #region ClassConstants

    /// <summary>
    /// XPath expressions of the form //Name select the first element of that name at any depth of
    /// the settings document. Load uses them to tell whether a value was present in the file at
    /// all. The task bounds feed ValidateTasksShownCount.
    /// </summary>
    private sealed class ClassConstants
    {
      #region Static Fields

      public const int MinimalTasksOnHomePage = 1;
      public const int MaximalTasksOnHomePage = 15;
      public const int DefaultTasksOnHomePage = 5;
      public const string SendBackupStatusReportNode = @"//SendBackupStatusReport";
      public const string SendRestoreStatusReportNode = @"//SendRestoreStatusReport";
      public const string DiagnosticsNode = @"//Diagnostics";
      public const string SQLPasswordNode = @"//SQLPassword";
      public const string SQLUserNode = @"//SQLUser";
      public const string SQLServerNode = @"//SQLServer";
      public const string IsDomainControllerNode = @"//IsDomainController";
      public const string VSSEnabledNode = @"//VSSEnabled";

      #endregion // Static Fields

    } // class ClassConstants

    #endregion // ClassConstants

    #endregion // Nested Types

    #region Fields

    // Notes general saved-to-file settings

    public bool UseDefaultSettings;
    /// <summary>
    /// When the settings file has no VSSEnabled element, Load derives this from the Windows version
    /// instead.
    /// </summary>
    public bool VSSEnabled;
    /// <summary>
    /// Save sets this to true before every write, so a file written by this class records it as
    /// true.
    /// </summary>
    public bool SQLSettingsCrypted;
    /// <summary>
    /// Load replaces this with a probe result when the stored element is missing or at most one
    /// character long.
    /// </summary>
    public bool IsDomainController;

    #region Notes serialized inside settings class ::"#doxml"

    // # AD and Permissions Settings
    // -------------------------------------------------------------------------------

    //  restricts the application to the Administrator (or equivalent) accounts only.
    public bool AdministratorOnly;
    public bool ConfirmMissedTaskStart;

    // # Compression and Storage Settings 
    // -------------------------------------------------------------------------------
    [MemberStorage(false)]
    private CompressionSettings compressionSettings;

    // # Service Settings
    // -------------------------------------------------------------------------------
    // Start missed tasks right away or wait till the next schedule
    public bool MissedTasksBackup = true;
    // Calculate the size of backed files for restore or not
    public bool CalculateRestoreSize = true;
    // Updates the application online or once a day application load
    public bool UpdateAutomatically = true;

    // Define the maximum number of times an application service will be restarted
    // in case it was terminated abnormally.
    // I.e. if set to 3, the application will make 3 attempts to restart and then
    // terminate resetting the crash count. 
    public int MaximumServiceRetryCount = 5;

    // # Service Communication Settings
    // -------------------------------------------------------------------------------
    // Track server response or not
    public bool TrackServerResponse;

    public string TrackLogsFolder = string.Empty;

    // # Plugins Settings
    /// <summary>
    /// Plugin readiness flags are not stored, so each plugin must report ready again after every
    /// service start.
    /// </summary>
    [MemberStorage(false)]
    public bool PluginsReady; // no need to set to anything at start
    public string PluginDescriptionsFilePath; // will be regenerated if empty
    //                                           or not valid at service start
    public string PluginsFolderPath; // CommonApplicationData\Plugins by default

    //re. MAPI
    public bool ActivateMAPI;
    public bool RemoteMAPI; // remote -1, local -0 (default)
    public string RemoteExchangeServer;
    [MemberStorage(false)]
    public bool PluginReadyMAPI;

    // re. exchange plugin
    [MemberStorage(false)]
    public bool MAPISettingsChanged;
    public bool ActivateExchange;
    [MemberStorage(false)]
    public bool PluginReadyExchange;

    [MemberStorage(false)]
    public bool PluginReadySystemState;

    public bool PluginExchangeAutoFinalize = true;

    // re. SQL serever plugin
    [MemberStorage(false)]
    public bool PluginReadySQLServer;


    // re. DEBUG / Testing SETTINGS
    public bool UseTracing;
    /// <summary>
    /// Besides normal deserialization, Load re-reads the Diagnostics element with bool.TryParse, so
    /// an unparsable value there turns this off.
    /// </summary>
    public bool Diagnostics; // Diagnostics tracing  or not, nothing else
    [MemberStorage(false)]
    public bool DiagnosticsChanged;

    // Notes: stuff set at runtime

    [MemberStorage(false)]
    public bool LogReportsChanged;

    [MemberStorage(false)]
    public bool SchedulerServiceStarted;

    // set on user log-on, via web cli
    [MemberStorage(false)]
    public UserProfileTypes UserProfile;
    [MemberStorage(false)]
    public bool UserProfileValidated;

    /// <summary>
    /// Persisted through the Account property, which carries a security key for storage, rather
    /// than through this field.
    /// </summary>
    [MemberStorage(false)]
    private Account account;

    [MemberStorage(false)]
    private string computerName;

    [MemberStorage(false)]
    private bool limitBandwidthUsageDuringOfficeHoursOnly;

    [MemberStorage(false)]
    private bool logReports;

    /// <summary>
    /// Root of the working temp area, written as an XML attribute. Init points it at the settings
    /// folder's Temp subfolder, and ManageTempDirectory may move it when its drive root is missing.
    /// </summary>
    [XmlMemberStorage(XmlStorageMode.Attribute)]
    public string TempDirectory = string.Empty;

    /// <summary>
    /// -1 means no numbered subfolder has been chosen yet; ManageTempDirectory runs its search only
    /// while the value is negative.
    /// </summary>
    [MemberStorage(false)]
    public int TempDirectoryID = -1;

    [MemberStorage(false)]
    public bool TempDirectoryChanged;

    /// <summary>
    /// Set by ManageTempDirectory to TempDirectory plus the ID, for example C:\S\Temp\2;
    /// TempDirectoryJunctionPath builds on it.
    /// </summary>
    [MemberStorage(false)]
    public string TempDirectoryPath = string.Empty;

    [MemberStorage(false)]
    public bool SQLSettingsChanged;

    [MemberStorage(false)]
    public bool ExchangeSettingsChanged;

    // Scheduler Settings
    public bool SchedulerActive = true;

    /// <summary>
    /// Starts true, and ManageAccountStatus only ever switches it to false, once both user name and
    /// password are non-empty.
    /// </summary>
    [MemberStorage(false)]
    public bool StartedWithoutAccountName = true;

    [MemberStorage(false)]
    public int BatchFileRetries = 3;

    /// <summary>
    /// Multiplier for serviceTimeout in ServiceTimeOut. Load raises any value below 5 to 5, while
    /// the TimeoutFactor setter accepts anything.
    /// </summary>
    [MemberStorage(false)]
    private float timeoutFactor = 20;

    /// <summary>
    /// Values below 100 make IsBandwidthUsageLimited consider limiting; 100 or more means no limit.
    /// </summary>
    [MemberStorage(false)]
    private int bandwidthUsage = 100;
    /// <summary>
    /// Only the time of day is compared, so the date part that Convert.ToDateTime fills in does not
    /// matter.
    /// </summary>
    [MemberStorage(false)]
    private DateTime bandwidthUsageLimitationOfficeStartHour = Convert.ToDateTime("08:00 AM");
    [MemberStorage(false)]
    private DateTime bandwidthUsageLimitationOfficeEndHour = Convert.ToDateTime("08:00 PM");

    [MemberStorage(false)]
    private bool usePrivileges = true;

    /// <summary>
    /// Base timeout, compared raw by Equals and scaled by timeoutFactor in ServiceTimeOut.
    /// </summary>
    [MemberStorage(false)]
    private int serviceTimeout = AppConstants.TimeOut;
    public bool ActivateSQLServer;

    [MemberStorage(false)]
    private SqlServerSettings[] sqlServers;

    /// <summary>
    /// DateTime.MinValue, the default, means no failed login has been recorded;
    /// OnlineBackupServiceIsExpired counts two days from any other value.
    /// </summary>
    [MemberStorage(false)]
    private DateTime firstFailedLoginDate;

    [MemberStorage(false)]
    public bool IsClientRunning;

    /// <summary>
    /// Not stored with the settings; Load fills it from the default filters file, or from the
    /// embedded resource, when it is null.
    /// </summary>
    [MemberStorage(false)]
    public FilterItems DefaultFilters;

    [MemberStorage(false)]
    private bool redepositeEncryptionKey = true;

    /// <summary>
    /// Timeout in seconds between the connection lost and backup server connecting try
    /// </summary>
    public int ConnectionLostTimeout = 15;

    public string UpdateURL = string.Empty;

    /// <summary>
    /// Extensions are listed without a leading dot.
    /// </summary>
    public string[] AllowedScriptExtensions = new[]{"cmd","bat","com","vbs","js","exe"};
    public int RetentionValue = 30;

    /// <summary>
    /// Load resets any value outside 1 to 15 to 5.
    /// </summary>
    public int ShowTasksOnHomePage = ClassConstants.DefaultTasksOnHomePage;

    /// <summary>
    /// Load copies this into ResourceStrings.Language, and the CultureInfo property maps it to a
    /// culture.
    /// </summary>
    public string Language = "EN";


    public int DelayBeforeBackupStart = 60;

    // Defines percent of changed files in directory which triggers full backup rationing
    // e.g. if the property equals 30, then if during the backup process 30% of directory files
    // have been changed, the directory will be backed up with the full backup
    public double ThresholdFullBackup = 66;

    public long ThresholdFileSystemUsageForCS_MB = 1000;

    public bool DoJunctionsBackup = true;

    /// <summary>
    /// Load clamps this into the range 100 to 1000, so 50 becomes 100 and 2000 becomes 1000.
    /// </summary>
    public int RetentionUpdateBufferSize = 500;

    /// <summary>
    /// Both report flags are read again straight from the XML in Load.
    /// </summary>
    public bool SendBackupStatusReport = true;
    public bool SendRestoreStatusReport = true;

    public bool UseVssPreparation = true;

    /// <summary>
    /// Init replaces this default with a folder on drive C named after BAResources.Instance.Title.
    /// </summary>
    [XmlMemberStorage(XmlStorageMode.Attribute)]
    public string RestoreDirectory = @"C:\DalnoVan\Restored";

    /// <summary>
    /// Load and Save copy this into oldWebref, so after either one the two hold the same address.
    /// </summary>
    public string webref = "https://services.backup.example/OnlineServices/WebService.asmx";

    /// <summary>
    /// Temprorary storage for user defined server address before it has been validated.
    /// </summary>
    [MemberStorage(false)]
    public string oldWebref = "https://services.backup.example/OnlineServices/WebService.asmx";


    /// <summary>
    /// The maximum number of items to process per per batch for folder level backup.
    /// Should limit aggregated memory footprint.
    /// </summary>
    public int FolderLevelMailBatchSize = 200;




    #endregion // Notes serialized inside settings class

    #endregion // Fields

    #region Events

    /// <summary>
    /// Raised by Save after the base write returns; not raised when the write throws.
    /// </summary>
    [MemberStorage(false)]
    public event EventHandler SettingsSaved;

    #endregion // Events

    #region Properties

    #region attributes

    /// <summary>
    /// Stored with the security key given in the attribute, unlike the account field behind it,
    /// which is excluded from storage.
    /// </summary>
    [MemberStorage(SecurityKey = "YOUR-SECURITY-KEY")]
    public Account Account
    {
      get
      {
        return account;
      }
      set
      {
        account = value;
      }

    }

    public bool UsePrivileges
    {
      get
      {
        return usePrivileges;
      }
      set
      {
        usePrivileges = value;
      }
    }

    public bool LogReports
    {
      get
      {
        return logReports;
      }
      set
      {
        logReports = value;
      }


    }

    /// <summary>
    /// No range check here; IsBandwidthUsageLimited treats anything under 100 as a limit.
    /// </summary>
    public int BandwidthUsage
    {
      get
      {
        return bandwidthUsage;
      }
      set
      {
        bandwidthUsage = value;
      }

    }

    public bool LimitBandwidthUsageDuringOfficeHoursOnly
    {
      get
      {
        return limitBandwidthUsageDuringOfficeHoursOnly;
      }
      set
      {
        limitBandwidthUsageDuringOfficeHoursOnly = value;
      }
    }

    /// <summary>
    /// Formatted and parsed with the current culture. A string that Convert.ToDateTime cannot parse
    /// makes the setter throw FormatException and keeps the old hour.
    /// </summary>
    public string BandwidthUsageLimitationOfficeStartHour
    {
      get
      {
        return bandwidthUsageLimitationOfficeStartHour.ToShortTimeString();
      }
      set
      {
        bandwidthUsageLimitationOfficeStartHour = Convert.ToDateTime(value);
      }
    }

    /// <summary>
    /// Uses the same culture-dependent round trip as the start hour; the comparison in
    /// IsBandwidthUsageLimited is exclusive at this end.
    /// </summary>
    public string BandwidthUsageLimitationOfficeEndHour
    {
      get
      {
        return bandwidthUsageLimitationOfficeEndHour.ToShortTimeString();
      }
      set
      {
        bandwidthUsageLimitationOfficeEndHour = Convert.ToDateTime(value);
      }
    }

    /// <summary>
    /// Limited when BandwidthUsage is under 100 and either office-hours-only is off or the current
    /// time lies strictly between start and end. With usage 50, office-only on and hours 08:00 to
    /// 20:00, it is true at 12:00 and false at 21:00 or at exactly 08:00. With usage 100 it is
    /// false at any time.
    /// </summary>
    [MemberStorage(false)]
    public bool IsBandwidthUsageLimited
    {
      get
      {
        if (BandwidthUsage < 100)
        {
          var bandwidthLimitationTime = (DateTime.Now.TimeOfDay > bandwidthUsageLimitationOfficeStartHour.TimeOfDay) && (DateTime.Now.TimeOfDay < bandwidthUsageLimitationOfficeEndHour.TimeOfDay);
          if (!LimitBandwidthUsageDuringOfficeHoursOnly ||
              bandwidthLimitationTime)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// The setter stores any value; only Load lifts values below 5.
    /// </summary>
    public float TimeoutFactor
    {
      get
      {
        return timeoutFactor;
      }
      set
      {
        timeoutFactor = value;
      }

    }

    public SqlServerSettings[] SqlServers
    {
      get
      {
        return sqlServers;
      }
      set
      {
        sqlServers = value;
      }
    }

    public DateTime FirstFailedLoginDate
    {
      get
      {
        return firstFailedLoginDate;
      }
      set
      {
        firstFailedLoginDate = value;
      }
    }

    public bool RedepositeEncryptionKey
    {
      get
      {
        return redepositeEncryptionKey;
      }
      set
      {
        redepositeEncryptionKey = value;
      }
    }

    /// <summary>
    /// Reads FirstFailedLoginDate from the settings held by the ServiceSettingsEngine singleton
    /// rather than from this instance. Expired when a failure date is set and the current time is
    /// past it plus two days: a first failure on Monday 10:00 expires after Wednesday 10:00.
    /// </summary>
    [MemberStorage(false)]
    public bool OnlineBackupServiceIsExpired
    {
      get
      {
        var expired = false;
        if (Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate !=
            DateTime.MinValue)
        {
          var expiredAfter =
            Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate.AddDays(
              2);
          expired = (DateTime.Now > expiredAfter);
        }


        return expired;
      }
    }

    /// <summary>
    /// Stored through this property instead of the excluded field. The getter creates an empty
    /// CompressionSettings on first read, so it does not return null.
    /// </summary>
    [MemberStorage(true, CanCreate = true)]
    public CompressionSettings CompressionSettings
    {
      get
      {
        return compressionSettings ?? (compressionSettings = new CompressionSettings());
      }
      set
      {
        compressionSettings = value;
      }
    }

    /// <summary>
    /// Get and set are not symmetric: the getter returns serviceTimeout times timeoutFactor,
    /// truncated to int, while the setter stores the raw base. With the defaults 64000 and 20 the
    /// getter gives 1280000; setting 1000 then reads back 20000.
    /// </summary>
    [MemberStorage(false)]
    public int ServiceTimeOut
    {
      get
      {
        return (int)(serviceTimeout * timeoutFactor);
      }
      set
      {
        serviceTimeout = value;
      }
    }


    /// <summary>
    /// Combines TempDirectoryPath with Junction, so C:\S\Temp\0 gives C:\S\Temp\0\Junction. Before
    /// ManageTempDirectory runs, TempDirectoryPath is empty and the result is just Junction.
    /// </summary>
    [MemberStorage(false)]
    public string TempDirectoryJunctionPath
    {
      get
      {
        return Path.Combine(TempDirectoryPath, "Junction");
      }
    }

    /// <summary>
    /// Excluded from storage; set privately by Init or through SetComputerName.
    /// </summary>
    [MemberStorage(false)]
    public string ComputerName
    {
      get
      {
        return computerName;
      }
      private set
      {
        computerName = value;
      }
    }

    // This is done because the ComputerName property should not be storaged to settings
    // and be as setable.
    public void SetComputerName(string computerName)
    {
      ComputerName = computerName;
    }

    /// <summary>
    /// Builds a new CultureInfo on every read, from the name Languages.GetCultureInfo returns for
    /// Language.
    /// </summary>
    [MemberStorage(false)]
    public CultureInfo CultureInfo
    {
      get
      {
        return new CultureInfo(Languages.GetCultureInfo(Language));
      }
    }
    #endregion // attributes

    #endregion // Properties

    #region Methods

    #region private methods

    #region init settings

    /// <summary>
    /// Fails with a message-less ApplicationException when the folder is missing. For D:\Svc it
    /// creates D:\Svc\Temp if needed, makes that the TempDirectory and records the machine name. It
    /// then calls FilePathProvider.Init so that Load can later find the settings and default
    /// filters files.
    /// </summary>
    private void Init(string settingsFolder)
    {
      if (Directory.Exists(settingsFolder) == false)
        throw new ApplicationException();
      // try creating underlying "Temp" folder 

      string tmpPath = string.Format(@"{0}\Temp", settingsFolder);
      if (!Directory.Exists(tmpPath))
        Directory.CreateDirectory(tmpPath);

      TempDirectory = tmpPath;
      ComputerName = Environment.MachineName;

      FilePathProvider.Init(settingsFolder);

      Account = new Account();
      RestoreDirectory = string.Format(@"C:\{0}\Restored", BAResources.Instance.Title);
    }

    /// <summary>
    /// Keeps the home page count within 1 to 15 by resetting out-of-range values to the default: 0
    /// and 16 both become 5, while 15 stays.
    /// </summary>
    private void ValidateTasksShownCount()
    {
      if (ShowTasksOnHomePage < ClassConstants.MinimalTasksOnHomePage ||
          ShowTasksOnHomePage > ClassConstants.MaximalTasksOnHomePage)
        ShowTasksOnHomePage = ClassConstants.DefaultTasksOnHomePage;

    }

    #endregion // init settings


    #region load / save
    /// <summary>
    /// Does not throw to the caller: any failure is logged through EventLogWriter, and a
    /// FileNotFoundException also sets UseDefaultSettings. A failure midway skips the later steps,
    /// so the temp folder, Exchange identity and account status are set only when everything before
    /// them succeeded.
    /// </summary>
    protected override void Load()
    {
      //if there are no settings... return a default set
      try
      {
        // An ApplicationException from the base read is tolerated when the settings file path is
        // known, leaving the current values as defaults. With a null or empty path it is rethrown
        // to the outer catch and logged.
        try
        {
          base.Load();
        }

        catch (ApplicationException)
        {
          if (string.IsNullOrEmpty(FilePathProvider.ServiceSettingsFilePath))
            throw;
          // Use default settings
          UseDefaultSettings = true;


        }
        // to be in settings interface - minimum 1 maximum 15
        ValidateTasksShownCount();
        // valiodat,
        if (timeoutFactor < 5)
          timeoutFactor = 5;
        if (RetentionUpdateBufferSize < 100)
          RetentionUpdateBufferSize = 100;
        if (RetentionUpdateBufferSize > 1000)
          RetentionUpdateBufferSize = 1000;

        // Aligns the pending address with the one just loaded.
        oldWebref = webref;
        XmlDocument file;
        try
        {
          file = new XmlDocument();
          // A null resolver keeps the loader from fetching external DTDs or entities referenced by
          // the file.
          file.XmlResolver = null;
          // On a first run there is no file yet: the document stays empty and the defaults hold.
          if (File.Exists(FilePathProvider.ServiceSettingsFilePath))
            file.Load(FilePathProvider.ServiceSettingsFilePath);
          else
            UseDefaultSettings = true;
        }
        finally
        {
          // Placed in finally so the resource strings switch to the loaded language even when the
          // XML file fails to parse.
          ResourceStrings.Language = Language;
        }

        // bool.TryParse writes false into the field when the text does not parse, so a node
        // holding yes turns the flag off; a missing node leaves the field as it was.
        if (file.SelectSingleNode(ClassConstants.SendBackupStatusReportNode) != null)
          bool.TryParse(file.SelectSingleNode(ClassConstants.SendBackupStatusReportNode).InnerText,
                 out SendBackupStatusReport);

        if (file.SelectSingleNode(ClassConstants.SendRestoreStatusReportNode) != null)
          bool.TryParse(file.SelectSingleNode(ClassConstants.SendRestoreStatusReportNode).InnerText,
                 out SendRestoreStatusReport);

        if (file.SelectSingleNode(ClassConstants.DiagnosticsNode) != null)
          bool.TryParse(file.SelectSingleNode(ClassConstants.DiagnosticsNode).InnerText,
                 out Diagnostics);

        var isDomainController = file.SelectSingleNode(ClassConstants.IsDomainControllerNode);

        // When the stored value is missing or one character long, domain controller status is
        // detected by whether dcdiag.exe can be started. Any start failure means false. The
        // started process is not waited on; its handle is released at once.
        if (isDomainController == null || isDomainController.InnerText.Length <= 1)
          try
          {
            // Only whether the process starts is used; its output and exit code are not read.
            var procInfo = new ProcessStartInfo("dcdiag.exe");
            procInfo.Arguments = "/?";
            procInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Process.Start can return null when no new process is created. The null-conditional
            // call then skips Dispose, and IsDomainController is still set to true.
            Process.Start(procInfo)?.Dispose();
            IsDomainController = true;
          }
          catch
          {
            IsDomainController = false;
          }


        var vss = file.SelectSingleNode(ClassConstants.VSSEnabledNode);

        // Version 5.0, or anything below major version 5, disables VSS; 5.1 and all later versions
        // enable it. A stored VSSEnabled element leaves the loaded value untouched.
        if (vss == null)
        {
          var major = Environment.OSVersion.Version.Major;
          var minor = Environment.OSVersion.Version.Minor;

          VSSEnabled = !(major < 5 || (major == 5 && minor == 0));
        }
        // Default filters are not part of the stored settings, so on a fresh instance this is null
        // and one of the two sources below fills it.
        if (DefaultFilters == null)
        {
          XmlTextReader reader;
          if (File.Exists(FilePathProvider.DefaultFiltersFilePath))
          {
            DefaultFilters = IOHelper.LoadSerialized<FilterItems>(FilePathProvider.DefaultFiltersFilePath);

            // DalnoVan builds from 4.0 to 6.0-Alpha were releaseed without Default.filters file and did not have ability
            // to backup 'Cookies', 'Temporary Internet Files' and 'Temp' folder as filters. Since this was fixed, users who
            // downloaded builds without filters file will see new default filters including 'C:\Documents and Settings' folder
            // filter. Obviously backups will be 100-200 Mb larger but there is no way to let old builds users know that newer
            // filters were added. So lets check old filters and if user filter contains any of these we will add
            // '<folderpath>\' folder filter (which will backup only the folder but wont save its content)

            IList<string> filtersToAdd = new List<string> { "tmp", "temp", "cookies" };
            var foldersToRemove = new FilterItems();
            var foldersToAdd = new FilterItems();

            // Matches are collected first and changed after the loop, so the collection is not
            // modified while it is being enumerated. A folder filter Temp becomes Temp\ and moves
            // to the end of the list; because Temp\ no longer matches, a later load does not
            // convert it again.
            foreach (var filter in DefaultFilters)
            {
              if (filter.Type == FilterItemType.Folder && filtersToAdd.Contains(filter.Content.ToLower()))
              {
                foldersToRemove.Add(filter);
                var folderFilter = new FilterItem();
                folderFilter.Type = filter.Type;
                folderFilter.Content = filter.Content + @"\";
                foldersToAdd.Add(folderFilter);
              }
            }

            foreach (var filter in foldersToRemove)
            {
              DefaultFilters.Remove(filter);
            }
            DefaultFilters.AddRange(foldersToAdd);

          }
          // Reached when the filters file is missing or deserializes to null. The embedded default
          // is then parsed and written out, so the next load finds the file.
          if (DefaultFilters == null)
          {
            reader = new XmlTextReader(new StringReader(DalnoVan.Entities.Properties.Resources.DefaultFilters));


            DefaultFilters = IOHelper.LoadSerialized<FilterItems>(reader);

            IOHelper.SaveSerialized(DefaultFilters, FilePathProvider.DefaultFiltersFilePath);



          }


        }

        // These run last and in this order; ManageTempDirectory needs the TempDirectory value
        // loaded above.
        ManageTempDirectory();
        SetExchangeIdentity();
        ManageAccountStatus();
      }
      catch (Exception ex)
      {
        // Only FileNotFoundException sets UseDefaultSettings; other errors are just logged, with
        // the settings left as far as loading got.
        if (ex is FileNotFoundException)
          UseDefaultSettings = true;
        EventLogWriter.WriteError("Error loading application settings", ex, LogAction.LoadSettings, LogType.Error);
      }
    }


    private void SetExchangeIdentity()
    {
      string activeIdentity;
      using (var identity = WindowsIdentity.GetCurrent())
        activeIdentity = identity.Name;
      var idx = activeIdentity.IndexOf(@"\");
      if (idx > -1)
        activeIdentity = activeIdentity.Substring(idx + 1);
      Exchange2007AdminAccount = activeIdentity;
    }
    /// <summary>
    /// Filled from the running process identity on every successful Load, not from the file.
    /// </summary>
    [MemberStorage(false)]
    public string Exchange2007AdminAccount = "";


    /// <summary>
    /// SQLSettingsCrypted is set first so the written file marks the SQL settings as encrypted.
    /// oldWebref and the event follow only if base.Save returns.
    /// </summary>
    protected override void Save()
    {
      SQLSettingsCrypted = true;

      base.Save();

      oldWebref = webref;
      FireSettingsSavedEvent();
    }

    #endregion // load / save

    #region validate settings

    /// <summary>
    /// Runs its search only while TempDirectoryID is negative. If the drive root of TempDirectory
    /// is missing, it falls back to a Temp folder beside the settings file and creates the chosen
    /// folder. It then counts up from 0 to the first number with no subfolder: with Temp\0 and
    /// Temp\1 present, the ID becomes 2 and TempDirectoryPath ends in Temp\2. That numbered folder
    /// is not created here. An empty TempDirectory makes GetDirectoryRoot throw, which Load's catch
    /// logs.
    /// </summary>
    private void ManageTempDirectory()
    {

      if (TempDirectoryID < 0)
      {
        // try to create root temp dir
        var root = Directory.GetDirectoryRoot(TempDirectory);
        if (!Directory.Exists(root))
        {
          // if drive is not acessable - save it on the folder where the service is located
          var tmpDir = Path.Combine(Path.GetDirectoryName(FilePathProvider.ServiceSettingsFilePath),
                  "Temp");

          TempDirectory = tmpDir;
        }

        if (!Directory.Exists(TempDirectory))
        {
          Directory.CreateDirectory(TempDirectory);
        }

        TempDirectoryID = 0;

        while (Directory.Exists(string.Format(@"{0}\{1}", TempDirectory, TempDirectoryID)))
          TempDirectoryID++;
        TempDirectoryPath = string.Format(@"{0}\{1}", TempDirectory, TempDirectoryID);
      }
    }


    /// <summary>
    /// Requires a non-null Account whose user name and password are both non-empty; otherwise the
    /// flag keeps its value.
    /// </summary>
    private void ManageAccountStatus()
    {
      if (Account != null &&
          !string.IsNullOrEmpty(Account.UserName) &&
          !string.IsNullOrEmpty(Account.Password))
        StartedWithoutAccountName = false;
    }
    #endregion // validate settings

    /// <summary>
    /// Copies the delegate to a local first, so a handler removed on another thread between the
    /// check and the call cannot cause a null invocation.
    /// </summary>
    private void FireSettingsSavedEvent()
    {
      var handler = SettingsSaved;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
    #endregion // private methods

    #region public methods
    /// <summary>
    /// Compares a fixed list of stored and runtime-only members one by one. Account and compression
    /// settings go through the static object.Equals, which also treats two nulls as equal.
    /// IsBandwidthUsageLimited is evaluated on both sides at the moment of the call.
    /// </summary>
    public bool Equals(ServiceSettings other)
    {
      return UseDefaultSettings == other.UseDefaultSettings &&
          VSSEnabled == other.VSSEnabled &&
          SQLSettingsCrypted == other.SQLSettingsCrypted &&
          IsDomainController == other.IsDomainController &&
          AdministratorOnly == other.AdministratorOnly &&
          ConfirmMissedTaskStart == other.ConfirmMissedTaskStart &&
          MissedTasksBackup == other.MissedTasksBackup &&
          CalculateRestoreSize == other.CalculateRestoreSize &&
          Equals(compressionSettings, other.compressionSettings) &&
          MaximumServiceRetryCount == other.MaximumServiceRetryCount &&
          DelayBeforeBackupStart == other.DelayBeforeBackupStart &&
          ThresholdFullBackup == other.ThresholdFullBackup &&
          ThresholdFileSystemUsageForCS_MB == other.ThresholdFileSystemUsageForCS_MB &&
          ConnectionLostTimeout == other.ConnectionLostTimeout &&
          UpdateURL == other.UpdateURL &&
          Language == other.Language &&
          SendBackupStatusReport == other.SendBackupStatusReport &&
          SendRestoreStatusReport == other.SendRestoreStatusReport &&
          RestoreDirectory == other.RestoreDirectory &&
          webref == other.webref &&
          oldWebref == other.oldWebref &&
          PluginsReady == other.PluginsReady &&
          PluginDescriptionsFilePath == other.PluginDescriptionsFilePath &&
          PluginsFolderPath == other.PluginsFolderPath &&
          ActivateMAPI == other.ActivateMAPI &&
          RemoteMAPI == other.RemoteMAPI &&
          RemoteExchangeServer == other.RemoteExchangeServer &&
          PluginReadyMAPI == other.PluginReadyMAPI &&
          MAPISettingsChanged == other.MAPISettingsChanged &&
          ActivateExchange == other.ActivateExchange &&
          PluginExchangeAutoFinalize == other.PluginExchangeAutoFinalize &&
          PluginReadyExchange == other.PluginReadyExchange &&
          PluginReadySystemState == other.PluginReadySystemState &&
          PluginReadySQLServer == other.PluginReadySQLServer &&
          TempDirectory == other.TempDirectory &&
          TempDirectoryID == other.TempDirectoryID &&
          TempDirectoryPath == other.TempDirectoryPath &&
          UseTracing == other.UseTracing &&
          Diagnostics == other.Diagnostics &&
          DiagnosticsChanged == other.DiagnosticsChanged &&
          SchedulerActive == other.SchedulerActive &&
          SchedulerServiceStarted == other.SchedulerServiceStarted &&
          UserProfile == other.UserProfile &&
          UserProfileValidated == other.UserProfileValidated &&
          StartedWithoutAccountName == other.StartedWithoutAccountName &&
          BatchFileRetries == other.BatchFileRetries &&
          Equals(account, other.account) &&
          computerName == other.computerName &&
          timeoutFactor == other.timeoutFactor &&
          bandwidthUsage == other.bandwidthUsage &&
          IsBandwidthUsageLimited == other.IsBandwidthUsageLimited &&
          logReports == other.logReports &&
          usePrivileges == other.usePrivileges &&
          serviceTimeout == other.serviceTimeout &&
          TempDirectoryChanged == other.TempDirectoryChanged &&
          SQLSettingsChanged == other.SQLSettingsChanged &&
          ExchangeSettingsChanged == other.ExchangeSettingsChanged &&
          ActivateSQLServer == other.ActivateSQLServer &&
          RetentionValue == other.RetentionValue
          ;

    }
    #endregion // public methods

    #endregion // Methods
  }

  #endregion // ServiceSettings
}

namespace DalnoVan.Common.Entities.Settings
{
  /// <summary>
  /// An ApplicationException for account errors, created with or without a message.
  /// </summary>
  public class AccountException : ApplicationException
  {
    public AccountException()
      : base()
    {
    }

    public AccountException(string message)
      : base(message)
    {
    }
  }
}

namespace DalnoVan.Common.Entities.Settings
{
  #region Account

  /// <summary>
  /// Holds login credentials and the secret key text, all stored as XML elements; the key bytes
  /// derived from them stay in memory only.
  /// </summary>
  [Serializable]
  [ClassStorage(ReflectingMembers.Properties | ReflectingMembers.Fields)]
  public class Account : IEquatable<Account>
  {
    public Account()
    {

    }
    #region Fields

    private string userName;
    private string password;
    private string secretKey;
    /// <summary>
    /// Replaced by CreateSecretKey on every SecretKeyBytes call, and excluded from storage.
    /// </summary>
    [MemberStorage(false)]
    internal byte[] secretKeyBytes;

    /// <summary>
    /// Defaults to -1 and changes only through the SecretKeyBytesLenght property; it does not
    /// follow the length CreateSecretKey uses.
    /// </summary>
    private int secretKeyBytesLenght = -1;

    #endregion // Fields

    #region Properties

    [XmlMemberStorage(XmlStorageMode.Element)]
    public string UserName
    {
      get
      {
        return userName;
      }
      set
      {
        userName = value;
      }
    }

    [XmlMemberStorage(XmlStorageMode.Element)]
    public string Password
    {
      get
      {
        return password;
      }
      set
      {
        password = value;
      }
    }

    [XmlMemberStorage(XmlStorageMode.Element)]
    public string SecretKey
    {
      get
      {
        return secretKey;
      }
      set
      {
        secretKey = value;
      }
    }

    [XmlMemberStorage(XmlStorageMode.Element)]
    public int SecretKeyBytesLenght
    {
      get
      {
        return secretKeyBytesLenght;
      }
      set
      {
        secretKeyBytesLenght = value;
      }
    }

    #endregion // Properties

    #region Methods

    /// <summary>
    /// Asks SecretKeyService for a key derived from SecretKey, 32 characters long for AES256 and 16
    /// for any other type. The key is ASCII-encoded, so any non-ASCII character becomes a question
    /// mark byte.
    /// </summary>
    private void CreateSecretKey(EncryptionTypeDefinition type)
    {
      var secLenght = type == EncryptionTypeDefinition.AES256 ? 32 : 16;
      var secretKeyPlain = SecretKeyService.GenerateSecretKey(SecretKey, secLenght);
      secretKeyBytes = System.Text.Encoding.ASCII.GetBytes(secretKeyPlain);
    }
    /// <summary>
    /// Regenerates the bytes on each call; the returned array is the one held in secretKeyBytes
    /// until the next call replaces it.
    /// </summary>
    public byte[] SecretKeyBytes(EncryptionTypeDefinition type)
    {
      CreateSecretKey(type);
      return secretKeyBytes;
    }


    /// <summary>
    /// Key bytes are compared by content through CompareHelper.AreEqual; the other members are
    /// compared by value.
    /// </summary>
    public bool Equals(Account other)
    {
      return
        userName == other.userName &&
        password == other.password &&
        secretKey == other.secretKey &&
        DalnoVan.Entities.Common.CompareHelper.AreEqual(secretKeyBytes, other.secretKeyBytes) &&
        secretKeyBytesLenght == other.secretKeyBytesLenght
        ;
    }

    /// <summary>
    /// Returns false for null or any non-Account object before delegating to the typed Equals.
    /// </summary>
    public override bool Equals(object obj)
    {
      var account = obj as Account;
      if (account == null) return false;
      return Equals(account);
    }
    #endregion // Methods
  }

  #endregion // Account


}
