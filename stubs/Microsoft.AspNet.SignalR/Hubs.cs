// Stand-in for Microsoft.AspNet.SignalR.Core's hub types (not the real library).
namespace Microsoft.AspNet.SignalR
{
    using System;
    using System.Collections.Generic;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR.Hubs;

    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }

        IGroupManager Groups { get; set; }

        Task OnConnected();

        Task OnReconnected();

        Task OnDisconnected(bool stopCalled);
    }

    public abstract class Hub : IHub
    {
        public HubCallerContext Context { get; set; }

        public IGroupManager Groups { get; set; }

        public virtual Task OnConnected() => Task.CompletedTask;

        public virtual Task OnReconnected() => Task.CompletedTask;

        public virtual Task OnDisconnected(bool stopCalled) => Task.CompletedTask;

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A hub whose clients are called through the interface <typeparamref name="T"/>.
    /// </summary>
    public abstract class Hub<T> : Hub where T : class
    {
        public IHubConnectionContext<T> Clients { get; set; }
    }

    /// <summary>
    /// The connection and user of the call a hub is handling.
    /// </summary>
    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }

        public IRequest Request { get; }

        public IPrincipal User => Request?.User;
    }

    public interface IRequest
    {
        IPrincipal User { get; }

        INameValueCollection QueryString { get; }
    }

    public interface INameValueCollection
    {
        string this[string key] { get; }
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);

        Task Remove(string connectionId, string groupName);
    }

    public interface IHubContext<T>
    {
        IHubConnectionContext<T> Clients { get; }

        IGroupManager Groups { get; }
    }

    /// <summary>
    /// Names the user of a connection, for <see cref="IHubConnectionContext{T}.User"/>.
    /// </summary>
    public interface IUserIdProvider
    {
        string GetUserId(IRequest request);
    }

    /// <summary>
    /// The default user id: the name of the request's user.
    /// </summary>
    public class PrincipalUserIdProvider : IUserIdProvider
    {
        public string GetUserId(IRequest request) => request?.User?.Identity?.Name;
    }

    /// <summary>
    /// A hub with this attribute takes only connections of an authenticated user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class AuthorizeAttribute : Attribute
    {
        public virtual bool UserAuthorized(IPrincipal user) => user?.Identity?.IsAuthenticated == true;
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    using System.Collections.Generic;

    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Client(string connectionId);

        T Group(string groupName, params string[] excludeConnectionIds);

        T User(string userId);
    }
}
