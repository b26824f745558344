/*
 * Reorders a sequence around its first split point: elements before it come out nearest first,
 * then the elements after it in their original order. The outer class only stores a factory. Each
 * Enumerator drives one inner enumerator in two phases: a reversed prefix read from it, then the
 * rest of the same inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Core.Extensions
{
    /// <summary>
    /// GetEnumerator builds a new enumerator on each call, so this sequence can be
    /// walked more than once.
    /// </summary>
    public class NearestPreviousEnumerable<T> : IEnumerable<T>
    {
        public NearestPreviousEnumerable(IEnumerable<T> innerEnumeration, T splitPoint)
        {
            // The closure captures the source, so every call opens a fresh inner enumerator.
            _createEnumerator = () => new Enumerator(innerEnumeration.GetEnumerator(), splitPoint);
            _enumerator = new Lazy<IEnumerator<T>>(_createEnumerator);
        }

        public NearestPreviousEnumerable(IEnumerable<T> innerEnumeration, Func<T,bool> splitPointPredicate)
        {
            _createEnumerator = () => new Enumerator(innerEnumeration.GetEnumerator(), splitPointPredicate);
            _enumerator = new Lazy<IEnumerator<T>>(_createEnumerator);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _createEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _createEnumerator();
        }

        private readonly Lazy<IEnumerator<T>> _enumerator;
        private readonly Func<IEnumerator<T>> _createEnumerator;

        public class Enumerator : IEnumerator<T>
        {
            public Enumerator(IEnumerator<T> innerEnumerator, T splitPoint)
                : this(innerEnumerator,x => splitPoint.NullSafeEquals(x))
            { }

            public Enumerator(IEnumerator<T> innerEnumerator, Func<T,bool> isSplitPoint)
            {
                this.isSplitPoint = isSplitPoint;
                _innerEnumerator = innerEnumerator;
                // Nothing is read yet: the iterator and Reverse are deferred, and Reverse buffers
                // the whole prefix on the first MoveNext.
                _beforeSplitPointEnumerator = GetValuesBeforeSplitPoint()
                    .Reverse() //Must be in order from closest to furthest
                    .GetEnumerator();
                _currentEnumerator = _beforeSplitPointEnumerator;
            }

            public T Current => _currentEnumerator.Current;

            public void Dispose()
            {
                _beforeSplitPointEnumerator.Dispose();
                _innerEnumerator.Dispose();
            }

            object IEnumerator.Current => _currentEnumerator.Current;

            /// <summary>
            /// Advances the shared inner enumerator until the first split point or the end. On a
            /// match, the loop exits with the inner positioned on that element without yielding it.
            /// </summary>
            public IEnumerable<T> GetValuesBeforeSplitPoint()
            {
                while (_innerEnumerator.MoveNext() && !isSplitPoint(_innerEnumerator.Current))
                {
                    yield return _innerEnumerator.Current;
                }
                //This doesn't reset the position, it staes at the spli tpoint
            }

            /// <summary>
            /// Trace for [1,2,3,4,5] split at 3: the first call buffers 1,2 and returns 2, then 1.
            /// The prefix then reports false, the switch happens, and inner MoveNext steps from 3
            /// to 4. With no split point, the prefix drains the source, so [1,2,3] gives 3,2,1 and
            /// the tail is empty.
            /// </summary>
            public bool MoveNext()
            {
                if (_beforeSplitPointEnumerator.MoveNext())
                {
                    return true;
                }
                // Current follows _currentEnumerator, so after this switch it reads the inner
                // enumerator directly.
                _currentEnumerator = _innerEnumerator;
                return _innerEnumerator.MoveNext();
            }

            public void Reset()
            {
                // The new prefix is deferred, so resetting the inner enumerator afterwards still
                // lets the prefix read from the start.
                _beforeSplitPointEnumerator = GetValuesBeforeSplitPoint()
                    .Reverse() //Must be in order from closest to furthest
                    .GetEnumerator();
                _currentEnumerator = _beforeSplitPointEnumerator;
                _innerEnumerator.Reset();
            }

            private readonly IEnumerator<T> _innerEnumerator;
            private readonly Func<T, bool> isSplitPoint;
            private IEnumerator<T> _beforeSplitPointEnumerator;
            private IEnumerator<T> _currentEnumerator;
        }
    }
}
