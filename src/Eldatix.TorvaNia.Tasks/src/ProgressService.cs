/*
 * Keeps at most one progress record per task by looking records up on TaskEntryId: Get reads it,
 * Update inserts or overwrites it, and Delete removes it if it exists.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Tasks
{
    public class ProgressService : IProgressService
    {
        readonly IProgressRepository _repository;

        public ProgressService(IProgressRepository repository)
        {
            _repository = repository;
        }

        public Progress Get(Guid taskId)
        {
            // SingleOrDefault returns null when no record has this task id, and it throws if more
            // than one does.
            return _repository.Get().Where(x => x.TaskEntryId == taskId).SingleOrDefault();
        }

        public void Update(Progress progress)
        {
            // The existence check matches on TaskEntryId alone, so a new Progress object whose
            // task id is already stored goes to Update, not Add.
            if (_repository.Get().Any(x => x.TaskEntryId == progress.TaskEntryId))
            {
                _repository.Update(progress);
            }
            else
            {
                _repository.Add(progress);
            }
        }

        public void Delete(Guid taskId)
        {
            // Reuses Get, so a missing record makes Delete a no-op instead of an error.
            var progress = Get(taskId);

            if (progress != null)
            {
                _repository.Delete(progress);
            }
        }
    }
}
