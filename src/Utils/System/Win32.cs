using System;

namespace DalnoVan.Utils.System
{
    public static class Win32
    {
        /// <summary>
        /// True on a 64-bit operating system.
        /// </summary>
        public static bool IsWin64
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
