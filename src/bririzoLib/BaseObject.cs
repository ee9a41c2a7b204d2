/*
 * Dirty-flag tracking for objects. The protected sv* setters assign a field only when the value
 * actually differs, mark the object dirty when they do, and return whether anything changed.
 * SetIsClean clears the flag, and subclasses may override both members.
 */
using System;
using System.Linq;

namespace bririzoLib
{
    public class BaseObject
    {
        bool m_IsDirty;

        public virtual bool IsDirty
        {
            get { return m_IsDirty; }
        }

        public virtual void SetIsClean()
        {
            m_IsDirty = false;
        }

        public void SetIsDirty()
        {
            m_IsDirty = true;
        }

        protected bool svStr(ref string field, string value)
        {
            // Null is stored as an empty string, so setting null over "" is not a change.
            return sv(ref field, value ?? String.Empty);
        }

        protected bool svDouble(ref double field, double value)
        {
            return sv(ref field, value);
        }

        protected bool svGuid(ref Guid field, Guid value)
        {
            return sv(ref field, value);
        }

        protected bool svObject(ref object field, object value)
        {
            return sv(ref field, value);
        }

        protected bool svByteArr(ref byte[] field, byte[] value)
        {
            // Arrays are compared element by element, because Equals on arrays compares
            // references. Two nulls are caught by sv's Equals.
            if (field != null && value != null && field.SequenceEqual(value)) return false;
            return sv(ref field, value);
        }

        bool sv<T>(ref T field, T value)
        {
            // object.Equals handles nulls. For doubles it treats NaN as equal to NaN, so writing
            // NaN over NaN leaves the object clean.
            if (Equals(field, value)) return false;
            field = value;
            SetIsDirty();
            return true;
        }
    }
}
