/*
 * Records one change to an object identified by a uid: its kind, time, context, old and new
 * values, and whether it still needs a sync and a save. Equality and hashing use only the uid,
 * time, kind and context. Two records of the same change therefore match even when their values or
 * flags differ.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Object storing some information about what change has been triggered on a specific Uid
    /// </summary>
    public class CChange : IEquatable<CChange>
    {
        #region [Fields]
 
        /// <summary>
        /// Both flags start true, so a new change counts as needing a sync and a save until a
        /// caller clears them.
        /// </summary>
        private bool _needSyncUpdate = true;
        private bool _needSaveUpdate = true;
        
        #endregion

        #region [Properties]
        public String ObjectUid { get; set; }
        public ChangeCode ChangeType { get; set; }
        public DateTime TimeOfChange { get; set; }

        public Object ChangeContext { get; set; }
        public Object OldValue { get; set; }
        public Object NewValue { get; set; }

        public Boolean NeedSyncUpdate
        {
            get { return _needSyncUpdate; }
            set { _needSyncUpdate = value; }
        }
        public Boolean NeedSaveUpdate
        {
            get { return _needSaveUpdate; }
            set { _needSaveUpdate = value; }
        }
        #endregion

        #region [Operators and funcs to allow comparison]

        public static Boolean operator == (CChange change1, CChange change2)
        {
            // Object.Equals returns true when both sides are null and false when only one is.
            // Otherwise it calls the Equals override below, which reaches the typed Equals.
            return Object.Equals(change1, change2);
        }

        public static Boolean operator != (CChange change1, CChange change2)
        {
            return !Object.Equals(change1, change2);
        }

        /// <summary>
        /// Due to implementing IEquatable we have to provide an Equals override
        /// </summary>
        /// <param name="obj">to compare this with</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Requires the exact runtime type, so an instance of a derived class never equals a
            // plain CChange.
            if (obj == null || typeof(CChange) != obj.GetType()) return false;
            return Equals((CChange)obj);
        }

        /// <summary>
        /// A "fast" comparison which only compares some of the values
        /// </summary>
        /// <param name="other">the other</param>
        /// <returns></returns>
        public bool Equals(CChange other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other)) return true;

            // OldValue, NewValue and both flags are ignored. ChangeContext is compared with Object
            // ==, which is reference identity.
            return ((this.ObjectUid == other.ObjectUid)
                    && (this.TimeOfChange == other.TimeOfChange)
                    && (this.ChangeType == other.ChangeType)
                    && (this.ChangeContext == other.ChangeContext)
                   );
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Starting from 0, the first step yields just the uid hash, or 0 when it is null. Each
            // later field multiplies by 31, then XORs.
            hash = (hash * 31) ^ (ObjectUid != null ? ObjectUid.GetHashCode() : 0);
            hash = (hash * 31) ^ TimeOfChange.GetHashCode();
            hash = (hash * 31) ^ (int)ChangeType;
            // A null context leaves the hash unchanged. The same context reference gives the same
            // hash, which keeps it consistent with Equals.
            if (ChangeContext != null) hash = (hash * 31) ^ ChangeContext.GetHashCode();
            return hash;
        }
        #endregion
    }
}
