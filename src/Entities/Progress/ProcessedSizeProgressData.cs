/*
 * Serializable bag of progress counters with no behaviour. Every field is public and starts at its
 * default value, except CurrentSpeed, which starts empty, and UpdateAccountInfo, which starts
 * true.
 */
using System;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public class ProcessedSizeProgressData
    {
        public const string Delimiter = ":::";

        public bool ForceProgress;
        public int CurrentProgress;

        public string CurrentSpeed = "";

        public long TotalProcessedBytes;
        public long TotalProcessedFiles;

        public long TotalSendBytes;

        /// <summary>
        /// Byte and file counts are kept separately for full, patch, needed, no-need and skipped
        /// files, alongside the overall totals above.
        /// </summary>
        public long FullFileProcessedBytes;
        public long FullFileProcessedFiles;
        public long FullFileSendBytes;

        public long PatchFileProcessedBytes;
        public long PatchFileProcessedFiles;
        public long PatchFileSendBytes;

        public long NeededFileProcessedBytes;

        public long NoNeedFileProcessedBytes;
        public long NoNeedFileProcessedFiles;

        public long SkippedFileProcessedBytes;
        public long SkippedFileProcessedFiles;

        public long TotalBytes;
        public long TotalFiles;

        public long CurrentFileRetries;
        public long TotalFileRetries;

        public long Ticks;

        public int Compression;
        public DateTime StartTime;

        public long CurrentFileProcessedBytes;

        // Restore
        public long TotalRestoreBytes;
        public long TotalRestoreFiles;
        public bool UpdateAccountInfo = true;
    }
}
