/*
 * Builds the command objects for device synchronization and customer administration. These cover
 * downloading entities, thumbnails, matching items, policies and pick lists, and posting events,
 * domain data, device information and picks. They also cover the demo-to-live transition and
 * customer deletion. Most methods take a customer id and device id, and many add an application
 * version and a From/To window. Each method returns either IExecCommand or an IExecResultCommand
 * with a typed result.
 */
namespace Eldatix.TorvaNia.Stock.Contracts
{
    using System;

    using Administration.Services;

    using TorvaNia.Domain.Services;
    using TorvaNia.Infrastructure;
    using TorvaNia.Infrastructure.Cloud;
    using TorvaNia.Workflows.Commands;

    using DailyUse;

    public interface IWorkflowFactory
    {
        IExecResultCommand<DownloadEntitiesInfo> GetDownloadEntitiesWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            DateTimeOffset @from,
            DateTimeOffset to,
            bool initialSynchronization);

        IExecCommand GetUpdateDomainWorkflow(int customerid, string deviceId, DateTimeOffset from, DateTimeOffset to);

        IExecResultCommand<RecursiveWorkflowResult> GetDownloadThumbnailsWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            DateTimeOffset from,
            DateTimeOffset to,
            bool initialSynchronization);

        IExecResultCommand<RecursiveWorkflowResult> GetDownloadMatchingItemsWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            DateTimeOffset from,
            DateTimeOffset to);

        IExecCommand GetDownloadPoliciesWorkflow(int customerId, string deviceId, string applicationVersion);

        IExecCommand GetPostEventsWorkflow(int customerId, string deviceId);

        /// <summary>
        /// The result is a nullable DateTimeOffset, so the command may finish without a time to
        /// report.
        /// </summary>
        IExecResultCommand<DateTimeOffset?> GetPostDomainWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            DateTimeOffset from,
            DateTimeOffset to);

        IExecCommand GetPostDeviceInformationWorkflow(
            int customerId,
            string deviceId,
            string adminPortalVersion,
            LastSynchronizedInfo syncInfo,
            Device device);

        /// <summary>
        /// Needs only a device id; its LastSynchronizedInfo result is the type
        /// GetPostDeviceInformationWorkflow accepts as syncInfo.
        /// </summary>
        IExecResultCommand<LastSynchronizedInfo> GetLastSynchronizedTimeWorkflow(string deviceId);

        /// <summary>
        /// Both pick workflows take a database context factory, and GetPostPicksWorkflow also takes
        /// a storage client factory. The context factory sits in different parameter positions in
        /// the two methods, so positional calls must follow each signature.
        /// </summary>
        IExecCommand GetDownloadPickListsWorkflow(int customerId, string deviceId, string applicationVersion, Func<IDbContext> dbContextFactory, DateTimeOffset from, DateTimeOffset to);

        IExecCommand GetPostPicksWorkflow(Func<IDbContext> dbContextFactory, int customerId, string deviceId, string applicationVersion, DateTimeOffset from, DateTimeOffset to, Func<ISynchronizationBlobStorageClient> storageClientFactory);

        /// <summary>
        /// transitionType is an int shared with GetDeleteCustomerWorkflow; its values are not
        /// defined in this interface.
        /// </summary>
        IExecCommand GetDemoToLiveTransitionWorkflow(int customerId, string userName, int transitionType);

        IExecCommand GetDeleteCustomerWorkflow(int customerId, string userName, int transitionType);
    }
}
