/*
 * Equality comparer built from two delegates; nulls are handled here, so the delegates only ever
 * see non-null values.
 */
namespace Eldatix.AP.Common.Comparers
{
    using System;
    using System.Collections.Generic;

    public abstract class BaseEqualityComparer<T> : EqualityComparer<T>
    {
        private readonly Func<T, T, bool> _onEquals;
        private readonly Func<T, int> _onGetHashCode;

        protected BaseEqualityComparer(Func<T, T, bool> onEquals, Func<T, int> onGetHashCode)
        {
            _onEquals = onEquals;
            _onGetHashCode = onGetHashCode;
        }

        public override bool Equals(T x, T y)
        {
            // Two nulls are equal and a null never equals a non-null; for non-nullable value types
            // these checks are always false.
            if (x == null && y == null)
                return true;

            if (x == null && y != null || x != null && y == null)
                return false;

            return _onEquals(x, y);
        }

        public override int GetHashCode(T obj)
            => obj == null ? 0 : _onGetHashCode(obj);
    }
}
