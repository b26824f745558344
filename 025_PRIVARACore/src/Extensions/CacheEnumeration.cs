using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.Core.Extensions
{
    /// <summary>
    /// Reads the inner sequence at most once: items are kept as they are first reached, so later
    /// walks replay them and only go on to the inner sequence past the cached end.
    /// </summary>
    public class CacheEnumeration<T> : IEnumerable<T>
    {
        public CacheEnumeration(IEnumerable<T> innerEnumeration)
        {
            _innerEnumeration = innerEnumeration;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; ; i++)
            {
                if (i == _cache.Count)
                {
                    if (_innerEnumerator == null)
                        _innerEnumerator = _innerEnumeration.GetEnumerator();
                    if (!_innerEnumerator.MoveNext())
                        yield break;
                    _cache.Add(_innerEnumerator.Current);
                }
                yield return _cache[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IEnumerable<T> _innerEnumeration;
        private readonly List<T> _cache = new List<T>();
        private IEnumerator<T> _innerEnumerator;
    }
}
