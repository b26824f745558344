/*
 * Progress sink for reports of type T; because T is contravariant, a sink for a base type accepts
 * derived reports.
 */
namespace Package
{
    public interface IPackageProgress<in T>
    {
        void Report(T args);
    }
}
