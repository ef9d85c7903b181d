/*
 * Progress text for the current file that can carry a SharedAction in place of text. Setting any
 * action other than None blanks State and Name, and equality then compares only the action.
 */
using System;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public class FileProgressText : ProgressText, IEquatable<FileProgressText>
    {
        public static FileProgressText Empty = new FileProgressText(SharedAction.None);
        
        private SharedAction action;
        
        /// <summary>
        /// Starts from an empty state and name, then sets the action through the property so the
        /// blanking rule applies.
        /// </summary>
        public FileProgressText(SharedAction action) : base(ProgressText.Empty)
        {
            this.Action = action;
        }

        public FileProgressText(string state) : base(state)
        {
        }

        public FileProgressText(ProgressText progrText) : base(progrText)
        {
        }

        public FileProgressText(string state, string name) : base(state, name)
        {
        }

        public SharedAction Action
        {
            get { return action; }
            set
            {
                action = value;
                if (value != SharedAction.None)
                {
                    State = String.Empty;
                    Name = String.Empty;
                }
            }
        }

        public static implicit operator FileProgressText(SharedAction action)
        {
            return new FileProgressText(action);
        }

        public static implicit operator FileProgressText(string state)
        {
            return new FileProgressText(state);
        }

        public bool Equals(FileProgressText other)
        {
            if (ReferenceEquals(null, other))
                return false;
            // Actions must match. With None, the base State and Name must match as well; with any
            // other action, the text is ignored.
            return other.Action == action && (action != SharedAction.None || base.Equals(other));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact type, so a plain ProgressText with the same text never equals a
            // FileProgressText.
            if (obj.GetType() != typeof(FileProgressText))
                return false;
            return Equals((FileProgressText)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the base hash of State and Name with the action, using the same 397 multiplier
            // as ProgressText.
            return (base.GetHashCode()*397) ^ action.GetHashCode();
        }
    }
}
