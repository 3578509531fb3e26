/*
 * Outgoing-message entity with sender, reply address, recipients, subject, body and attachments.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model
{
    public class Email : EntityBase
    {
        #region Constructor
        /// <summary>
        /// Starts both collections empty, so callers can add recipients and attachments without
        /// first checking for null.
        /// </summary>
        public Email()
        {
            Attachments = new List<EmailAttachment>();
            To = new List<String>();
        }
        #endregion

        #region Properties
        public string From { get; set; }

        public string ReplyTo { get; set; }

        public ICollection<string> To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<EmailAttachment> Attachments { get; set; }
        #endregion
    }
}
