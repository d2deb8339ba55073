using System;
using System.Net;
using System.Net.Mail;

namespace Fendavex.EmailFile
{
    public static class SMTPEmail
    {
        /// <summary>
        /// Sends one message with the file attached under its own name. The user name and
        /// password are given as credentials only when there is a user name. An error from the
        /// server reaches the caller.
        /// </summary>
        public static void SendMail(string recipient, string subject, string body, string filePath, string sender,
                                    string username, string password, string smtpServer, int port, bool viaSSL)
        {
            using (MailMessage message = new MailMessage(sender, recipient, subject, body))
            using (SmtpClient client = new SmtpClient(smtpServer, port))
            {
                // The part gets a Content-ID as .NET Framework gives one when asked; Mono leaves it
                // empty, and a receiver that reads it (netDumbster in the tests) fails on that.
                Attachment attachment = new Attachment(filePath);
                attachment.ContentId = Guid.NewGuid().ToString();
                message.Attachments.Add(attachment);
                client.EnableSsl = viaSSL;
                if (!string.IsNullOrEmpty(username))
                {
                    client.Credentials = new NetworkCredential(username, password);
                }

                client.Send(message);
            }
        }
    }
}
