/*
 * Carries a failed insert's error number along with a caller-supplied message and the server's own
 * text.
 */
namespace PRIVARA.PhdSql.Framework.Dal
{
    public class PhdDuplicateException : System.Exception
    {
        public const int DuplicateIndexId = 2601;
        public int ErrorNumber { get; protected set; }
        public string ServerErrorMsg { get; protected set; }
        public PhdDuplicateException(int errNumber, string ourMessage, System.Exception ex) : base(ourMessage)
        {
            ErrorNumber = errNumber;
            // Keeps the text after the first '#'; with no '#', IndexOf gives -1 and the whole
            // message is kept.
            ServerErrorMsg = ex.Message.Substring(ex.Message.IndexOf("#") + 1);
        }
    }
}
