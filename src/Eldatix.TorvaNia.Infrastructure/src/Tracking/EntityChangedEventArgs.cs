using System;
using System.Dynamic;

namespace Eldatix.TorvaNia.Infrastructure.Tracking
{
    /// <summary>
    /// One recorded write of an entity: the repository method, who and when, and the states before
    /// and after.
    /// </summary>
    public class EntityChangedEventArgs : EventArgs
    {
        public EntityChangedEventArgs(string method, Type entityType, string entityId, string userName, DateTimeOffset timeStamp, ExpandoObject initialState, ExpandoObject newState, string correlationId = null)
        {
            Method = method;
            EntityType = entityType;
            EntityId = entityId;
            UserName = userName;
            TimeStamp = timeStamp;
            InitialState = initialState;
            NewState = newState;
            CorrelationId = correlationId;
        }

        public string Method { get; }

        public Type EntityType { get; }

        public string EntityId { get; }

        public string UserName { get; }

        public DateTimeOffset TimeStamp { get; }

        public ExpandoObject InitialState { get; }

        public ExpandoObject NewState { get; }

        public string CorrelationId { get; }
    }
}
