using System;
using System.Runtime.Serialization;
using System.Text;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Base entity whose equality rests on a non-default ID, or on the hash code while unsaved.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class BaseEntity<T>
    {
        private T id = default(T);

        #region CONSTRUCTORS
        public BaseEntity()
        {
        }
        #endregion

        #region MEMBERS
        #region ID
        [DataMember]
        public virtual T ID
        {
            get { return id; }
            set { id = value; }
        }
        #endregion
        #endregion

        #region METHODS
        #region EQUALS
        /// <summary>
        /// Equal when both IDs are set and match, or when either side is transient and the hash
        /// codes match (without a ToString override, a transient entity equals only itself).
        /// The method is sealed, so subclasses cannot change this rule.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var compareTo = obj as BaseEntity<T>;

            return compareTo != null &&
                   (HasSameNonDefaultIdAs(compareTo) ||
                    ((IsTransient() || compareTo.IsTransient()) &&
                     HasSameBusinessSignatureAs(compareTo)));
        }
        #endregion

        #region ISTRANSIENT
        /// <summary>
        /// Transient means the ID is still default(T), for example Guid.Empty.
        /// </summary>
        public bool IsTransient()
        {
            return ID == null || ID.Equals(default(T));
        }
        #endregion

        #region GETHASHCODE
        /// <summary>
        /// The hash comes from ToString, which holds only the type name. Unless ToString is
        /// overridden, every instance of one type shares a hash, so a transient entity then equals
        /// only itself.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        #endregion

        #region HASSAMEBUSINESSSIGNATUREAS
        private bool HasSameBusinessSignatureAs(BaseEntity<T> compareTo)
        {
            if (GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(BaseEntity<T>))
                return ReferenceEquals(this, compareTo);
            return GetHashCode().Equals(compareTo.GetHashCode());
        }
        #endregion

        #region HASSAMENONDEFAULTIDAS
        private bool HasSameNonDefaultIdAs(BaseEntity<T> compareTo)
        {
            // Both IDs must be non-default. Two unsaved entities never match on ID alone.
            return ID != null && !ID.Equals(default(T)) && compareTo.ID != null && !compareTo.ID.Equals(default(T)) && ID.Equals(compareTo.ID);
        }
        #endregion

        #region TOSTRING
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(" Class: ").Append(GetType().FullName);
            return sb.ToString();
        }
        #endregion
        #endregion
    }
}
