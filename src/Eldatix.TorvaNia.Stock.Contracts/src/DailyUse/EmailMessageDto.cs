/*
 * Plain data holders for an outgoing email: sender, reply-to address, recipient list, subject,
 * body and attachments, each attachment holding a file name, raw bytes and a content type.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class EmailMessageDto
    {
        public string From { get; set; }
        public string ReplyTo { get; set; }
        public ICollection<string> To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<EmailAttachmentDto> Attachments { get; set; }
    }

    public class EmailAttachmentDto
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public string ContentType { get; set; }
    }
}
