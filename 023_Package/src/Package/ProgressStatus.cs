/*
 * Immutable progress report that holds an optional message and a percentage.
 */
namespace Package
{
    public class ProgressStatus
    {
        private readonly string m_Message;
        /// <summary>
        /// The message-only constructor leaves this at -1, so such a status reports a percentage of
        /// -1.
        /// </summary>
        private readonly int m_Percentage = -1;

        public ProgressStatus(string message)
        {
            m_Message = message;
        }

        public ProgressStatus(int percentage)
        {
            m_Percentage = percentage;
        }

        public ProgressStatus(string message, int percentage)
        {
            m_Percentage = percentage;
            m_Message = message;
        }

        public string Message { get { return m_Message; } }
        public int Percentage { get { return m_Percentage; } }

        public override string ToString()
        {
            // Percentage 40 with message "Running data script..." formats as <40> <Running data
            // script...>; a message-only status shows <-1>.
            return string.Format("<{0}> <{1}>", m_Percentage, m_Message);
        }
    }
}
