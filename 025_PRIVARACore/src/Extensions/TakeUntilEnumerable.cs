/*
 * Yields source elements until the predicate first matches, optionally including the matching
 * element, and then reads no further. For [1,2,3,4] with x == 3 it gives 1,2, or 1,2,3 when the
 * match is included. Each GetEnumerator call wraps a fresh source enumerator. The Enumerator keeps
 * two flags: one ends enumeration, and one marks that an included match has just been yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.Core.Extensions
{
    /// <summary>
    /// Like NearestPreviousEnumerable, this builds a new enumerator on each call, so it can be
    /// walked more than once.
    /// </summary>
    public class TakeUntilEnumerable<T> : IEnumerable<T>
    {
        public TakeUntilEnumerable(IEnumerable<T> innerEnumeration, Func<T,bool> predicate, bool includeMatchingElement = false)
        {
            _createEnumerator = () => new Enumerator(innerEnumeration.GetEnumerator(), predicate, includeMatchingElement);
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
            public Enumerator(IEnumerator<T> innerEnumerator, Func<T,bool> predicate, bool includeMatchingElement)
            {
                _includeMatchingElement = includeMatchingElement;
                _predicate = predicate;
                _innerEnumerator = innerEnumerator;
            }

            public T Current
            {
                get
                {
                    // The check applies only after MoveNext has returned false; before the first
                    // MoveNext the flag is still true, so Current passes straight through.
                    if (enumerationOngoing == false) { throw new InvalidOperationException("Enumeration has completed"); }
                    return _innerEnumerator.Current;
                }
            }

            public void Dispose()
            {
                _innerEnumerator.Dispose();
            }

            object IEnumerator.Current
            {
                get
                {
                    if (enumerationOngoing == false) { throw new InvalidOperationException("Enumeration has completed"); }
                    return _innerEnumerator.Current;
                }
            }

            public bool MoveNext()
            {
                // Once ended, the enumerator stays ended. After an included match has been
                // yielded, the next call ends without touching the source.
                if (enumerationOngoing == false || matchingElementReached) { return enumerationOngoing = false; }

                var moveNextSuccessful = _innerEnumerator.MoveNext();

                if (moveNextSuccessful == false)
                {
                    return enumerationOngoing = false;
                }

                if (_predicate(_innerEnumerator.Current))
                {
                    // In exclusive mode the match ends enumeration at once, so it is never exposed
                    // through Current.
                    if (_includeMatchingElement == false) { return enumerationOngoing = false; }
                    matchingElementReached = true;
                }

                return true;
            }

            /// <summary>
            /// Only the source is rewound; enumerationOngoing and matchingElementReached keep their
            /// values.
            /// </summary>
            public void Reset()
            {
                _innerEnumerator.Reset();
            }

            private readonly IEnumerator<T> _innerEnumerator;
            private readonly Func<T, bool> _predicate;
            private readonly bool _includeMatchingElement;

            private bool enumerationOngoing = true;
            private bool matchingElementReached;
        }
    }
}
