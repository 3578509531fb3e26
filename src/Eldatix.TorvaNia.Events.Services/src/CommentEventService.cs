/*
 * Ties EventService to CommentEvent. With no overrides its OnCreated and OnUpdated hooks stay
 * empty, and every call reaches the injected comment event repository.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class CommentEventService : EventService<CommentEvent>, ICommentEventService
    {
        public CommentEventService(ICommentEventRepository repository) : base(repository)
        {
        }
    }
}
