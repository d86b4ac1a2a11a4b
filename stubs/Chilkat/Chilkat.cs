// Stand-in for the Chilkat mail component (MailMan, Email), not served on NuGet: only the members the
// licence notification calls. Sending hands on to System.Net.Mail.
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace Chilkat
{
    public class Email
    {
        internal readonly List<string> To = new List<string>();
        internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public string From { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public bool AddHeaderField(string name, string value)
        {
            Headers[name] = value;
            return true;
        }

        /// <summary>Adds every address of a comma or semicolon separated list.</summary>
        public bool AddMultipleTo(string addresses)
        {
            foreach (var address in (addresses ?? string.Empty).Split(',', ';'))
            {
                if (address.Trim().Length > 0)
                {
                    To.Add(address.Trim());
                }
            }
            return To.Count > 0;
        }
    }

    public class MailMan
    {
        public string SmtpHost { get; set; } = "localhost";

        public int SmtpPort { get; set; } = 25;

        public string SmtpUsername { get; set; } = string.Empty;

        public string SmtpPassword { get; set; } = string.Empty;

        public string SmtpLoginDomain { get; set; } = string.Empty;

        public string SmtpAuthMethod { get; set; } = string.Empty;

        public bool StartTLS { get; set; }

        public bool SmtpSsl { get; set; }

        public bool UnlockComponent(string code)
        {
            return true;
        }

        public bool SendEmail(Email email)
        {
            using (var message = new MailMessage())
            using (var client = new SmtpClient(SmtpHost, SmtpPort))
            {
                message.From = new MailAddress(email.From);
                foreach (var to in email.To)
                {
                    message.To.Add(to);
                }
                foreach (var header in email.Headers)
                {
                    message.Headers.Add(header.Key, header.Value);
                }
                message.Subject = email.Subject;
                message.Body = email.Body;
                client.EnableSsl = StartTLS || SmtpSsl;
                if (SmtpUsername.Length > 0)
                {
                    client.Credentials = new NetworkCredential(SmtpUsername, SmtpPassword, SmtpLoginDomain);
                }
                client.Send(message);
            }
            return true;
        }
    }
}
