/*
 * Hosts one module inside the current AppDomain and reports its life cycle to an environment
 * service. The constructor sets up assembly resolution, crash handling, tracing and
 * connection-string rewriting from AppDomain data. Run then builds the module context and creates
 * the single entry-point type. It registers the module, which moves the status from None to
 * Initialized, and blocks until the status reaches Stopped or Faulted. Start and Stop move the
 * status through Starting, Started, Stopping and Stopped, and each change is pushed to the
 * environment. Every error is merged into one fault reason, which Run rethrows after cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using System.ServiceModel;
using System.Threading;
using JetBrains.Annotations;
using Eldatix.CD.Environment.Contracts;
using Eldatix.CD.Module.Context;
using Eldatix.CD.Tracing;
using EventLevel = System.Diagnostics.Tracing.EventLevel;

namespace Eldatix.CD.Module.Runtime
{
	[ServiceBehavior(
		IncludeExceptionDetailInFaults = true,
		ConcurrencyMode = ConcurrencyMode.Single,
		InstanceContextMode = InstanceContextMode.Single)]
	public sealed class ModuleRuntime : MarshalByRefObject, IModuleService
	{
		#region Public properties

		public bool DevelopmentMode { get; set; }

		public Guid InstanceId { get; set; }

		public IntPtr WindowHandle { get; set; }

		public string ModuleHostLogFile { get; set; }

		public string ModuleHostLocation { get; set; }

		public string ModuleLogFile { get; set; }

		public string ModuleLocation { get; set; }

		public ICollection<Object> Services { get { return _services; } }

		#endregion

		#region Private fields

		#region Constant data

		/// <summary>
		/// Property initializers run before the constructor body, so a missing ModuleName or
		/// Settings entry throws before any handler is attached.
		/// </summary>
		[NotNull]
		private string Name { get; } = AppDomainData.GetData<string>(AppDomainData.ModuleName);

		[NotNull]
		private IReadOnlyDictionary<string, string> Settings { get; } =
			new NonThrowingReadOnlyDictionary<string, string>(
				AppDomainData.GetData<IDictionary<string, string>>(AppDomainData.Settings));

		/// <summary>
		/// A new random id per runtime, written as 32 hex digits without dashes. It names the
		/// service endpoint and goes into the registration.
		/// </summary>
		[NotNull]
		private string EndpointId { get; } = Guid.NewGuid().ToString("N");

		[CanBeNull]
		internal CDTraceListener TraceListener { get; private set; }

		#endregion

		private ModuleServiceHost _moduleServiceHost;
		private EnvironmentServiceClient _environmentClient;
		private CDModuleEntryPoint _entryPoint;
		private ModuleStatus _status;
		private Exception _faultReason;
		/// <summary>
		/// Set when the status becomes Stopped or Faulted, which releases Run. Dispose nulls the
		/// field, so later status changes skip the signal.
		/// </summary>
		private ManualResetEvent _stoppedEvent = new ManualResetEvent(false);
		private readonly List<Object> _services = new List<Object>();
		/// <summary>
		/// Serialises fault merging and status updates to the environment client. Faults can come
		/// from the module thread, the unhandled-exception handler and service calls.
		/// </summary>
		private readonly object _syncRoot = new object();

		#endregion

		#region Construction

		public ModuleRuntime()
		{
			var domain = AppDomain.CurrentDomain;
			domain.AssemblyResolve += ModuleAssemblyResolver.Resolve;
			domain.UnhandledException += OnUnhandledException;
			TraceListener = CreateTraceListener();
			var configuration = new ConfigurationAccessor(Settings);
			configuration.UpdateConnectionStrings();
			Log.RuntimeInitialized(Name);
		}

		/// <summary>
		/// Each field is nulled after release, so a repeated call skips it. Only a
		/// CommunicationException from Close is swallowed.
		/// </summary>
		private void Dispose()
		{
			_moduleServiceHost?.Dispose();
			_moduleServiceHost = null;

			try
			{
				_environmentClient?.Close();
			}
			catch (CommunicationException)
			{
				// environment is gone, which of course is ok
			}
			_environmentClient = null;

			_stoppedEvent?.Dispose();
			_stoppedEvent = null;

			TraceListener?.Dispose();
			TraceListener = null;
		}

		#endregion

		#region Operational methods

		/// <summary>
		/// Blocks the calling thread for the module's lifetime. Setup errors are recorded instead
		/// of thrown at once, so logging and Dispose still run. The collected faults are then
		/// raised as one AggregateException.
		/// </summary>
		public void Run(string assemblyFileName)
		{
			Log.RuntimeStarting(Name, assemblyFileName, DevelopmentMode);

			try
			{
				InitializeModuleContext();
				InstantiateModule(assemblyFileName);
				LogAssemblyVersion(typeof(ModuleRuntime));
				LogAssemblyVersion(typeof(CDModuleContext));
				LogAssemblyVersion(typeof(CDModuleEntryPoint));
				LogAssemblyVersion(_entryPoint.GetType());
				RegisterWithEnvironment();

				// wait here for the module to be stopped to exit the app domain
				_stoppedEvent.WaitOne();
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
			}
			finally
			{
				Log.RuntimeStopped(Name);
				Dispose();
			}

			// This also carries faults raised while Run was waiting. For example, if OnStart
			// throws, the status becomes Faulted, the event is set, and Run throws here.
			if (_faultReason != null)
				throw new AggregateException("One or more unhandled errors occured in module app domain.", _faultReason);
		}

		/// <summary>
		/// Installs the process-wide context with the settings and manifest. It adds the runtime
		/// service and every service from ServiceLoader before calling Freeze. The entry point is
		/// created only afterwards.
		/// </summary>
		private void InitializeModuleContext()
		{
			CDModuleContext.Current = new CDModuleContext(
				Settings,
				AppDomainData.GetData<string>(AppDomainData.ModuleManifest));
			CDModuleContext.Current.AddService(new ModuleRuntimeService(this));
			var serviceLoader = new ServiceLoader(Name, ModuleHostLocation);
			foreach (var service in serviceLoader.LoadServices())
			{
				CDModuleContext.Current.AddService(service);
			}
			CDModuleContext.Current.Freeze();
		}

		/// <summary>
		/// The status check runs on the caller's thread, so a wrong status throws to the caller.
		/// OnStart and Run execute on a new thread, so Start returns at once. Errors there become
		/// faults.
		/// </summary>
		public void Start()
		{
			try
			{
				ValidateStatus("Start", ModuleStatus.Initialized);
				RunThreadWithErrorHandling(() =>
				{
					Status = ModuleStatus.Starting;
					_entryPoint.OnStart();
					Status = ModuleStatus.Started;
					_entryPoint.Run();
				});
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
				throw;
			}
		}

		/// <summary>
		/// Unlike Start, OnStop runs on the caller's thread. Reaching Stopped sets the event and
		/// lets Run finish.
		/// </summary>
		public void Stop()
		{
			try
			{
				ValidateStatus("Stop", ModuleStatus.Started);
				Status = ModuleStatus.Stopping;
				_entryPoint.OnStop();
				Status = ModuleStatus.Stopped;
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
				throw;
			}
		}

		#endregion

		#region IModuleService Members

		void IModuleService.Ping()
		{
		}

		void IModuleService.ModuleStatusChanged(string moduleName, bool isReady)
		{
			try
			{
				CDModuleContext.Current.OnModuleStatusChanged(moduleName, isReady);
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
				throw;
			}
		}

		IntPtr IModuleService.GetModuleWindow()
		{
			return WindowHandle;
		}

		#endregion

		/// <summary>
		/// Logs the file version and the last write time in round-trip "O" format. Each value falls
		/// back to "(unknown)" when the assembly location is null.
		/// </summary>
		private void LogAssemblyVersion(Type type)
		{
			FileVersionInfo versionInfo = null;
			DateTime? lastWriteTimeUtc = null;

			if (type.Assembly.Location != null)
			{
				versionInfo = FileVersionInfo.GetVersionInfo(type.Assembly.Location);
				lastWriteTimeUtc = File.GetLastWriteTimeUtc(type.Assembly.Location);
			}

			Log.AssemblyVersion(
				type.Assembly.GetName().Name,
				versionInfo?.FileVersion ?? "(unknown)",
				lastWriteTimeUtc?.ToString("O") ?? "(unknown)");
		}

		private void RegisterWithEnvironment()
		{
			try
			{
				// Registration happens only from None. Its success moves the status to Initialized,
				// which Start requires.
				ValidateStatus("RegisterWithEnvironment", ModuleStatus.None);

				_moduleServiceHost = new ModuleServiceHost(
					(IModuleService)this,
					EndpointId);

				_environmentClient = new EnvironmentServiceClient(InstanceId);

				var registration = new ModuleRegistration
				{
					Name = Name,
					EndpointId = EndpointId,
					Location = ModuleLocation,
					ModuleHostLogFile = ModuleHostLogFile,
					ModuleLogFile = ModuleLogFile,
					DebuggerAttached = Debugger.IsAttached
				};

				using (var process = Process.GetCurrentProcess())
				{
					registration.ProcessId = process.Id;
				}

				// DevelopmentMode selects the dynamic registration call. Either way, the status
				// becomes Initialized only if the call returns without throwing.
				if (DevelopmentMode)
					_environmentClient.RegisterModuleDynamic(registration);
				else
					_environmentClient.RegisterModule(registration);

				Status = ModuleStatus.Initialized;
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
				throw;
			}
		}

		private void InstantiateModule(string assemblyFileName)
		{
			Type moduleType = FindModuleType(assemblyFileName);

			Log.FoundModuleEntryPoint(Name, assemblyFileName, moduleType.FullName);

			try
			{
				_entryPoint = (CDModuleEntryPoint)Activator.CreateInstance(moduleType);
			}
			catch (Exception error)
			{
				throw new Exception("Failed to instantiate module entry point", error);
			}

			Log.ModuleEntryPointInstantiated(Name, moduleType.FullName);
		}

		/// <summary>
		/// Loads the module assembly and requires exactly one exported, non-abstract type
		/// assignable to CDModuleEntryPoint. Zero matches or several matches throw
		/// InvalidOperationException.
		/// </summary>
		[ReflectionPermission(SecurityAction.Assert, MemberAccess = true)]
		private static Type FindModuleType(string assemblyFileName)
		{
			var moduleTypes = Assembly.LoadFrom(assemblyFileName)
				.GetExportedTypes()
				.Where(IsModuleEntryPoint).ToArray();

			if (moduleTypes.Length == 0)
				throw new InvalidOperationException("No module entry point found in '" + assemblyFileName + "'. Module entry point must inherit from the 'CDModuleEntryPoint' class.");
			if (moduleTypes.Length > 1)
				throw new InvalidOperationException("Multiple module entry points found in '" + assemblyFileName + "'. There must be only a single non-abstract type derived from the 'CDModuleEntryPoint' class.");

			return moduleTypes[0];
		}

		private static bool IsModuleEntryPoint(Type type)
		{
			return !type.IsAbstract && typeof(CDModuleEntryPoint).IsAssignableFrom(type);
		}

		/// <summary>
		/// Assigning the current value again does nothing. Any other change is logged. Every change
		/// except Faulted is sent to the environment under the lock, which needs _environmentClient
		/// from registration. Stopped or Faulted releases Run.
		/// </summary>
		private ModuleStatus Status
		{
			get { return _status; }
			set
			{
				if (_status == value) return;
				_status = value;

				Log.StatusChanged(Name, value.ToString());

				if (value != ModuleStatus.Faulted)
				{
					lock (_syncRoot)
					{
						_environmentClient.UpdateModuleStatus(Name, value);
					}
				}

				if (value == ModuleStatus.Stopped || value == ModuleStatus.Faulted)
				{
					_stoppedEvent?.Set();
				}
			}
		}

		/// <summary>
		/// Merges faults so nesting stays one level deep. For errors A, B and C in turn, the stored
		/// values are A, then Aggregate(A, B), then Aggregate(A, B, C). Monitor locks are
		/// re-entrant, so the Status setter can take _syncRoot again inside this lock.
		/// </summary>
		private void AppendFaultReason([Localizable(false)] Exception reason)
		{
			Log.Faulted(Name, reason.ToString());

			lock (_syncRoot)
			{
				var aggregateFaultReason = _faultReason as AggregateException;
				if (aggregateFaultReason != null)
				{
					reason = new AggregateException(
						aggregateFaultReason.InnerExceptions.Concat(new[] { reason }));
				}
				else if (_faultReason != null)
				{
					reason = new AggregateException(_faultReason, reason);
				}

				_faultReason = reason;
				Status = ModuleStatus.Faulted;
			}
		}

		/// <summary>
		/// Thread entry point. The state is the Action given to Thread.Start, and any exception it
		/// throws is recorded as a fault instead of escaping the thread.
		/// </summary>
		private void ThreadWithErrorHandling(object state)
		{
			try
			{
				((Action)state)();
			}
			catch (Exception error)
			{
				AppendFaultReason(error);
			}
		}

		private void RunThreadWithErrorHandling(Action action)
		{
			new Thread(ThreadWithErrorHandling)
			{
				Name = GetType().Name + " " + Name
			}.Start(action);
		}

		private void OnUnhandledException(
			object sender,
			UnhandledExceptionEventArgs e)
		{
			AppendFaultReason((Exception)e.ExceptionObject);
		}

		#region Helpers

		private void ValidateStatus(
			string action,
			ModuleStatus requiredStatus)
		{
			if (Status != requiredStatus)
			{
				throw new InvalidOperationException(
					action + " can only be called when NodeStatus == " + requiredStatus + ".");
			}
		}

		/// <summary>
		/// Reads the log path and both verbosity levels from AppDomain data. It opens a rolling
		/// flat file under the logs path combined with the module name and stores the returned name
		/// in ModuleLogFile. Then it subscribes every event source listed in the domain data.
		/// </summary>
		private CDTraceListener CreateTraceListener()
		{
			var moduleLogsPath = AppDomainData.GetData<string>(AppDomainData.ModuleLogsPath);
			var consoleVerbosity = AppDomainData.GetData<EventLevel>(AppDomainData.EventLevelConsole);
			var flatFileVerbosity = AppDomainData.GetData<EventLevel>(AppDomainData.EventLevelFlatFile);
			var result = new CDTraceListener(consoleVerbosity, flatFileVerbosity);
			result.AddEventSource("Eldatix-CD-Tracing");
			result.AddEventSource(ModuleRuntimeEventSource.Log);
			ModuleLogFile = result.LogToRollingFlatFile(Path.Combine(moduleLogsPath, Name), null);
			foreach (var entry in AppDomainData.GetData<IEnumerable<string>>(AppDomainData.EventSources))
			{
				result.AddEventSource(entry);
			}
			return result;
		}

		#endregion

		private static ModuleRuntimeEventSource Log => ModuleRuntimeEventSource.Log;
	}
}
