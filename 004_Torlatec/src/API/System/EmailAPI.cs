/*
 * Client wrappers for two email service calls. Each method opens a call with InitCall and a fixed
 * Guid, writes its arguments in a fixed order that is the wire format, and returns the service's
 * ErrorCodes as a task. Send passes a named email setup plus message content and attachments.
 * TestSMTP first checks the setup with CheckCompany, then passes a full CompanySMTP configuration
 * and a target address.
 */
using System.Linq;
using System.Collections.Generic;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.API.Service;
using System.Threading.Tasks;

namespace Torlatec.API.System
{

    public class EmailAPI : BaseAPI
    {
        public override byte Version { get { return 2; } }
        public EmailAPI(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }
        public EmailAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// One attached file: its raw bytes, display name and extension type. Send writes these as
        /// one unit.
        /// </summary>
        public class EmailAttachment
        {
            public byte[] Attachment;
            public string Name;
            public FileextensionsTypes Extension;
        }
        public class EmailContent
        {
            public string To, CC, Bcc, Body, Subject;
            public bool BodyIsHtml;
            public IEnumerable<EmailAttachment> Attachments;
        }

        /// <summary>
        /// Writes the setup name, then To, CC, Bcc, Subject, Body, the HTML flag and the attachment
        /// list, in that order.
        /// </summary>
        public Task<ErrorCodes> Send(string EmailSetup, EmailContent Content)
        {

            var stream = InitCall(new global::System.Guid(290029916, 16153, 19180, 128, 238, 126, 154, 167, 187, 80, 37));
            stream.write(EmailSetup);
            stream.write(Content.To);
            stream.write(Content.CC);
            stream.write(Content.Bcc);
            stream.write(Content.Subject);
            stream.write(Content.Body);
            stream.write(Content.BodyIsHtml);
            // A null attachment list is written as a single zero byte in place of a count.
            // Otherwise the count comes first, then each entry. For example, two attachments write
            // 2, then bytes, an extension byte and a name for each.
            if (Content.Attachments != null)
            {
                // Count() enumerates the sequence once and the foreach enumerates it again, so
                // Attachments must yield the same items both times.
                stream.writeNum(Content.Attachments.Count());
                foreach (var a in Content.Attachments)
                {
                    StreamingManager.writeBytes(a.Attachment, stream);
                    stream.write((byte)a.Extension);
                    stream.write(a.Name);
                }
            }
            else
                stream.writeByte0();

            return CallErrorCodeAsync(stream);
        }

        public Task<ErrorCodes> TestSMTP(CompanySMTP setup, string email)
        {
            CheckCompany(setup);
            var stream = InitCall(new global::System.Guid(130659775, 12052, 16525, 171, 185, 120, 236, 63, 236, 188, 223));
            Streaming.writeString(email, stream);
            Streaming.writeString(setup._Host, stream);
            Streaming.writeString(setup._SmtpUser, stream);
            Streaming.writeString(setup._SmtpPsw, stream);
            StreamingManager.writeNum(setup._Port, stream);
            Streaming.writeString(setup._Subject, stream);
            Streaming.writeString(setup._Body, stream);
            Streaming.writeString(setup._SendFrom, stream);
            Streaming.writeString(setup._NameInEmail, stream);
            stream.write(setup._Html);
            // SSL on is written as true followed by a zero byte, and SSL off as a single zero
            // byte, so the two branches differ in length.
            if (setup._Ssl)
            {
                stream.write(true);
                stream.writeByte0();
            }
            else
                stream.writeByte0();
            stream.write(setup._AllowDifferentSender);
            stream.write(setup._RemoveSpecialSign);
            // A zero byte separates the sender flags from the setup number in the stream layout.
            stream.writeByte0();
            stream.write(setup._Number);
            return CallErrorCodeAsync(stream);
        }

    }
}
