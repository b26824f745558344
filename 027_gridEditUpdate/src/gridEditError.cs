/*
 * Holds one validation error: the case id it belongs to and its message.
 */
namespace gridEditUpdate
{
    public class gridEditError
    {
        public int caseId;
        public string errorMsg;

    } 
}
