/*
 * Serializable record of one skipped resource: the name is passed through
 * VssNameCorrector.CorrectName, and the type, optional message and skip group are kept read-only.
 */
using System;
using DalnoVan.Entities.Logging.Groups;

namespace DalnoVan.Entities.Logging
{
    [Serializable]
    public class SkipInfo
    {
        /// <summary>
        /// The obsolete overloads leave ResourceType null.
        /// </summary>
        [Obsolete]
        public SkipInfo(string resourceName, ISkipGroup group)
        {
            this.Group = group;
            this.ResourceName = VssNameCorrector.CorrectName(resourceName);
        }
        
        public SkipInfo(string resourceName, Type resourceType, ISkipGroup group)
        {
            this.Group = group;
            this.ResourceName = VssNameCorrector.CorrectName(resourceName);
            this.ResourceType = resourceType;
        }

        [Obsolete]
        public SkipInfo(string resourceName, string message, ISkipGroup group) : this (resourceName, group) 
        {
            this.Message = message;
        }


        public SkipInfo(string resourceName, Type resourceType, string message, ISkipGroup group)
            : this(resourceName, resourceType, group)
        {
            this.Message = message;
        }

        /// <summary>
        /// Gives "name - message" when a message is present, so a corrected name "a.txt" with
        /// message "locked" prints "a.txt - locked"; otherwise it gives the name alone.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Message))
                return ResourceName + " - " + Message;
            return ResourceName;
        }

        public string ResourceName { get; private set; }

        public Type ResourceType { get; private set; }
        
        public string Message { get; private set; }

        public ISkipGroup Group { get; private set; }
    }
}
