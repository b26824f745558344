/*
 * Qualifier type ids; only Projection, value 1, is defined.
 */
namespace PRIVARA.Graphics
{
    public enum QualifierTypeId
    {
        Projection = 1,
    }
}
