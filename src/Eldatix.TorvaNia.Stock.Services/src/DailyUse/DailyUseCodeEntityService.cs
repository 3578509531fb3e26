/*
 * Keeps a daily-use layer of code-entity records on top of a local code-entity store and merges
 * both into one list of views. Add, Update and the Delete paths pass records through
 * UpdateEntityProperties, which links each one to the matching local record and stamps the local
 * Version it was based on. GetEntitiesViews groups both sets by Id and shows the top-ranked row
 * per Id, so a daily-use copy overrides its local record until the local version moves past it.
 * Deletes never remove rows; they store copies flagged IsDeleted, which the merge hides.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseCodeEntityService : StockEntityService<DailyUseCodeEntity>, IDailyUseCodeEntityService
    {
        private readonly ICodeEntityRepository _codeEntityRepository;

        /// <summary>
        /// The cast holds because the constructor hands the base class an
        /// IDailyUseCodeEntityRepository as its repository.
        /// </summary>
        private IDailyUseCodeEntityRepository _repository
        {
            get { return (IDailyUseCodeEntityRepository)Repository; }
        }

        public DailyUseCodeEntityService(
            IDailyUseCodeEntityRepository repository,
            ICodeEntityRepository codeEntityRepository,
            ObjectCopier copier
            ) : base(repository, copier, null)
        {
            _codeEntityRepository = codeEntityRepository;
        }

        private DailyUseCodeEntity UpdateEntityProperties(DailyUseCodeEntity entity)
        {
            // SingleOrDefault throws if more than one local record matches all four key fields.
            var existingCodeEntity = _codeEntityRepository.Get()
                .SingleOrDefault(x => x.EntityId == entity.EntityId && x.EntityType == entity.EntityType && x.Code == entity.Code && x.CodeType == entity.CodeType);
            // Falls back to the incoming Id when no local record matches on all four fields, so a
            // copy whose code fields were edited still finds its local record and version.
            if (existingCodeEntity == null && !string.IsNullOrEmpty(entity.Id))
            {
                existingCodeEntity = _codeEntityRepository.Get(entity.Id);
            }
            if (string.IsNullOrEmpty(entity.Id))
            {
                // Reusing the local Id makes the copy shadow that record in GetEntitiesViews, not
                // list beside it.
                entity.Id = existingCodeEntity?.Id ?? Guid.NewGuid().ToString();
            }
            // 0 when no local record exists, so any local record with a higher version outranks
            // this copy.
            entity.LinkedEntityVersion = existingCodeEntity?.Version ?? 0;
            return entity;
        }

        /// <summary>
        /// Works as an upsert keyed on Id: inserts a new daily-use copy or overwrites the stored
        /// one.
        /// </summary>
        public override void Add(DailyUseCodeEntity item)
        {
            var entity = UpdateEntityProperties(item);
            // UpdateEntityProperties has already filled an empty Id, so this lookup always gets a
            // non-empty key.
            var existing = Repository.Get(entity.Id);
            if (existing == null)
            {
                base.Add(entity);
            }
            else
            {
                // A deleted copy is restored before being overwritten, so adding a deleted code
                // brings it back.
                if (existing.IsDeleted)
                {
                    _repository.Undelete(existing.Id);
                }
                entity.Version = null;
                base.Update(entity, entity.Id);
            }
        }

        /// <summary>
        /// Re-runs the linking step so an edited copy records the current local version and is not
        /// outranked by an older local record.
        /// </summary>
        public override bool Update(DailyUseCodeEntity item, string id)
        {
            var entity = UpdateEntityProperties(item);
            return base.Update(entity, id);
        }

        /// <summary>
        /// Returns the same instance Add mutated, so callers see the Id and LinkedEntityVersion it
        /// was given.
        /// </summary>
        public DailyUseCodeEntity AddOrUpdate(DailyUseCodeEntity entity)
        {
            Add(entity);
            return entity;
        }

        public override bool Delete(string id)
        {
            var entity = Repository.Get(id);
            if (entity != null)
            {
                // The copy stays stored with IsDeleted set; re-running the link step lets the
                // flagged copy tie or beat the local record, so the merge hides the Id.
                entity.IsDeleted = true;
                var updateEntityProperties = UpdateEntityProperties(entity);
                return base.Update(updateEntityProperties, id);
            }
            // No daily-use copy exists, so a listed local-only code is hidden by storing a deleted
            // copy. The local record itself is left unchanged.
            var materialView = GetEntitiesViews(null).SingleOrDefault(x => x.Id == id);
            if (materialView != null)
            {
                // The view carries the local record's Id, which the link step keeps, so the stored
                // deleted copy shares that Id and wins the tie in GetEntitiesViews.
                var stockCheckResult = Transform(materialView);
                stockCheckResult.IsDeleted = true;
                AddOrUpdate(stockCheckResult);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns exactly what GetEntitiesViews returns for the same deviceId.
        /// </summary>
        public IQueryable<CodeEntityView> GetEntitiesIncludedViews(string deviceId)
        {
            return GetEntitiesViews(deviceId);
        }

        public IQueryable<CodeEntityView> GetEntitiesViews(string deviceId)
        {
            // Local rows are ranked by their own Version with Type 0. Both sets are materialized
            // with ToArray, so the grouping runs in memory and the final AsQueryable wraps an
            // in-memory sequence.
            var localViews = _codeEntityRepository.Get().Select(x => new
            {
                x.Id,
                x.Version,
                Type = 0,
                OrderVersion = x.Version,
                x.IsDeleted,
                x.Code,
                x.CodeType,
                x.EntityId,
                x.EntityType
            }).ToArray();
            // Daily-use copies are ranked by LinkedEntityVersion, the local version they were
            // based on. Example: local Version 5 and a copy with LinkedEntityVersion 5 tie, and
            // the copy (Type 1) wins. Once local reaches 6, the local record wins.
            var items = Repository.Get().Select(x => new
            {
                x.Id,
                x.Version,
                Type = 1,
                OrderVersion = x.LinkedEntityVersion,
                x.IsDeleted,
                x.Code,
                x.CodeType,
                x.EntityId,
                x.EntityType
            }).ToArray()
                .Concat(localViews)
                .GroupBy(x => x.Id)
                .Select(g => new
                {
                    Current = g.OrderByDescending(x => x.OrderVersion).ThenByDescending(x => x.Type).FirstOrDefault(),
                    EditVersion = (g.FirstOrDefault(x => x.Type == 1) ?? g.FirstOrDefault()).Version
                })
                .Where(x => !x.Current.IsDeleted)
                .Select(x => new CodeEntityView
                {
                    Id = x.Current.Id,
                    Version = x.EditVersion,
                    Code = x.Current.Code,
                    CodeType = x.Current.CodeType,
                    EntityId  =x.Current.EntityId,
                    EntityType =x.Current.EntityType
                })
                .AsQueryable();
            // The reported Version comes from the daily-use copy whenever one exists, even when
            // the local row is shown. Example: local Version 6 and a copy with Version 2 and
            // LinkedEntityVersion 5 show the local fields with Version 2.
            return items;
        }

        /// <summary>
        /// Copier fills the new object from matching properties of the source.
        /// </summary>
        public CodeEntityView Transform(DailyUseCodeEntity assignment)
        {
            var view = new CodeEntityView();
            Copier.CopyProperties(assignment, view);
            return view;
        }

        /// <summary>
        /// Used by Delete to turn a merged view back into a daily-use record that can be stored.
        /// </summary>
        public DailyUseCodeEntity Transform(CodeEntityView view)
        {
            var entity = new DailyUseCodeEntity();
            Copier.CopyProperties(view, entity);
            return entity;
        }
    }
}
