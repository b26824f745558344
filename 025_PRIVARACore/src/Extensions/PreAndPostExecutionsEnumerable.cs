/*
 * Makes the sequence re-enumerable: each GetEnumerator call wraps a fresh source enumerator. The
 * callbacks therefore run once per enumeration, not once per sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.Core.Extensions
{
    public class PreAndPostExecutionsEnumerable<T> : IEnumerable<T>
    {
        private readonly Func<IEnumerator<T>> getEnumerator;

        public PreAndPostExecutionsEnumerable(IEnumerable<T> collection, Action beforeEnumerating = null, Action afterEnumerating = null)
        {
            // The same callback delegates are shared by every enumerator, but each wrapper has its
            // own run-once flag.
            getEnumerator = () => new PreAndPostExecutionEnumerator<T>(collection.GetEnumerator(), beforeEnumerating, afterEnumerating);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return getEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return getEnumerator();
        }
    }
}
