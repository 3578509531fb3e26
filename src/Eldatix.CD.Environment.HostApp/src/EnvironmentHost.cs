/*
 * Runs the WCF environment service that owns a set of modules. Initialize opens the service host
 * and builds one Module per configured module, choosing in-process or hosted execution from the
 * environment settings. Modules then call back through IEnvironmentService to register their
 * endpoints and report status, and each status change is broadcast to all modules. StartModules
 * and StopModules block until each module's start or stop task completes. One service instance
 * handles calls concurrently, so the module table is an immutable dictionary that is only ever
 * replaced whole.
 */
#region Using Directives

using System;
using System.Collections.Immutable;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Configuration;
using Eldatix.CD.Environment.Contracts;

#endregion

namespace Eldatix.CD.Environment.HostApp
{
    /// <summary>
    /// One shared instance receives concurrent calls. IncludeExceptionDetailInFaults sends
    /// exception details back to the calling module as a fault, such as the ArgumentException from
    /// EnsureValidModule.
    /// </summary>
    [ServiceBehavior(
        ConcurrencyMode = ConcurrencyMode.Multiple,
        IncludeExceptionDetailInFaults = true,
        InstanceContextMode = InstanceContextMode.Single )]

    internal sealed class EnvironmentHost : IDisposable,
                                           IEnvironmentService
    {
        private EnvironmentServiceHost _serviceHost;
        /// <summary>
        /// Keyed by module name with ordinal comparison. It is replaced rather than mutated, so
        /// concurrent readers always see a complete snapshot.
        /// </summary>
        private ImmutableDictionary<string, Module> _modules = ImmutableDictionary<string, Module>.Empty;

        public Guid InstanceId { get; set; }

        public bool ShowModuleConsole { get; set; }

        public bool LaunchModuleDebugger { get; set; }

        public CDEnvironmentInfo EnvironmentInfo { get; set; }

        public IntPtr EnvironmentWindow { get; set; }

        public string EnvironmentLogFile { get; set; }

        public void Dispose()
        {
            this._serviceHost?.Dispose();
            this._serviceHost = null;

            // Swapping in an empty table first means later broadcasts and lookups see no modules.
            // Each removed module is then unsubscribed so its status changes no longer reach this
            // host.
            foreach ( var pair in Interlocked.Exchange( ref this._modules, ImmutableDictionary.Create<string, Module>() ) )
            {
                pair.Value.StatusChanged -= this.OnModuleStatusChanged;
            }
        }

        public void StartModules()
        {
            // Blocks until every module's start task completes. That task also completes when a
            // module fails, so a return doesn't mean all modules reached Started.
            Task.WaitAll( this._modules.Values.Select( m => m.StartAsync() ).ToArray() );
        }

        public void StopModules()
        {
            // Each stop task resolves to null after a clean Stopped, or to the fault reason if the
            // module failed; the results are discarded here.
            Task.WaitAll( this._modules.Values.Select( m => m.StopAsync() ).ToArray() );
        }

        /// <summary>
        /// Needs InstanceId and EnvironmentInfo set first, because the service host takes the id
        /// and each Module constructor reads EnvironmentInfo.
        /// </summary>
        public void Initialize()
        {
            Log.InitializingService( this.InstanceId.ToString() );

            this._serviceHost = new EnvironmentServiceHost( this, this.InstanceId );

            // ToImmutableDictionary throws ArgumentException if two configured modules share a
            // name.
            this._modules = this.EnvironmentInfo.Modules.Select( this.CreateModule ).ToImmutableDictionary(
                keySelector: m => m.Name, keyComparer: StringComparer.Ordinal );

            foreach ( var module in this._modules.Values )
            {
                module.StatusChanged += this.OnModuleStatusChanged;
            }

            Log.InitializedService( this._serviceHost.Uri?.ToString() );
        }

        private Module CreateModule( CDModuleInfo moduleInfo )
        {
            Log.ModuleFound( moduleInfo.Location.FullName );

            // In single-process mode a module runs inside this process unless it needs 32-bit on a
            // 64-bit host or is forced into a host process. For example, Force32BitProcess in a
            // 32-bit process still yields an InProcessModule.
            if ( this.EnvironmentInfo.SingleProcessMode )
            {
                if ( moduleInfo.Force32BitProcess && Is64BitProcess )
                {
                    Log.ModuleHost32BitProcess( moduleInfo.Name );
                    return new HostedModule( this, moduleInfo );
                }

                if ( moduleInfo.ForceHostProcess )
                {
                    Log.ModuleHostForceHostProcess( moduleInfo.Name );
                    return new HostedModule( this, moduleInfo );
                }

                Log.ModuleHostInProcess( moduleInfo.Name );
                return new InProcessModule( this, moduleInfo );
            }
            else
            {
                // Outside single-process mode every module gets its own host process.
                Log.ModuleHostHosted( moduleInfo.Name, moduleInfo.Force32BitProcess );
                return new HostedModule( this, moduleInfo );
            }
        }

        private void OnModuleStatusChanged( object sender, EventArgs e )
        {
            var module = (Module)sender;

            var moduleName = module.Name;
            // Only Started counts as ready; every other status, including Stopping and Failed, is
            // reported as not ready.
            var isReady = module.Status == ModuleStatus.Started;

            // The sender is notified too, and each module ignores the notice unless it is itself
            // Started.
            foreach ( var otherModule in this._modules.Values )
            {
                otherModule.NotifyModuleStatusChanged( moduleName, isReady );
            }
        }

        IntPtr IEnvironmentService.GetEnvironmentWindow()
        {
            return this.EnvironmentWindow;
        }

        string IEnvironmentService.GetEnvironmentLogFile()
        {
            return this.EnvironmentLogFile;
        }

        void IEnvironmentService.UpdateModuleStatus( string moduleName, ModuleStatus status )
        {
            // Only modules already in the table are accepted; unknown names throw.
            var module = this.EnsureValidModule( moduleName, "UpdateModuleStatus" );
            module.UpdateStatus( status );
        }

        void IEnvironmentService.RegisterModuleDynamic( ModuleRegistration registration )
        {
            if ( registration == null )
                throw new ArgumentNullException( nameof( registration ) );

            // A new name is added. For an existing name, the previous module is stopped
            // synchronously and unsubscribed before its replacement takes its place. The addValue
            // module is constructed even when the update path is taken.
            var module = ImmutableInterlocked.AddOrUpdate( ref this._modules,
                key: registration.Name,
                addValue: new DynamicModule( this, registration ),
                updateValueFactory: ( key, prev ) => {
                    prev.StopAsync().Wait();
                    prev.StatusChanged -= this.OnModuleStatusChanged;
                    return new DynamicModule( this, registration );
                } );

            Log.ModuleRegisteredDynamic( module.Name, module.Registration.EndpointId );

            // The module joins the broadcast only after it is in the table. The watchdog is then
            // armed to expect Initialized within the configured timeout.
            module.StatusChanged += this.OnModuleStatusChanged;
            module.OpenModuleServiceClient();
            module.ExpectInitialized();
        }

        void IEnvironmentService.RegisterModule( ModuleRegistration registration )
        {
            if ( registration == null )
                throw new ArgumentNullException( nameof( registration ) );

            // Static registration only attaches an endpoint to a module created in Initialize.
            // Opening its client starts pinging unless a debugger is attached.
            var module = this.EnsureValidModule( registration.Name, "RegisterModule" );
            Log.ModuleRegistered( registration.Name, registration.EndpointId );

            module.Registration = registration;
            module.OpenModuleServiceClient();
        }

        ModuleInstance[] IEnvironmentService.GetModules()
        {
            // Modules that haven't registered yet have no Registration, so their endpoint, log
            // files and location come back null and ProcessId comes back as 0.
            return this._modules.Values.Select( (m) =>
                new ModuleInstance {
                    EndpointId = m.Registration?.EndpointId,
                    IsDynamic = m is DynamicModule,
                    Name = m.Name,
                    Status = m.Status,
                    ModuleHostLogFile = m.Registration?.ModuleHostLogFile,
                    ModuleLogFile = m.Registration?.ModuleLogFile,
                    ProcessId = m.Registration?.ProcessId ?? 0,
                    Location = m.Registration?.Location
                }
            ).ToArray();
        }

        private Module EnsureValidModule( string moduleName, string action )
        {
            if ( !this._modules.TryGetValue( moduleName, out var module ) )
            {
                Log.InvalidModuleName( moduleName, action );
                throw new ArgumentException( $"Module '{moduleName}' is not defined for this host." );
            }

            return module;
        }

        private static Boolean Is64BitProcess
        {
            get { return System.Environment.Is64BitProcess; }
        }

        private static EnvironmentHostEventSource Log
        {
            get { return EnvironmentHostEventSource.Log; }
        }
    }
}
