/*
 * Disposable SQL runner: ExecuteScalar returns a single value, while ExecuteNonQuery returns
 * nothing.
 */
using System;

namespace Package
{
    public interface ISqlExecutor : IDisposable
    {
        object ExecuteScalar(string sql);
        void ExecuteNonQuery(string sql);
    }
}
