/*
 * Stores and lists comments on serialized item instances by combining two sources. New comments go
 * through Add, which fills in a missing Id, the user name and the timestamp, then hands the entity
 * to the base EntityService. Listing reads both the daily-use repository and the read-only
 * repository and returns one view per comment Id. Delete and both Update overloads always throw
 * NotSupportedException, so comments can only be added and never changed or removed here. The two
 * Transform methods convert between entities and views using the same ObjectCopier given to the
 * base class.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// View/DailyUse implementation of the <see cref="DailyUseSerializedItemInstanceComment"/> service handling the serialized item instance comments.
    /// </summary>
    public sealed class DailyUseSerializedItemInstanceCommentService
        : EntityService<DailyUseSerializedItemInstanceComment>
        , IDailyUseSerializedItemInstanceCommentService
    {
        #region Fields

        /// <summary>
        /// Read-only source of comments that GetEntitiesViews merges with the daily-use
        /// repository's rows; nothing in this class writes to it.
        /// </summary>
        private readonly ISerializedItemInstanceCommentRepository _readonlyRepository;
        /// <summary>
        /// Kept alongside the copy passed to the base constructor so the Transform methods can use
        /// it directly.
        /// </summary>
        private readonly ObjectCopier                    _copier;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DailyUseSerializedItemInstanceCommentService"/> class.
        /// </summary>
        /// <param name="repository">The repository where serialized item instance comment entities are accessed.</param>
        /// <param name="readonlyRepository">The repository where serialized item instance comment entities are read.</param>
        /// <param name="copier">The object mapper used to transform between serialized item instance comment views and serialized item instance comments.</param>
        public DailyUseSerializedItemInstanceCommentService(IDailyUseSerializedItemInstanceCommentRepository repository, ISerializedItemInstanceCommentRepository readonlyRepository, ObjectCopier copier)
            : base(repository, copier, null)
        {
            _readonlyRepository = readonlyRepository;
            _copier = copier;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a serialized item instance comment given as a data view.
        /// </summary>
        public void Add(SerializedItemInstanceCommentView view)
        {
            // The view is copied onto a new entity first, so it goes through the same Id, user and
            // timestamp defaults as any directly added entity.
            Add(Transform(view));
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The entity to add.</param>
        public override void Add(DailyUseSerializedItemInstanceComment item)
        {
            // An Id that is null or empty is replaced by a new GUID string; an Id supplied by the
            // caller is kept.
            if (string.IsNullOrEmpty(item.Id))
                item.Id = Guid.NewGuid().ToString();

            // Every add resets LinkedEntityVersion to 0, whatever value the caller supplied.
            item.LinkedEntityVersion = 0;
            var principal = Thread.CurrentPrincipal;
            var userName = principal.GetUserName();
            item.UserName = item.UserName ?? userName.Substring(userName.IndexOf("\\") + 1);
            item.Timestamp = item.Timestamp ?? DateTimeOffset.UtcNow;

            // Runs only after the defaults are set, so the base class always receives an entity
            // with an Id and a timestamp.
            base.Add(item);
        }

        /// <summary>
        /// Adds or update the serialized item instance comment. Default behavior for UI-grid when performing rest calls I cannot determine if new or existing, even the row-state etc.
        /// </summary>
        public DailyUseSerializedItemInstanceComment AddOrUpdate(DailyUseSerializedItemInstanceComment entity)
        {
            // Always adds and never looks for an existing comment, because updates are not
            // supported by this service.
            Add(entity);

            // The same instance is returned, now carrying the Id, UserName and Timestamp that Add
            // filled in.
            return entity;
        }

        /// <summary>
        /// Gets a queryable list of all data views.
        /// </summary>
        /// <param name="deviceId">Current DeviceId sent in with the http request via the odata header.</param>
        /// <returns>The list of entities.</returns>
        public IQueryable<SerializedItemInstanceCommentView> GetEntitiesIncludedViews(string deviceId)
        {
            return GetEntitiesViews(deviceId);
        }

        /// <summary>
        /// Gets a queryable list of all data views.
        /// </summary>
        /// <param name="deviceId">Current DeviceId sent in with the http request via the odata header.</param>
        /// <returns>The list of entities.</returns>
        public IQueryable<SerializedItemInstanceCommentView> GetEntitiesViews(string deviceId)
        {
            // Comments from the read-only repository are projected to the same anonymous shape as
            // the daily-use rows so the two sequences can be concatenated.
            var apexComments = _readonlyRepository.Get().Select(x => new
            {
                                Id = x.Id,
                                Version = x.Version,
                                UserName = x.UserName,
                                Timestamp = x.Timestamp,
                                Text = x.Text,
                                EntityId = x.EntityId
                            });

            //Get current comments excluding marked as deleted.
            var dailyUseComments = Repository.Get().Where(x => !x.IsDeleted).Select(x => new
            {
                Id = x.Id,
                Version = x.Version,
                UserName = x.UserName,
                Timestamp = x.Timestamp,
                Text = x.Text,
                EntityId = x.EntityId
            });

            // Daily-use rows come ahead of read-only rows, and grouping by Id leaves one view per
            // Id, taken from the first element of each group. A deleted daily-use row is filtered
            // out, but a read-only row with the same Id is still returned.
            var combinedCommentCollection = dailyUseComments.Concat(apexComments)
                .GroupBy(comment => comment.Id)
                .Select(commentGroups => new
                {
                    commentGroups,
                    comment = commentGroups.FirstOrDefault()
                })
                .Select(a => new SerializedItemInstanceCommentView
                {
                    Id = a.comment.Id,
                    Version = a.comment.Version,
                    UserName = a.comment.UserName,
                    Timestamp = a.comment.Timestamp,
                    Text = a.comment.Text,
                    EntityId = a.comment.EntityId
                });

            return combinedCommentCollection;
        }

        /// <summary>
        /// Transforms an entity to a data view.
        /// </summary>
        /// <param name="assignment">The serialized item instance entity to transform.</param>
        public SerializedItemInstanceCommentView Transform(DailyUseSerializedItemInstanceComment assignment)
        {
            // Property values are copied by the ObjectCopier onto a new view, so changing the view
            // does not change the entity instance.
            var view = new SerializedItemInstanceCommentView();
            _copier.CopyProperties(assignment, view);
            return view;
        }
        /// <summary>
        /// Transforms a data view to an entity.
        /// </summary>
        /// <param name="view">The serialized item instance entity view to transform.</param>
        public DailyUseSerializedItemInstanceComment Transform(SerializedItemInstanceCommentView view)
        {
            var assignment = new DailyUseSerializedItemInstanceComment();
            _copier.CopyProperties(view, assignment);
            return assignment;
        }

        public override bool Delete(string id)
        {
            // Deletion is refused for every Id; no lookup happens before the exception is thrown.
            throw new NotSupportedException("Removal of the serialized item instances comment is not supported.");
        }

        public override bool Update(DailyUseSerializedItemInstanceComment item, string id)
        {
            throw new NotSupportedException("Update of the serialized item instance comment is not supported.");
        }

        /// <summary>
        /// The property-list overload is blocked as well, so no partial update can get through the
        /// base class either.
        /// </summary>
        protected override bool Update(DailyUseSerializedItemInstanceComment item, string id, string[] properties)
        {
            throw new NotSupportedException("Update of the serialized item instance comment is not supported.");
        }

        #endregion
    }
}
