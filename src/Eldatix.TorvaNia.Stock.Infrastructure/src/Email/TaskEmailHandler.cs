/*
 * Defers the sending of an email. The message is written to blob storage as JSON, with each
 * attachment in its own blob, and a send-email task is queued that carries only the storage id.
 * Every blob name starts with the customer id of the current thread principal. The public static
 * name helpers therefore rebuild the same names only under a principal with the same customer id.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System;
using System.Threading;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Email
{
    public class TaskEmailHandler : IEmailHandler
    {
        public const string EmailsContainerName = "sssfiemails";

        private readonly ITasksService _tasksService;
        private readonly IBlobClient _blobClient;

        public TaskEmailHandler(ITasksService tasksService, IBlobClient blobClient)
        {
            _tasksService = tasksService;
            _blobClient = blobClient;
        }

        public bool HandleEmail(Domain.Model.Email email) => HandleEmail(email, out _);

        /// <summary>
        /// Always returns true with a null reason. A failure while storing blobs or creating the
        /// task surfaces as an exception, not as a false result.
        /// </summary>
        public bool HandleEmail(Domain.Model.Email email, out string failReason)
        {
            var storeId = Store(email);

            SendEmailTaskParameter sendEmailTaskParameter = new SendEmailTaskParameter()
            {
                StoreId = storeId
            };

            // The task parameter is the JSON of a parameter object holding only the storage id.
            // The task name comes from the enum value, and the user and customer come from the
            // current principal.
            _tasksService.CreateTask(new TaskEntry()
            {
                Id = Guid.NewGuid(),
                Name = RunnableTasks.SendEmailTask.ToString(),
                UserName = Thread.CurrentPrincipal.GetUserName(),
                CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                Parameter = JsonConvert.SerializeObject(sendEmailTaskParameter)
            });
            failReason = null;
            return true;
        }

        private string Store(Domain.Model.Email email)
        {
            var id = Guid.NewGuid().ToString();

            EmailMessageDto messageDto = new EmailMessageDto
            {
                From = email.From,
                To = email.To,
                Body = email.Body,
                Subject = email.Subject,
                ReplyTo = email.ReplyTo
            };

            // A null or empty attachment collection leaves Attachments at its initial value and
            // uploads no attachment blobs.
            if (email.Attachments?.Any() ?? false)
            {
                messageDto.Attachments = new System.Collections.Generic.List<EmailAttachmentDto>();
                foreach (var attachment in email.Attachments)
                {
                    // Rewinds each stream so its whole content is uploaded even if it was read
                    // earlier.
                    attachment.Stream.Position = 0;
                    
                    messageDto.Attachments.Add(new EmailAttachmentDto { FileName = attachment.FileName, ContentType = attachment.Type.ToString() });
                    // The async upload is waited on synchronously. Two attachments with the same
                    // file name in one message get the same blob name.
                    _blobClient.UploadStreamAsync(GetAttachmentBlobName(id, attachment.FileName), EmailsContainerName, attachment.Stream).GetAwaiter().GetResult();
                }
            }

            // The message JSON is written after all attachments, so once it exists, its attachment
            // blobs have already been uploaded.
            _blobClient.UploadText(GetBlobName(id), EmailsContainerName, JsonConvert.SerializeObject(messageDto));

            return id;
        }

        /// <summary>
        /// Example: customer id C and id g give "C.g-message.json".
        /// </summary>
        public static string GetBlobName(string id) => string.Format("{0}.{1}-message.json", Thread.CurrentPrincipal.GetCustomerId(), id);

        /// <summary>
        /// Example: customer id C, id g and file name a.pdf give "C.g-a.pdf-attachment". The file
        /// name is inserted as it is.
        /// </summary>
        public static string GetAttachmentBlobName(string id, string fileName) => string.Format("{0}.{1}-{2}-attachment", Thread.CurrentPrincipal.GetCustomerId(), id, fileName);
    }
}
