/*
 * Defines three modes, All, One and FirstThenOne, with fixed integer values.
 */
namespace PRIVARA.Converters {
    public enum MultiMode {
        All = 0,
        One = 1,
        FirstThenOne = 2
    }
}
