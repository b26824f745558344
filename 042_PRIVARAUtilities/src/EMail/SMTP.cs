/*
 * Sends mail over SMTP through one SmtpClient that is created lazily and then reused, with an
 * optional HTML body and queued attachments. AddAttachment queues file or stream attachments in
 * Atts. On its first use, SendMail creates the client from its host and credentials, or from the
 * constructor's host. It then builds a MailMessage, adds every queued attachment, sends the
 * message and clears the queue. An SmtpException from sending is rethrown as an
 * ApplicationException that carries its message.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.IO;

namespace PRIVARA.Utilities.EMail
{
    public class SMTP
    {
        /// <summary>
        /// Init creates this once; while it is non-null, the host, user name and password passed to
        /// later SendMail calls are ignored.
        /// </summary>
        private SmtpClient Client;

        /// <summary>
        /// Holds attachments queued by AddAttachment; the list is created on the first add and
        /// emptied after each successful send.
        /// </summary>
        private List<Attachment> Atts;

        /// <summary>
        /// Fallback host that Init uses when SendMail is given an empty host.
        /// </summary>
        private string Host = "";

        /// <summary>
        /// Only the eight-argument SendMail sets this and nothing resets it, so a seven-argument
        /// call after an HTML send still sends HTML.
        /// </summary>
        private bool m_HTML;

        public SMTP()
        { }
        public SMTP(string l_Host)
        {

            Host = l_Host;
        }

        private void Init(string Host, string UserName, string Pass)
        {
            try
            {
                if (Client != null)
                    return;
                // An empty host falls back to the one given to the constructor; if that is
                // empty too, Client stays null and the following Send fails with a
                // NullReferenceException that the SmtpException handler does not catch.
                if (Host == "")
                    Host = this.Host;
                if (Host == "")
                    return;

                Client = new SmtpClient(Host);
                Client.UseDefaultCredentials = false;
                // The caller's user name and password are sent as an explicit NetworkCredential
                // instead of the process's default credentials.
                Client.Credentials = new NetworkCredential(UserName, Pass);
                Client.DeliveryMethod = SmtpDeliveryMethod.Network;

            }
            catch (SmtpException SmtEx)
            {
                throw new ApplicationException("SmtpException has oCCured: " + SmtEx.Message);
            }

        }

        public void SendMail(string From, string To, string Subject, string Body, string Host, string Uname, string Pass, bool HTML)
        {
            m_HTML = HTML;
            SendMail(From, To, Subject, Body, Host, Uname, Pass);
        }

        public void SendMail(string From, string To, string Subject, string Body, string Host, string Uname, string Pass)
        {
            if (Client == null)
                Init(Host, Uname, Pass);

            try
            {
                System.Net.Mail.MailMessage MyMsg = new System.Net.Mail.MailMessage(From, To, Subject, Body);
                if (m_HTML)
                    MyMsg.IsBodyHtml = true;

                // Attachments are cleared after a successful send, so each one goes out with
                // one message only.
                if (Atts != null)
                    foreach (Attachment At in Atts)
                        MyMsg.Attachments.Add(At);

                // If Send throws, the queue is not cleared, so the same attachments stay queued
                // for the next call.
                Client.Send(MyMsg);
                if (Atts != null)
                    Atts.Clear();

            }
            catch (SmtpException SmtEx)
            {
                throw new ApplicationException("SmtpException has oCCured: " + SmtEx.Message);
            }

        }
        public void AddAttachment(string FileName)
        {
            if (Atts == null)
                Atts = new List<Attachment>();

            Attachment TMPAttach = new Attachment(FileName);
            Atts.Add(TMPAttach);
        }
        public void AddAttachment(Stream InStream, string Name)
        {
            if (Atts == null)
                Atts = new List<Attachment>();

            // Every stream attachment gets the content type application/pdf, whatever the stream
            // holds.
            Attachment TMPAttach = new Attachment(InStream, Name, "application/pdf");

            // Reading Length needs a seekable stream; a non-seekable one throws
            // NotSupportedException here, before anything is queued.
            TMPAttach.ContentDisposition.Size = InStream.Length;
            Atts.Add(TMPAttach);

        }
    }
}
