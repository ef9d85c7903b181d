/*
 * Holds the compression options: a comma- or semicolon-separated list of extensions, the size
 * limits and an on/off flag. GetExtensionsBlackList parses the extension string into upper-cased,
 * trimmed tokens on first use and caches them. The Extensions setter clears that cache so the next
 * call parses again. Equality compares the raw fields as well as the parsed lists.
 */
using System;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Entities.Common;

namespace DalnoVan.Common.Entities.Settings
{
    /// <summary>
    /// Class providing the settings needed to correctly compress MIME types.
    /// Note: Compression is not the same as encryption
    /// Note: Compression settings provide convenience for interfaces like the Agent UI
    /// </summary>
    [Serializable]
    public class CompressionSettings : IEquatable<CompressionSettings>
    {
        private string extensions;
        private long minimumSize;
        private long maximumSize;
        private bool enabled;
        /// <summary>
        /// This caches the parsed extensions; null means the current extension string has not been
        /// parsed yet.
        /// </summary>
        [MemberStorage(false)]
        private string[] parsedExtensions;

        private const string DefaultExtensions = ".gif, .png, .jpg, .jpeg, .mp4, .mp3, .zip, .rar, .mov";

        public string[] GetExtensionsBlackList()
        {
            if (parsedExtensions == null)
            {
                if (!String.IsNullOrEmpty(extensions))
                {
                    // For example, ".gif; .png ,.JPG" gives ".GIF", ".PNG", ".JPG". A doubled or
                    // trailing separator leaves an empty-string entry.
                    string[] blackList = extensions.Split(new char[] { ',', ';' });
                    for (int i = 0; i < blackList.Length; i++)
                        blackList[i] = blackList[i].ToUpper().Trim();
                    parsedExtensions = blackList;
                }
                else
                {
                    // Null or empty extensions cache an empty array, so the check is not repeated.
                    parsedExtensions = new string[0];
                }
            }
            return parsedExtensions;
        }

        public CompressionSettings()
        {
            extensions = DefaultExtensions;
            minimumSize = 256;
            maximumSize = 0;
            enabled = true;
            parsedExtensions = null;
        }

        public string Extensions
        {
            get { return this.extensions; }
            set
            {
                this.extensions = value;
                // Clearing the cache here keeps it from returning tokens from the old string.
                this.parsedExtensions = null;
            }
        }

        public long MinimumSize 
        { get { return this.minimumSize; } set { this.minimumSize = value; } }

        public long MaximumSize
        { get { return this.maximumSize; } set { this.maximumSize = value; } }

        public bool Enabled
        { get { return this.enabled; } set { this.enabled = value; } }


        #region IEquatable<CompressionSettings> Members

        /// <summary>
        /// The raw extension strings must match exactly, so ".gif,.png" and ".gif, .png" are
        /// unequal even though they parse to the same list.
        /// </summary>
        public bool Equals(CompressionSettings other)
        {
            return extensions == other.extensions
                && minimumSize == other.minimumSize
                && maximumSize == other.maximumSize
                && enabled == other.enabled
                && CompareHelper.AreEqual(GetExtensionsBlackList(), other.GetExtensionsBlackList());
        }

        #endregion

        /// <summary>
        /// A null argument, or an object that is not a CompressionSettings, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            CompressionSettings other = obj as CompressionSettings;
            if (other == null)
                return false;
            return this.Equals(other);
        }
    }
}
