/*
 * Pair of state and name strings for progress display, with value equality over both; only
 * subclasses can change them, through the protected setters.
 */
using System;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public class ProgressText : IEquatable<ProgressText>
    {
        public static ProgressText Empty = new ProgressText(String.Empty, String.Empty);

        /// <summary>
        /// Copies the strings of src; a null src throws NullReferenceException.
        /// </summary>
        public ProgressText(ProgressText src)
            : this(src.State, src.Name)
        {
        }

        public ProgressText(string state)
            : this(state, String.Empty)
        {
        }

        public ProgressText(string state, string name)
        {
            this.State = state;
            this.Name = name;
        }

        public string State { get; protected set; }

        public string Name { get; protected set; }

        /// <summary>
        /// A bare string converts to a text with that state and an empty name.
        /// </summary>
        public static implicit operator ProgressText(string s)
        {
            return new ProgressText(s);
        }

        public static bool operator ==(ProgressText left, ProgressText right)
        {
            if (ReferenceEquals(null, left))
            {
                if (ReferenceEquals(null, right))
                    return true;
                return false;
            }
            // Dispatches to the virtual Equals(object), so the left operand's runtime type decides
            // the result; null == null is true, and null against any instance is false.
            return left.Equals((object)right);
        }

        public static bool operator !=(ProgressText left, ProgressText right)
        {
            return !(left == right);
        }

        public bool Equals(ProgressText obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return Equals(obj.State, State) && Equals(obj.Name, Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact type, so comparing with a FileProgressText returns false even
            // when State and Name match.
            if (obj.GetType() != typeof(ProgressText))
                return false;
            return Equals((ProgressText)obj);
        }

        public override int GetHashCode()
        {
            // Null strings hash as 0, and the 397 multiplier keeps ("a","b") and ("b","a") from
            // hashing alike by symmetry.
            return ((State != null ? State.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
        }
    }
}
