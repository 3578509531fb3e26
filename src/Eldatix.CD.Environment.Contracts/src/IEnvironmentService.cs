/*
 * WCF contract the environment exposes to modules: registering a module (normal or dynamic),
 * updating its status, and querying the module list, window handle and log file. Every operation
 * is request-reply, so callers block until the reply arrives.
 */
using System;
using System.ServiceModel;

namespace Eldatix.CD.Environment.Contracts
{
    [ServiceContract]
    public interface IEnvironmentService
    {
        [OperationContract]
        void RegisterModule(ModuleRegistration registration);

        [OperationContract]
        void RegisterModuleDynamic(ModuleRegistration registration);

        [OperationContract]
        void UpdateModuleStatus(string moduleName, ModuleStatus status);

        [OperationContract]
        ModuleInstance[] GetModules();

        [OperationContract]
        IntPtr GetEnvironmentWindow();

        [OperationContract]
        string GetEnvironmentLogFile();
    }
}
