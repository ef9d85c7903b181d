/*
 * Names the reason an item was skipped. Each predefined instance carries a resource key, and
 * TranslatedReason looks that key up in ResourceStrings at read time, so the text follows the
 * current language.
 */
using DalnoVan.Resources.Constants.Language;

namespace DalnoVan.Entities.Logging.Groups
{
    public class SkipGroup : ISkipGroup, System.IEquatable<ISkipGroup>
    {
        public static ISkipGroup Unknown = new SkipGroup("UNKNOWN");
        public static ISkipGroup NotExists = new SkipGroup("RESOURCE_DOESNT_EXIST");
        public static ISkipGroup VerifyUploadFailed = new SkipGroup("VERIFY_UPLOAD_FAILED");
        public static ISkipGroup IoException = new SkipGroup("IO_EXCEPTION");
        public static ISkipGroup Exception = new SkipGroup("EXCEPTION");
        public static ISkipGroup SkippedByServer = new SkipGroup("SKIPPED_BY_SERVER");
        public static ISkipGroup BackupAborted = new SkipGroup("BACKUP_ABORTED");
        public static ISkipGroup FailedToUploadBatch = new SkipGroup("FAILED_TO_UPLOAD_BATCH");
        public static ISkipGroup UploadExchangeStore = new SkipGroup("FAILED_TO_UPLOAD_EXCHANGE_STORE");
        public static ISkipGroup NoDataToBackupInExchange = new SkipGroup("NO_DATA_TO_BACKUP_IN_EXCHANGE");
        public static ISkipGroup ZipFailed = new SkipGroup("ZIP_FAILED");
        public static ISkipGroup AccessNotAuthorized = new SkipGroup("ACCESS_NOT_AUTHORIZED");
        public static ISkipGroup RestorePathTooLong = new SkipGroup("RESTORE_PATH_TOO_LONG");
        public static ISkipGroup Junctions = new SkipGroup("Currently backup of junctions is turned off!");

        public SkipGroup(string reasonStr)
        {
            ReasonStr = reasonStr;
        }

        public string ReasonStr { get; private set; }

        public string TranslatedReason
        {
            get
            {
                // When the lookup yields null or empty, the raw key is shown instead; the
                // Junctions entry, for example, uses its full sentence as both key and fallback
                // text.
                string reason = ResourceStrings.GetString(ReasonStr);
                if (string.IsNullOrEmpty(reason))
                    reason = ReasonStr;
                return reason;
            }
        }

        /// <summary>
        /// Groups match on ReasonStr alone, so new SkipGroup("ZIP_FAILED") equals ZipFailed here.
        /// Object.Equals and GetHashCode are not overridden, so hashing and the == operator still
        /// compare references.
        /// </summary>
        public bool Equals(ISkipGroup other)
        {
            if (other == null)
                return false;
            return other.ReasonStr == ReasonStr;
        }
    }
}
