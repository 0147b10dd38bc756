using System;
using System.Collections.Generic;

namespace ElriFen.Calendar
{
    /// <summary>An equality comparer made from a function; items it calls equal share one hash bucket.</summary>
    internal class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> equals;

        public LambdaComparer(Func<T, T, bool> equals)
        {
            this.equals = equals;
        }

        public bool Equals(T x, T y)
        {
            return equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
