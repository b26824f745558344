/*
 * Internal column indices 0 to 3 for product id, zone id, date time and value.
 */
namespace PRIVARA.Graphics
{
    internal enum TestHxFld
    {
        productID = 0,
        zoneID = 1,
        prodDateTime = 2,
        prodValue = 3,
    }
}
