// Stand-in for Microsoft.AspNet.SignalR.Core's hub pipeline (not the real library): modules see the errors of
// hub method calls.
namespace Microsoft.AspNet.SignalR.Hubs
{
    using System;
    using System.Collections.Generic;

    public interface IHubPipelineModule
    {
        void IncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext);
    }

    public interface IHubPipeline
    {
        IHubPipeline AddModule(IHubPipelineModule pipelineModule);
    }

    internal interface IHubPipelineInvoker
    {
        void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext);
    }

    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }

        string MethodName { get; }

        IList<object> Args { get; }
    }

    public class ExceptionContext
    {
        public ExceptionContext(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; set; }
    }

    public abstract class HubPipelineModule : IHubPipelineModule
    {
        void IHubPipelineModule.IncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
            => OnIncomingError(exceptionContext, invokerContext);

        protected virtual void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
        }
    }

    internal sealed class HubPipeline : IHubPipeline, IHubPipelineInvoker
    {
        private readonly List<IHubPipelineModule> _modules = new List<IHubPipelineModule>();

        public IHubPipeline AddModule(IHubPipelineModule pipelineModule)
        {
            lock (_modules)
            {
                _modules.Add(pipelineModule);
            }

            return this;
        }

        public void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
            IHubPipelineModule[] modules;
            lock (_modules)
            {
                modules = _modules.ToArray();
            }

            foreach (var module in modules)
            {
                module.IncomingError(exceptionContext, invokerContext);
            }
        }
    }

    internal sealed class HubIncomingInvokerContext : IHubIncomingInvokerContext
    {
        public HubIncomingInvokerContext(IHub hub, string methodName, IList<object> args)
        {
            Hub = hub;
            MethodName = methodName;
            Args = args;
        }

        public IHub Hub { get; }

        public string MethodName { get; }

        public IList<object> Args { get; }
    }
}
