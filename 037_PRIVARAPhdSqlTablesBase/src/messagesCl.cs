using System.Collections.Generic;
using System.Diagnostics;

// Messages class
// Store messages to be passed to the user interface.
//
// This class can be used to send messages back to the UI and
// to log messages in the trace.

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Collects messages for the UI. Each id equals the message's position at insertion, so ids
    /// restart at 0 after Clear.
    /// </summary>
    public class MessagesCl
    {
        const string msgPrefix = "Phdwin ";
        public List<MessagesStruc> messages;

        public MessagesCl()
        {
            messages = new List<MessagesStruc>();
        }

        public void Clear()
        {
            messages.Clear();
        }

        public void AddMessage(string msg)
        {
            MessagesStruc struc = new MessagesStruc();
            struc.msgId = messages.Count;
            struc.msgText = msg;
            messages.Add(struc);
        }

        public void AddMessageLog(string msg)
        {
            MessagesStruc struc = new MessagesStruc();
            struc.msgId = messages.Count;
            struc.msgText = msg;
            messages.Add(struc);
            MessageLog(msg);
        }

        public void MessageLog(string msg)
        {
            // The trace line carries the fixed prefix; the stored message does not.
            Trace.WriteLine(msgPrefix + msg);
        }
    }
}
