/*
 * Sends a stored email message through the administration service as a workflow task, and only
 * runs when the connectivity settings say the installation is on-premise. The task parameter JSON
 * names a storage id: the message JSON and each attachment's bytes are read from the "sssfiemails"
 * container, posted as multipart form data with a bearer token, and the blobs are deleted after a
 * successful post. A failed post or any exception schedules a new task with the retry number
 * raised and the delay doubled, and gives up and deletes the blobs once five retries are used. One
 * result builder collects progress lines from every helper and becomes the task's result text.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Email;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    public class SendEmailTask : AsyncWorkflowTask
    {
        private readonly ITasksService _tasksService;
        private readonly IBlobClient _blobClient;

        public override string Name => RunnableTasks.SendEmailTask.ToString();

        /// <summary>
        /// Starts with a newline so the first appended line begins on its own line. It is shared by
        /// all helpers, so it holds everything logged during one run.
        /// </summary>
        private readonly StringBuilder _resultBuilder = new StringBuilder(Environment.NewLine);

        public SendEmailTask(Guid id, string userName, string parameter, ITasksService tasksService, IBlobClient blobClient) 
            : base(id, userName, parameter, null)
        {
            _tasksService = tasksService;
            _blobClient = blobClient;
        }

        protected override async Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken)
        {
            // The cloud case returns at once, without reading storage or rescheduling.
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                return new WorkflowTaskResult {IsSuccess = false, Result = "Not allowed for cloud SFI"};
            }

            // This sits outside the try block, so a parameter that cannot be read is not caught by
            // the retry handling below.
            var emailParameter = JsonConvert.DeserializeObject<SendEmailTaskParameter>(Parameter);

            // Declared before the try so the catch can pass attachment names on. If loading fails
            // it stays null, and giving up then deletes only the message blob.
            EmailMessageDto emailDto = null;
            try
            {
                emailDto = GetFromStorage(emailParameter.StoreId);

                // With no stored message there is nothing to retry, so no new task is scheduled.
                if (emailDto == null)
                {
                    _resultBuilder.AppendLine($"Email message is not available for Id '{emailParameter.StoreId}'");
                    return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
                }

                using (var httpClient = HttpClientProxyFactory.Create())
                {
                    var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("shop_floor_interface_client", "admin_portal_api");

                    httpClient.SetBearerToken(accessToken);

                    HttpResponseMessage response;
                    using (var content = new MultipartFormDataContent())
                    {
                        if (emailDto.Attachments?.Any() == true)
                        {
                            // Parts are named by position, so three attachments become file0,
                            // file1 and file2.
                            for (int i = 0; i < emailDto.Attachments.Count(); i++)
                            {
                                var entry = emailDto.Attachments[i];
                                var bytesContent = new ByteArrayContent(entry.Content);

                                bytesContent.Headers.ContentType = MediaTypeHeaderValue.Parse(entry.ContentType);

                                content.Add(bytesContent, string.Format("file{0}", i), entry.FileName);

                                // clear content to avoid serializing it as string
                                entry.Content = null;
                            }
                        }

                        // Attachment bytes were cleared above, so this JSON carries only
                        // attachment metadata while the bytes travel in the file parts.
                        content.Add(new StringContent(JsonConvert.SerializeObject(emailDto)), "emailMessage");
                        
                        response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/Administration/System/SendEmail", content);
                    }

                    // The attachment names are passed on so that the final give-up can delete the
                    // attachment blobs as well.
                    if (response == null || !response.IsSuccessStatusCode)
                    {
                        var errorMessage = await response.Content.ReadAsStringAsync();
                        _resultBuilder.AppendLine($"Post email failure with result: {((int)response.StatusCode)}/{response.ReasonPhrase}: {errorMessage}");
                        RescheduleTask(emailParameter, GetAttachmentNames(emailDto));

                        return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
                    }

                    _resultBuilder.AppendLine($"Email sent to {string.Join(",", emailDto.To)}");

                    // Storage is cleared only after a successful post, so a failed attempt still
                    // has the data for its retry.
                    RemoveFromStorage(emailParameter.StoreId, GetAttachmentNames(emailDto));
                }

                return new WorkflowTaskResult { IsSuccess = true, Result = _resultBuilder.ToString() };
            }
            catch(Exception ex)
            {
                // Covers failures in token retrieval, blob download and the HTTP call alike, and
                // each of them leads to a retry.
                _resultBuilder.AppendLine($"Error when sending email: {ex}");
                RescheduleTask(emailParameter, GetAttachmentNames(emailDto));

                return new WorkflowTaskResult { Result = _resultBuilder.ToString() };
            }
        }

        private void RescheduleTask(SendEmailTaskParameter emailParameter, string[] attachmentFileNames)
        {
            // Keeps the same storage id, so the retry reads the same blobs.
            var newParameter = new SendEmailTaskParameter
            {
                StoreId = emailParameter.StoreId,
                RetryNo = emailParameter.RetryNo + 1
            };

            DateTimeOffset? reRunAt;
            // Delays double from 2 minutes. A parameter with RetryNo 0 becomes 1 and reruns after
            // 2 minutes, and RetryNo 4 becomes 5 and waits 32 minutes. RetryNo 5 becomes 6, which
            // hits default.
            switch (newParameter.RetryNo)
            {
                case 1:
                    reRunAt = DateTimeOffset.UtcNow.AddMinutes(2);
                    break;
                case 2:
                    reRunAt = DateTimeOffset.UtcNow.AddMinutes(4);
                    break;
                case 3:
                    reRunAt = DateTimeOffset.UtcNow.AddMinutes(8);
                    break;
                case 4:
                    reRunAt = DateTimeOffset.UtcNow.AddMinutes(16);
                    break;
                case 5:
                    reRunAt = DateTimeOffset.UtcNow.AddMinutes(32);
                    break;
                default:
                    reRunAt = null;
                    break;
            }

            // The give-up path deletes the stored message and attachments and creates no new task.
            if (!reRunAt.HasValue)
            {
                RemoveFromStorage(emailParameter.StoreId, attachmentFileNames);
                return;
            }

            // Reuses this task's Name so the same task type runs again at reRunAt, for the
            // customer of the current thread principal.
            var newTaskId = _tasksService.CreateTask(new TaskEntry
            {
                Id = Guid.NewGuid(),
                Name = Name,
                UserName = UserName,
                CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                Parameter = JsonConvert.SerializeObject(newParameter)
            }, reRunAt);

            // reRunAt is an absolute UTC time, so the logged value is a time, not a duration.
            _resultBuilder.AppendLine($"Task rescheduled with delay '{reRunAt}' (new task Id '{newTaskId}')");
        }

        private EmailMessageDto GetFromStorage(string storeId)
        {
            // A missing or empty text yields null, which the caller treats as "message not
            // available".
            var messageJson = _blobClient.DownloadText(TaskEmailHandler.GetBlobName(storeId), "sssfiemails");
            if (string.IsNullOrEmpty(messageJson))
            {
                return null;
            }

            var result = JsonConvert.DeserializeObject<EmailMessageDto>(messageJson);

            if (result.Attachments?.Any() == true)
            {
                foreach (var entry in result.Attachments)
                {
                    // Each attachment's bytes come from a blob named by the storage id and the
                    // file name, replacing any Content from the JSON.
                    entry.Content = _blobClient.DownloadBytes(TaskEmailHandler.GetAttachmentBlobName(storeId, entry.FileName), "sssfiemails");
                    _resultBuilder.AppendLine($"Attachment '{entry.FileName}' inserted");
                }
            }
            return result;
        }

        private void RemoveFromStorage(string storeId, string[] attachmentFileNames)
        {
            // Deletion errors are only logged, so they never change the task outcome. If the
            // message blob delete throws, the attachment blobs are not tried.
            try
            {
                _blobClient.DeleteBlob(TaskEmailHandler.GetBlobName(storeId), "sssfiemails");

                if (attachmentFileNames != null && attachmentFileNames.Any())
                {
                    foreach (var attachmentId in attachmentFileNames)
                    {
                        _blobClient.DeleteBlob(TaskEmailHandler.GetAttachmentBlobName(storeId, attachmentId), "sssfiemails");
                    }
                }
            }
            catch (Exception ex)
            {
                _resultBuilder.AppendLine($"Error when remove file from '{"sssfiemails"}' storage: {ex}");
            }
        }

        private string[] GetAttachmentNames(EmailMessageDto emailDto)
        {
            // Returns null when the message or its attachments are null, which RemoveFromStorage
            // treats as having no attachments.
            return emailDto?.Attachments?.Select(a => a.FileName).ToArray();
        }

        /// <summary>
        /// Blob cleanup happens inside DoWorkAsync, so nothing is left to do here.
        /// </summary>
        protected override Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
