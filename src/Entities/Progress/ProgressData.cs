/*
 * Groups numeric progress with folder and file texts; the copy constructor copies the three
 * references, so both objects share the same Progress instance.
 */
using System;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public class ProgressData
    {
        public ProgressData()
        {
        }

        public ProgressData(ProgressData src)
        {
            this.Progress = src.Progress;
            this.Folder = src.Folder;
            this.File = src.File;
        }

        public ProcessedSizeProgressData Progress;

        public ProgressText Folder;

        public FileProgressText File;
    }
}
