/*
 * Collects To recipients and attachment paths, then calls MAPISendMail with a message built from
 * them. The call carries the flags that show the mail program's compose dialog and let it ask for
 * a logon. Recipient and attachment descriptors are written into unmanaged memory blocks that
 * SendMapi frees once the call returns. If the call throws, or returns anything other than success
 * or user abort, a mailto: link carrying only the subject and body is started instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Opens a new message in the user's mail program through Simple MAPI, with the recipients and
    /// attachments added beforehand, for the user to review and send.
    /// </summary>
    public class MapiEmail
    {
        /// <summary>
        /// Simple MAPI flag values and return codes; MAPISendMail receives MAPI_LOGON_UI |
        /// MAPI_DIALOG, which is 0x9.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        private readonly List<string> _recipientsTo = new List<string>();
        private readonly List<string> _attachments = new List<string>();

        public void AddRecipientTo(string email)
        {
            _recipientsTo.Add(email);
        }

        public void AddAttachment(string fileName)
        {
            _attachments.Add(fileName);
        }

        /// <summary>
        /// Shows the mail program's new-message window. Where no MAPI mail program answers, a
        /// mailto: link to <paramref name="fallbackAddress"/> is opened instead (without attachments).
        /// </summary>
        public void SendMailPopup(string subject, string body, string fallbackAddress)
        {
            int result;
            try
            {
                result = SendMapi(subject, body);
            }
            catch (Exception)
            {
                // A failed load of MAPI32.DLL, or any other exception, is treated like a MAPI
                // error and leads to the fallback.
                result = -1;
            }

            // A user who closes the dialog without sending returns MAPI_USER_ABORT, which opens no
            // fallback.
            if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
            {
                Process.Start("mailto:" + fallbackAddress + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty) +
                              "&body=" + Uri.EscapeDataString(body ?? string.Empty));
            }
        }

        private int SendMapi(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            var allocated = new List<IntPtr>();
            try
            {
                message.recipCount = _recipientsTo.Count;
                // The given text becomes the display name, and the address is the same text with
                // the SMTP: prefix in front.
                message.recips = ArrayToPtr(_recipientsTo, s => new MapiRecipDesc { recipClass = MAPI_TO, name = s, address = "SMTP:" + s }, allocated);
                message.fileCount = _attachments.Count;
                // Position -1 keeps the attachment out of the body text; the name shown is the
                // path's file name.
                message.files = ArrayToPtr(_attachments, f => new MapiFileDesc { position = -1, path = f, name = Path.GetFileName(f) }, allocated);

                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // Blocks are freed only after MAPISendMail has returned, since the message points
                // into them during the call.
                allocated.ForEach(Marshal.FreeHGlobal);
            }
        }

        private static IntPtr ArrayToPtr<T, TDesc>(List<T> items, Func<T, TDesc> toDesc, List<IntPtr> allocated)
        {
            // An empty list yields a zero pointer, matching a count of 0.
            if (items.Count == 0) return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(TDesc));
            IntPtr block = Marshal.AllocHGlobal(size * items.Count);
            allocated.Add(block);
            for (int i = 0; i < items.Count; i++)
            {
                // Entries lie back to back: with entry size s, entry i = 2 starts at offset 2s.
                // false is passed because fresh memory holds no earlier structure to free.
                Marshal.StructureToPtr(toDesc(items[i]), new IntPtr(block.ToInt64() + i * size), false);
            }
            return block;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flg, int rsv);

        /// <summary>
        /// Field order and types must match the native Simple MAPI layout; as a class, it is handed
        /// to MAPISendMail as a pointer to these fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }
    }
}
