/*
 * Names the categories of messages, from Error through Import.
 */
namespace VisualQueryBuilder.Enums
{
    public enum MessageType
    {
        Error,
        Ask,
        Informal,
        Warning,
        Congratulation,
        Import
    }
}
