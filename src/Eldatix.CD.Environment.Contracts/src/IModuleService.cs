/*
 * WCF contract each module exposes for lifecycle control and queries. Only ModuleStatusChanged is
 * one-way, so the caller does not wait for processing.
 */
using System;
using System.ServiceModel;

namespace Eldatix.CD.Environment.Contracts
{
    [ServiceContract]
    public interface IModuleService
    {
        [OperationContract]
        void Start();

        [OperationContract]
        void Stop();

        [OperationContract]
        void Ping();

        [OperationContract(IsOneWay = true)]
        void ModuleStatusChanged(string moduleName, bool isReady);

        [OperationContract]
        IntPtr GetModuleWindow();
    }
}
