/*
 * Wraps an enumerator so that one callback runs just before the first MoveNext and another runs
 * when enumeration ends, is disposed or is reset. MoveNext goes through a swappable delegate. The
 * first call runs the before-action and replaces itself with the plain step, so the before-action
 * fires once per wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.Core.Extensions
{
    public class PreAndPostExecutionEnumerator<T> : IEnumerator<T>
    {
        private readonly Action _afterEnumeration;
        private readonly Action _beforeEnumeration;
        private readonly IEnumerator<T> _enumerator;
        private Func<bool> _moveNext;

        public PreAndPostExecutionEnumerator(IEnumerator<T> enumerator, Action beforeEnumeration = null, Action afterEnumeration = null)
        {
            _beforeEnumeration = beforeEnumeration ?? (() => { });
            // Captured by the closure, this flag makes the after-action run at most once per
            // wrapper. Reaching the end and then disposing therefore fires it once, and after
            // Reset it does not fire again.
            var afterEnumerationHasRun = false;
            _afterEnumeration = () =>
                {
                    if (afterEnumeration == null) { return; }
                    if (!afterEnumerationHasRun)
                    {
                        afterEnumeration();
                        afterEnumerationHasRun = true;
                    }
                };
            _enumerator = enumerator;
            //MoveNext initially has a _beforeEnumeration, then switches to just .MoveNext(). This is for the '_enumerator' semi-initialization
            _moveNext = runBeforeEnumerationAndMoveNext;
        }

        public T Current => _enumerator.Current;

        public void Dispose()
        {
            _afterEnumeration();
            _enumerator.Dispose();
        }

        object IEnumerator.Current => _enumerator.Current;

        public bool MoveNext()
        {
            return _moveNext();
        }

        public void Reset()
        {
            _afterEnumeration();
            _enumerator.Reset();
        }

        /// <summary>
        /// A false result triggers the after-action; a later Dispose then finds the flag set and
        /// skips it.
        /// </summary>
        private bool moveNext()
        {
            var hasNext = _enumerator.MoveNext();
            if (hasNext) { return hasNext; }
            _afterEnumeration();
            return false;
        }

        private bool runBeforeEnumerationAndMoveNext()
        {
            _beforeEnumeration();
            _moveNext = moveNext;
            return moveNext();
        }
    }
}
