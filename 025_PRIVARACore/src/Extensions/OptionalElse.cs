/*
 * Holds one value and always passes it to the callback given to Else.
 */
using System;

namespace PRIVARA.Core.Extensions
{
    public class OptionalElse<T>
    {
        private readonly T _O;

        public OptionalElse(T o)
        {
            _O = o;
        }

        public void Else(Action<T> action)
        {
            action(_O);
        }
    }
}
