/*
 * Drives one cabinet of drawers and compartments through a communication channel keyed by COM port
 * number. OnInitialize opens or reuses a channel from a static map shared by all adapter
 * instances, merges the drawer list with the storage module settings and starts a background poll.
 * PerformOperation and PickMany route to Unlock, Lock, Rescan or Cancel. Unlock runs staged steps
 * under the channel's lock: open the drawer, wait until it is fully opened, open the compartment,
 * then record the opened location. Each stage returns null to continue or a bool to stop. The poll
 * watches the recorded location every 500 ms and raises Locked or Cancelled once it closes, times
 * out or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Frames;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
	/// <summary>
	/// Adapter for the cabinet given by BoxNumber; several instances on the same COM port share one
	/// Communication object and lock on it.
	/// </summary>
	public class SignifiToolboxAdapter : AdapterBase
	{
		/// <summary>
		/// Seconds used by the drawer and compartment state waits, by the compartment open call and
		/// by the unlocked-location watch in CheckLockedState.
		/// </summary>
		private const int WaitTimeoutInSeconds = 60;
		/// <summary>
		/// Static and keyed by COM port number, so all adapter instances in the process reuse one
		/// channel per port; OnInitialize adds entries and this class never removes them.
		/// </summary>
		internal static readonly Dictionary<short, Communication> _comms = new Dictionary<short, Communication>();
		/// <summary>
		/// Known drawers, filled by discovery in RescanConfiguration or from storage module
		/// settings in UpdateConfiguration; lookups filter it by _cabinetId.
		/// </summary>
		private readonly List<DrawerInfo> _drawers = new List<DrawerInfo>();
		/// <summary>
		/// Lock object used while no channel is registered for _comPortNo.
		/// </summary>
		private readonly object _generalSync = new object();
		private short _cabinetId;
		/// <summary>
		/// -1 means this instance is bound to no channel; it is set before Open and reset to -1 if
		/// Open throws.
		/// </summary>
		private short _comPortNo = -1;
		/// <summary>
		/// Last location opened by Unlock; the background poll reads it under Sync, and Lock clears
		/// its CheckLocation flag.
		/// </summary>
		private ItemLocationInfoEx _locationInfo;
		/// <summary>
		/// Cancellation for the current unlock sequence; each Unlock replaces it, and Lock, Cancel
		/// and the next Unlock cancel it.
		/// </summary>
		private CancellationTokenSource _cts;
		/// <summary>
		/// Stops the background poll loop started by CheckMachineState.
		/// </summary>
		private CancellationTokenSource _pollCts;
		private SignifiToolbox _toolbox;

		/// <summary>
		/// Locking on the shared Communication object serializes device commands from every adapter
		/// instance on the same port, not just from this one.
		/// </summary>
		private object Sync =>
			_comms.ContainsKey(_comPortNo)
				? _comms[_comPortNo]
				: _generalSync;

		/// <summary>
		/// Identifier reported by the controller; null while this instance has no registered port,
		/// which OnInitialize treats as a failed initialization.
		/// </summary>
		private string UID =>
			_comms.ContainsKey(_comPortNo)
				? _comms[_comPortNo].CustomIdentifier
				: null;

		protected override bool OnInitialize(InitializeSettings settings)
		{
			base.OnInitialize(settings);

			// The toolbox object is created once and kept across re-initializations.
			if (_toolbox == null)
			{
				_toolbox = new SignifiToolbox
				{
					LogMessage = LogToolboxMessage
				};
			}
			_cabinetId = settings.BoxNumber;

			// Only the first adapter on a port creates the channel; later adapters reuse it.
			if (!_comms.ContainsKey(settings.ComPortNo))
				_comms[settings.ComPortNo] = new SignifiCommunication(settings.ComPortNo);

			// Open is skipped when this instance is already bound to this port and the channel
			// holds an identifier, so re-initialization does not reopen the toolbox.
			if (!IsToolboxInitialized(settings))
			{
				// _comPortNo must be set before taking the lock, because Sync resolves the lock
				// object from it.
				_comPortNo = settings.ComPortNo;
				lock (Sync)
				{
					try
					{
						_toolbox.Open(_comms[_comPortNo]);
					}
					catch
					{
						// Unbinding keeps IsToolboxInitialized false, so the next initialization
						// tries Open again.
						_comPortNo = -1;
						throw;
					}
					LogToolboxVersion();
				}
			}

			// An empty identifier after Open makes the method return false without loading
			// configuration or starting the poll.
			if (string.IsNullOrEmpty(UID))
			{
				VendingMachinesEventSource.Log.Info($"{GetName()} communicagion channel established but toolbox controller did not respond properly on initialization command (ToolboxId not set).");
				return false;
			}

			UpdateConfiguration(settings.StorageModules);

			// Starts or restarts the background location poll, which runs until the next
			// initialization or until Dispose.
			CheckMachineState();
			VendingMachinesEventSource.Log.Info($"{GetName()} was initialized (toolboxId={UID}, cabinetId={_cabinetId})");
			return true;
		}

		public override bool IsInitialized(InitializeSettings request)
		{
			// Reports initialized only if this instance is bound to the requested port with an
			// identifier and the base checks also pass.
			if (!IsToolboxInitialized(request))
				return false;

			return base.IsInitialized(request);
		}

		private bool IsToolboxInitialized(InitializeSettings request)
		{
			// All three conditions must hold. Example: a second adapter on a port that another
			// instance already opened finds the channel and its identifier, but its own _comPortNo
			// is still -1. This returns false, so that adapter opens its own toolbox on the shared
			// channel.
			return _comms.ContainsKey(request.ComPortNo) &&
				_comPortNo == request.ComPortNo &&
				!string.IsNullOrEmpty(_comms[request.ComPortNo].CustomIdentifier);
		}

		private void ValidatePickLocations(PickOperationSettings operationSettings)
		{
			base.ValidatePickLocations(operationSettings, true, false, GetName());
		}

		public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
		{
			ValidatePickLocations(operationSettings);

			EventParams eventParams = null;
			// Only single-location operations build event parameters, taken from the first pick
			// location; for other operations eventParams stays null.
			if (operationType == OperationType.OpenSingle || operationType == OperationType.Close || operationType == OperationType.Cancel)
			{
				var pickLocation = operationSettings.PickLocations.First();
				eventParams = new EventParams
				{
					Location = pickLocation.Location,
					LocationId = pickLocation.LocationId,
					HardwareAddress = pickLocation.HardwareAddress,
					Quantity = pickLocation.Quantity,
					ItemId = pickLocation.ItemId,
					LocationRule = pickLocation.LocationRule,
					TransactionId = operationSettings.TransactionId
				};
			}

			switch (operationType)
			{
				case OperationType.Rescan:
					return RescanConfiguration();

				case OperationType.OpenSingle:
					// A reason of "show", in any letter case, marks a show-location unlock;
					// standard events are then suppressed by FireEvent while custom prompts still
					// go out.
					return Unlock(eventParams, isShowLocation: operationSettings.Reason?.ToLower() == "show");

				case OperationType.Close:
					// Closed is raised here with the request's location data, not from inside
					// Lock.
					var res = Lock(eventParams);
					if (res)
						FireEvent(EventType.Closed, new EventParams
						{
							Location = eventParams.Location,
							LocationId = eventParams.LocationId,
							ItemId = eventParams.ItemId,
							LocationRule = eventParams.LocationRule,
							HardwareAddress = eventParams.HardwareAddress,
							TransactionId = eventParams.TransactionId
						});
					return res;

				case OperationType.Cancel:
					return ProcessCancelOperation(eventParams);

				// Multi-location opening is rejected; PickMany opens only the first location.
				case OperationType.OpenMultiple:
				case OperationType.OpenAll:
					throw new Exception($"{GetName()}: Invalid operation - {operationType}");

				case OperationType.TestAlivness:
					return OnFinish();

				default:
					throw new ArgumentNullException(GetName() + ": Invalid argument operationType");
			}
		}

		/// <summary>
		/// Stays false until some unlock has created a source; it is checked between wait stages so
		/// a cancel interrupts the sequence.
		/// </summary>
		private bool IsCancelRequested => _cts?.IsCancellationRequested ?? false;

		/// <summary>
		/// Handled as a single unlock of the first pick location, never as a show-location request.
		/// </summary>
		public override bool PickMany(PickOperationSettings operationSettings)
		{
			ValidatePickLocations(operationSettings);
			var pickLocation = operationSettings.PickLocations.First();
			var eventParams = new EventParams
			{
				Location = pickLocation.Location,
				LocationId = pickLocation.LocationId,
				HardwareAddress = pickLocation.HardwareAddress,
				Quantity = pickLocation.Quantity,
				ItemId = pickLocation.ItemId,
				LocationRule = pickLocation.LocationRule,
				TransactionId = operationSettings.TransactionId
			};
			return Unlock(eventParams, isShowLocation: false);
		}

		/// <summary>
		/// Discovery replaces the drawer list under the channel lock; success also requires at
		/// least one drawer, which SaveDrawersConfiguration checks.
		/// </summary>
		private bool RescanConfiguration()
		{
			try
			{
				lock (Sync)
				{
					_drawers.Clear();
					_drawers.AddRange(_toolbox.DiscoverDrawers(_cabinetId));
					VendingMachinesEventSource.Log.Info($"{GetName()}: Modules discovery finished");

					LogDrawerVersions();
					var fileName = string.Empty;
					// When nothing is discovered, execution falls through to the rescan error
					// token and returns false, leaving _drawers empty.
					if (SaveDrawersConfiguration(ref fileName))
					{
						// The saved JSON file path reaches the host through Location.
						FireEvent(EventType.DataFieldCreated, new EventParams { Location = fileName });
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				VendingMachinesEventSource.Log.Failure($"{GetName()}: Modules discovery has failed: {ex}");
			}
			// Reached both after an exception and after an empty discovery.
			ErrorToken = "RescanConfigutationError";
			return false;
		}

		private bool SaveDrawersConfiguration(ref string fileName)
		{
			// The name combines the toolbox id with a timestamp down to hundredths of a second,
			// inside the temp folder; any existing file with that name is deleted first.
			fileName = Path.Combine(Path.GetTempPath(), $"SignifiToolbox_{UID}_{DateTime.Now:yyMMddHHmmssff}.json");
			if (File.Exists(fileName))
				File.Delete(fileName);

			// fileName is already set even when nothing is written, but the caller ignores it
			// because false is returned.
			if (_drawers.Count == 0)
				return false;

			// Wrapping the list in an anonymous object gives the JSON a single property named
			// _drawers that holds the list.
			var json = JsonConvert.SerializeObject(new { _drawers });
			LogToolboxMessage($"ToolboxId={UID}: Saving Signifi Toolbox discovery configuration '{json}'", false);
			File.WriteAllText(fileName, json);

			return true;
		}

		/// <summary>
		/// Merges the drawer list with this cabinet's configured modules: absent positions are
		/// added as undiscovered drawers, and this cabinet's drawers with unconfigured positions
		/// are removed. Null or empty input leaves the list untouched.
		/// </summary>
		private void UpdateConfiguration(StorageModuleInfo[] storageModules)
		{
			if ((storageModules?.Any() ?? false) == false)
				return;

			var positions = new List<short>();
			foreach (var storageModule in storageModules)
			{
				// Module Id must convert to a short; Convert.ToInt16 throws on non-numeric or
				// out-of-range text.
				var position = Convert.ToInt16(storageModule.Id);
				positions.Add(position);

				// Existing entries, discovered or not, are kept unchanged; only absent positions
				// are added.
				if (_drawers.Find(x => x.CabinetId == _cabinetId && x.Position == position) == null)
				{
					// Controlled modules get zero compartments and a 1x1 grid; others get
					// LocationsCount compartments and a 0x0 grid. For example, a controlled module
					// with Id "2" becomes Position 2, TotalCompartments 0, Rows 1, Columns 1.
					_drawers.Add(new DrawerInfo
					{
						IsDiscovered = false,
						CabinetId = _cabinetId,
						Position = position,
						TotalCompartments = storageModule.IsControlled ? (short)0 : (short)storageModule.LocationsCount,
						Rows = (short)(storageModule.IsControlled ? 1 : 0),
						Columns = (short)(storageModule.IsControlled ? 1 : 0)
					});
				}
			}

			// ToArray takes a snapshot, so removing from _drawers does not disturb the loop;
			// drawers of other cabinets are left alone.
			var toRemove = _drawers.Where(x => x.CabinetId == _cabinetId).ToArray();
			foreach (var drawer in toRemove)
			{
				if (!positions.Contains(drawer.Position))
					_drawers.Remove(drawer);
			}

			// The list edits above run before the lock is taken; only the firmware queries, which
			// talk to the device, run under it.
			lock (Sync)
			{
				LogDrawerVersions();
			}
		}

		/// <summary>
		/// Runs the unlock stages in order under the channel lock. A stage that returns a value
		/// ends the unlock with that value; if the last stage returns null, the method returns
		/// true.
		/// </summary>
		private bool Unlock(EventParams eventParams, bool isShowLocation)
		{
			// With no drawers known for this cabinet, the unlock fails before any cancellation or
			// device call and raises an error custom event.
			if (_drawers.Any(x => x.CabinetId == _cabinetId) == false)
			{
				VendingMachinesEventSource.Log.Failure($"{GetName()}: unlock failed - no discovery result is available");
				FireCustomErrorEvent(eventParams, "OperationFailedDiscoveryInProcess");
				return false;
			}

			// Cancels any earlier sequence still waiting, so its wait loops return and release the
			// lock this call is about to take.
			CancelPickMany(eventParams);
			lock (Sync)
			{
				try
				{
					// The previous source was cancelled just above; a fresh one scopes this
					// sequence.
					_cts?.Dispose();
					_cts = new CancellationTokenSource();

					// A malformed location throws an ArgumentException, which the general catch
					// below logs and rethrows.
					var toolboxLocation = ParseAndValidateLocation(eventParams.Location);

					var res = UnlockOperationOpenDrawer(eventParams, isShowLocation, toolboxLocation, out var drawerStatus);
					if (res.HasValue)
						return res.Value;

					var compartmentStatus = CompartmentLatchState.Unknown;
					// For drawers with uncontrolled locations, the full-open wait and the
					// compartment stage are skipped. Any drawer state other than Unknown or Closed
					// counts as the location being open.
					if (toolboxLocation.UncontrolledLocationsDrawer)
					{
						if (drawerStatus == DrawerLatchState.Unknown || drawerStatus == DrawerLatchState.Closed)
						{
							LogToolboxMessage($"Open drawer failed. Reported status was: {drawerStatus}", false);
							ErrorToken = "OpenDrawerFailed";
							return false;
						}
						else
							compartmentStatus = CompartmentLatchState.Opened;
					}
					else
					{
						// drawerStatus is passed by ref so the wait stage can store the last
						// polled state in it.
						res = UnlockOperationWaitForFullyOpenedDrawer(eventParams, isShowLocation, toolboxLocation, ref drawerStatus);
						if (res.HasValue)
							return res.Value;

						res = UnlockOperationOpenCompartment(eventParams, isShowLocation, toolboxLocation, out compartmentStatus);
						if (res.HasValue)
							return res.Value;
					}

					res = UnlockOperationValidateOpenedCompartment(eventParams, isShowLocation, toolboxLocation, compartmentStatus);
					if (res.HasValue)
						return res.Value;
				}
				catch (OperationCanceledException)
				{ }

				catch (AggregateException ae) when (ae.InnerException is ReportException re)
				{
					// Device failure reports wrapped in an AggregateException become configuration
					// or state error tokens with a description; any other report is logged and
					// rethrown.
					if (re.Report is FailReportCompartmentPositionNotInstalled positionNotInstalled)
					{
						VendingMachinesEventSource.Log.Info($"{GetName()}: {re.Message}");
						ErrorToken = "IncorrectMachineConfiguration";
						ErrorDescription = $"{GetName()} location {positionNotInstalled.Row}{positionNotInstalled.Column} does not exist in cabinet {_cabinetId} and drawer {positionNotInstalled.Address}. Device response: '{re.Message}'";
						return false;
					}
					else if (re.Report is FailReportDrawerNotInstalled drawerNotInstalled)
					{
						VendingMachinesEventSource.Log.Info($"{GetName()}: {re.Message}");
						ErrorToken = "IncorrectMachineConfiguration";
						ErrorDescription = $"{GetName()} drawer {drawerNotInstalled.Address} does not exist in cabinet {_cabinetId}. Device response: '{re.Message}'";
						return false;
					}
					else if (re.Report is FailReportAddress failAddress && failAddress.Frame.Id == "FRdk")
					{
						// Only an address failure whose frame id equals the literal above maps to
						// IncorrectMachineState; other address failures reach the rethrow branch.
						VendingMachinesEventSource.Log.Info($"{GetName()}: {re.Message}");
						ErrorToken = "IncorrectMachineState";
						// The drawer address is supplied for the placeholder in the host's error
						// message.
						ErrorData = new Dictionary<string, string>
						{
							["DRAWER_NUMBER_PLACEHOLDER"] = failAddress.Address.ToString()
						};
						ErrorDescription = $"{GetName()} drawer {failAddress.Address} state is unknown in cabinet {_cabinetId}. Device response: '{re.Message}'";
						return false;
					}
					else
					{
						VendingMachinesEventSource.Log.Failure($"{GetName()} failure: {ae}");
						throw;
					}
				}
				catch (Exception ex)
				{
					VendingMachinesEventSource.Log.Failure($"{GetName()} failure: {ex}");
					throw;
				}

				// Also reached after an OperationCanceledException, so a cancelled unlock still
				// reports true.
				return true;
			}
		}

		/// <summary>
		/// Stage 1 opens the drawer. It returns null to continue with drawerStatus set, true after
		/// a timeout, cancel or retry that ended the unlock, and false when the controller reports
		/// an open failure.
		/// </summary>
		private bool? UnlockOperationOpenDrawer(EventParams eventParams, bool isShowLocation, ToolboxLocationInfo toolboxLocation, out DrawerLatchState drawerStatus)
		{
			// 1. Unlock drawer
			drawerStatus = DrawerLatchState.Unknown;
			try
			{
				drawerStatus = CheckedDrawerOpen(toolboxLocation.Address);
			}
			catch (AggregateException ae) when (ae.InnerException is ReportException re && (re.Report is WarningReportDrawerOpened || re.Report is WarningReportCompartmentOpened))
			{
				// The cast reads the cabinet and address carried by the warning.
				var warn = re.Report as WarningReportAddress;
				// A warning about another cabinet falls through, and the stage continues with
				// drawerStatus still Unknown.
				if (warn.CabinetId == _cabinetId)
				{
					// Another drawer of this cabinet is open, so the user is asked to close it and
					// the open is retried recursively once that drawer reads Closed.
					if (warn.Address != toolboxLocation.Address)
					{
						// This check returns true only when waiting for a previously opened
						// compartment in the target drawer timed out or was cancelled.
						if (CheckPreviouslyOpenedCompartmentInDrawer(eventParams, toolboxLocation, isShowLocation))
							return true;

						FireCustomEvent(eventParams, ResourceTokens.CloseDrawerToContinue, severity: CustomVendingMessageSeverity.Information);
						try
						{
							// No exception filter is passed, so any polling error propagates.
							CheckAndWaitForDrawerState(warn.Address, DrawerLatchState.Closed, WaitTimeoutInSeconds);
						}
						catch (TimeoutException)
						{
							LogToolboxMessage($"Waiting for closing drawer address {warn.Address} timed out.", false);
							FireEvent(EventType.Cancelled, eventParams, isShowLocation);
							return true;
						}

						if (IsCancelRequested)
						{
							FireNextEvent();
							return true;
						}

						// A null token clears the close-drawer prompt before retrying.
						FireCustomEvent(eventParams, null);
						// The retry recurses again if yet another drawer is reported open.
						var res = UnlockOperationOpenDrawer(eventParams, isShowLocation, toolboxLocation, out drawerStatus);
						if (res.HasValue)
							return res.Value;
					}
					else
						drawerStatus = CheckedDrawerState(toolboxLocation.Address);
				}
			}
			catch (AggregateException ae) when (ae.InnerException is ReportException re && (re.Report is WarningReportDrawerOpenRetry || re.Report is WarningReportDrawerOpenRetriesLimitReached || re.Report is FailReportDrawerOpen))
			{
				// Retry and retries-limit warnings are handled like the hard open failure.
				LogToolboxMessage($"Open drawer failed: {ae}", false);
				ErrorToken = "OpenDrawerFailed";
				return false;
			}
			catch (AggregateException ae) when (ae.InnerException is ReportException re && re.Report is WarningReport)
			{
				// Any other warning is logged, and the stage continues with drawerStatus Unknown.
				LogToolboxMessage($"Warning response registered but ommited: {ae}", false);
			}
			return null;
		}

		/// <summary>
		/// Stage 2 prompts the user to open the drawer unless it is already fully opened, then
		/// polls until it reads FullyOpened. A Closed reading after the first second also ends the
		/// wait; this stage treats that as not fully opened and raises Cancelled.
		/// </summary>
		private bool? UnlockOperationWaitForFullyOpenedDrawer(EventParams eventParams, bool isShowLocation, ToolboxLocationInfo toolboxLocation, ref DrawerLatchState drawerStatus)
		{
			// 2. Wait until fully opened
			bool isFullyOpen;
			if (drawerStatus != DrawerLatchState.FullyOpened)
				FireCustomEvent(eventParams, ResourceTokens.OpenDrawerWithNumber, data: new[] { new Tuple<string, string>("NUMBER", $"{toolboxLocation.Address}") });

			try
			{
				// The wait returns early with the last read state when a cancel is requested.
				drawerStatus = CheckAndWaitForDrawerState(toolboxLocation.Address, DrawerLatchState.FullyOpened, WaitTimeoutInSeconds);
			}
			catch (TimeoutException)
			{
				LogToolboxMessage($"Waiting for fully opened drawer address {toolboxLocation.Address} timed out.", false);
				FireEvent(EventType.Cancelled, eventParams, isShowLocation);
				return true;
			}

			isFullyOpen = drawerStatus == DrawerLatchState.FullyOpened;

			// A cancelled sequence ends through FireNextEvent and returns true; this is checked
			// both before and after the prompt is cleared.
			if (IsCancelRequested)
			{
				FireNextEvent();
				return true;
			}

			if (isFullyOpen)
				FireCustomEvent(eventParams, null);
			else
			{
				if (!IsCancelRequested)
					VendingMachinesEventSource.Log.Info($"{GetName()}: drawer '{_cabinetId}:{toolboxLocation.Address}' was not fully opened (operation timed out or drawer closed), drawer status is {drawerStatus}");
				FireEvent(EventType.Cancelled, eventParams, isShowLocation);
				return true;
			}

			if (IsCancelRequested)
			{
				FireNextEvent();
				return true;
			}
			return null;
		}

		/// <summary>
		/// Stage 3 first waits for any previously opened compartment in the same drawer to close,
		/// then asks the controller to open the target compartment.
		/// </summary>
		private bool? UnlockOperationOpenCompartment(EventParams eventParams, bool isShowLocation, ToolboxLocationInfo toolboxLocation, out CompartmentLatchState compartmentStatus)
		{
			// 3. Unlock compartment
			compartmentStatus = CompartmentLatchState.Unknown;
			if (CheckPreviouslyOpenedCompartmentInDrawer(eventParams, toolboxLocation, isShowLocation))
				return true;

			try
			{
				// A TimeoutException from the open ends the unlock as Cancelled with result true.
				compartmentStatus = CheckedCompartmentOpen(eventParams, toolboxLocation, WaitTimeoutInSeconds);
			}
			catch (TimeoutException)
			{
				LogToolboxMessage($"Waiting for opening compartment (or closing previous compartment) in drawer address {toolboxLocation.Address} timed out.", false);
				FireEvent(EventType.Cancelled, eventParams, isShowLocation);
				return true;
			}

			if (IsCancelRequested)
			{
				FireNextEvent();
				return true;
			}
			return null;
		}

		/// <summary>
		/// Stage 4: Opened or AlreadyUnlocked records the location and raises Unlocked, then
		/// Opened. A new ItemLocationInfoEx starts with CheckLocation true, so the poll begins
		/// watching it. Any other state fails with CompartmentOpenError.
		/// </summary>
		private bool? UnlockOperationValidateOpenedCompartment(EventParams eventParams, bool isShowLocation, ToolboxLocationInfo toolboxLocation, CompartmentLatchState compartmentStatus)
		{
			// 4. Check compartment status
			if (compartmentStatus == CompartmentLatchState.Opened || compartmentStatus == CompartmentLatchState.AlreadyUnlocked)
				_locationInfo = new ItemLocationInfoEx
				{
					HardwareAddress = eventParams.HardwareAddress,
					Location = eventParams.Location,
					LocationId = eventParams.LocationId,
					ItemId = eventParams.ItemId,
					LocationRule = eventParams.LocationRule,
					UnlockedTime = DateTimeOffset.UtcNow,
					IsShowLocation = isShowLocation
				};
			else
			{
				if (!IsCancelRequested)
					VendingMachinesEventSource.Log.Failure($"{GetName()}: compartment '{toolboxLocation.Row}{toolboxLocation.Column}' was not opened within timeout, compartmet status is {compartmentStatus}");
				ErrorToken = "CompartmentOpenError";
				return false;
			}

			FireEvent(EventType.Unlocked, eventParams, isShowLocation);
			FireEvent(EventType.Opened, eventParams, isShowLocation);
			return null;
		}

		/// <summary>
		/// Stops any running unlock. If the request matches the recorded location by hardware
		/// address and location, it also stops the poll from watching it. No device command is
		/// sent.
		/// </summary>
		private bool Lock(EventParams eventParams)
		{
			CancelPickMany(eventParams);
			lock (Sync)
			{
				if (_locationInfo != null &&
					_locationInfo.HardwareAddress == eventParams.HardwareAddress &&
					_locationInfo.Location == eventParams.Location)
				{
					_locationInfo.CheckLocation = false;
					VendingMachinesEventSource.Log.LocationLocked(GetName(), _locationInfo.HardwareAddress, _locationInfo.HardwareAddress);
				}
				return true;
			}
		}

		/// <summary>
		/// Returns true only when this check ended the unlock itself, by timeout or cancel while
		/// waiting. It returns false when no location is recorded, the recorded location is in
		/// another drawer or is the same compartment, or the old compartment is not open.
		/// </summary>
		private bool CheckPreviouslyOpenedCompartmentInDrawer(EventParams eventParams, ToolboxLocationInfo locationToOpen, bool isShowLocation)
		{
			// Check if there's an opened state, keep checking until it exceeds timeout
			if (_locationInfo != null)
			{
				try
				{
					// A recorded location that no longer parses throws an ArgumentException, which
					// is not caught here.
					var lastOpenedCompartmentLocation = ParseAndValidateLocation(_locationInfo.Location);
					if (locationToOpen.Address == lastOpenedCompartmentLocation.Address)
					{
						if (locationToOpen.Row != lastOpenedCompartmentLocation.Row || locationToOpen.Column != lastOpenedCompartmentLocation.Column)
						{
							// Only the earlier compartment's state is read here; the target
							// compartment is not touched yet.
							var compStatusBeforeOpen = CheckedCompartmentState(lastOpenedCompartmentLocation);

							if (compStatusBeforeOpen == CompartmentLatchState.Opened || compStatusBeforeOpen == CompartmentLatchState.AlreadyUnlocked)
							{
								FireCustomEvent(eventParams, ResourceTokens.CloseCompartmentToContinue, severity: CustomVendingMessageSeverity.Information);
								try
								{
									CheckAndWaitForCompartmentState(lastOpenedCompartmentLocation, CompartmentLatchState.Closed, WaitTimeoutInSeconds);
								}
								catch (TimeoutException)
								{
									LogToolboxMessage($"Waiting for closing compartment (previously left opened compartment) in drawer address {lastOpenedCompartmentLocation.Address} timed out.", false);
									FireEvent(EventType.Cancelled, eventParams, isShowLocation);
									return true;
								}

								if (IsCancelRequested)
								{
									FireNextEvent();
									return true;
								}

								FireCustomEvent(eventParams, null); // Remove notification as operation will show compartment status
							}
						}
					}
				}
				catch (AggregateException ae) when (ae.InnerException is ReportException re)
				{
					// Missing-position or out-of-range reports for the old compartment are
					// ignored, so the unlock goes on.
					if (re.Report is FailReportCompartmentPositionNotInstalled || re.Report is FailReportCompartmentPositionOutOfRange)
					{ }
					else
						throw;
				}
				catch (SignifiToolboxException)
				{ }
			}
			return false;
		}

		/// <summary>
		/// Reads the drawer state repeatedly, with no delay between reads, until it equals
		/// expectedState or reads Closed after more than one second. Returns the last state on
		/// cancel and throws TimeoutException after timeoutSecs. Example: waiting for FullyOpened,
		/// a Closed read at 0.5 s is ignored, but one at 1.5 s is returned.
		/// </summary>
		private DrawerLatchState CheckAndWaitForDrawerState(short address, DrawerLatchState expectedState, int timeoutSecs, Func<Exception, bool> exceptionFilter = null)
		{
			CheckDrawerAvailability(_drawers, _cabinetId, address);
			var state = DrawerLatchState.Unknown;
			var openableStatesStartTime = DateTime.Now.AddSeconds(1);
			var endTime = DateTime.Now.AddSeconds(timeoutSecs);
			while (DateTime.Now < endTime)
			{
				try
				{
					state = _toolbox.DrawerState(_cabinetId, address);
					if (state == expectedState || (DateTime.Now > openableStatesStartTime && state == DrawerLatchState.Closed))
						return state;
				}
				catch (Exception ex)
				{
					// The optional filter picks which exceptions are swallowed so polling
					// continues; without it every exception propagates.
					if (exceptionFilter == null || !exceptionFilter(ex))
						throw;
				}

				if (IsCancelRequested)
					return state;
			}

			if (!IsCancelRequested)
				throw new TimeoutException("Maximum wait time exceeded");
			else
				return state;
		}

		private DrawerLatchState CheckedDrawerOpen(short address)
		{
			CheckDrawerAvailability(_drawers, _cabinetId, address);
			return _toolbox.OpenDrawer(_cabinetId, address);
		}

		private DrawerLatchState CheckedDrawerState(short address)
		{
			CheckDrawerAvailability(_drawers, _cabinetId, address);
			return _toolbox.DrawerState(_cabinetId, address);
		}

		/// <summary>
		/// Throws SignifiToolboxException when the list is empty and DrawerNotFoundException when
		/// no drawer matches both cabinet and position.
		/// </summary>
		internal static DrawerInfo CheckDrawerAvailability(List<DrawerInfo> drawers, short cabinetId, short address)
		{
			if (drawers.Count == 0)
				throw new SignifiToolboxException("No drawers available.");

			var drawerInfo = drawers.FirstOrDefault(x => x.CabinetId == cabinetId && x.Position == address);
			if (drawerInfo == null)
				throw new DrawerNotFoundException($"No drawer at position {cabinetId}:{address}.");

			return drawerInfo;
		}

		/// <summary>
		/// One read before the loop returns at once if the state already matches. Then it polls
		/// with no delay until a match, a cancel or the timeout; a cancel returns without any value
		/// or exception.
		/// </summary>
		private void CheckAndWaitForCompartmentState(ToolboxLocationInfo locationInfo, CompartmentLatchState expected, int timeoutSecs)
		{
			CheckCompartmentAvailability(_drawers, _cabinetId, locationInfo);

			if (_toolbox.CompartmentState(_cabinetId, locationInfo.Address, locationInfo.Row, locationInfo.Column) == expected)
				return;

			var endTime = DateTime.Now.AddSeconds(timeoutSecs);
			while (DateTime.Now < endTime)
			{
				if (_toolbox.CompartmentState(_cabinetId, locationInfo.Address, locationInfo.Row, locationInfo.Column) == expected)
					return;

				if (IsCancelRequested)
					return;
			}

			if (!IsCancelRequested)
				throw new TimeoutException("Maximum wait time exceeded");
		}

		/// <summary>
		/// Opens a compartment, passing a callback that inspects controller responses. The first
		/// matching cabinet report is kept in reportCabinet: compartment already opened, open in
		/// progress, or waiting for the drawer to open fully, each raising a prompt. After that,
		/// the callback returns true on a Closed latch report for that report's address.
		/// </summary>
		private CompartmentLatchState CheckedCompartmentOpen(EventParams eventParams, ToolboxLocationInfo locationInfo, int timeoutSecs)
		{
			CheckCompartmentAvailability(_drawers, _cabinetId, locationInfo);

			IAddressReport reportCabinet = null;
			CompartmentLatchState state;
			try
			{
				state = _toolbox.OpenCompartment(_cabinetId, locationInfo.Address, locationInfo.Row, locationInfo.Column, TimeSpan.FromSeconds(timeoutSecs),
				responses =>
				{
					// Once a report is kept, later callbacks skip straight to the latch-state
					// check.
					if (reportCabinet == null)
					{
						reportCabinet = responses.LastCabinetReport<WarningReportCompartmentOpened>(_cabinetId);

						if (reportCabinet != null)
						{
							FireCustomEvent(eventParams, ResourceTokens.CloseCompartmentToContinue, severity: CustomVendingMessageSeverity.Information);
							return false;
						}

						reportCabinet = responses.LastCabinetReport<FailReportCompartmentOpenInProgress>(_cabinetId);

						if (reportCabinet is FailReportCompartmentOpenInProgress failReportCabinet)
						{
							FireCustomEvent(eventParams, ResourceTokens.OpenDrawerWithNumber, severity: CustomVendingMessageSeverity.Information,
								data: new[] { new Tuple<string, string>("NUMBER", $"{failReportCabinet.Address}") });
							return false;
						}

						reportCabinet = responses.LastCabinetReport<InfoReportCompartmentWaitDrawerFullyOpen>(_cabinetId);

						if (reportCabinet is InfoReportCompartmentWaitDrawerFullyOpen infoReportCabinet)
						{
							FireCustomEvent(eventParams, ResourceTokens.OpenDrawerWithNumber, severity: CustomVendingMessageSeverity.Information,
								data: new[] { new Tuple<string, string>("NUMBER", $"{infoReportCabinet.Address}") });
							return false;
						}
					}

					if (reportCabinet != null)
					{
						var infoReport = responses.LastInfoReport<InfoReportCompartmentLatchState>(_cabinetId, reportCabinet.Address);
						if (infoReport != null && infoReport.State == CompartmentLatchState.Closed)
							return true;
					}

					// Failure reports are raised from the callback only for address reports whose
					// frame id starts with the checked prefix.
					responses.ThrowOnFailure(r => r is FailReportAddress fr && fr.Frame.Id.StartsWith("FRc"));
					return false;
				},
				_cts.Token);
			}
			catch (OperationCanceledException)
			{
				// Cancellation maps to Unknown; the caller then sees IsCancelRequested and ends
				// the sequence.
				return CompartmentLatchState.Unknown;
			}

			// A shown prompt is cleared. If the compartment was reported already opened, the whole
			// open is retried, repeating while the controller keeps sending that warning.
			if (reportCabinet != null)
			{
				FireCustomEvent(eventParams, null);

				if (reportCabinet is WarningReportCompartmentOpened)
					return CheckedCompartmentOpen(eventParams, locationInfo, timeoutSecs);
			}

			return state;
		}

		private CompartmentLatchState CheckedCompartmentState(ToolboxLocationInfo locationInfo)
		{
			CheckCompartmentAvailability(_drawers, _cabinetId, locationInfo);

			return _toolbox.CompartmentState(_cabinetId, locationInfo.Address, locationInfo.Row, locationInfo.Column);
		}

		/// <summary>
		/// For discovered drawers, the column must appear in the set for its row, A to H.
		/// Undiscovered drawers skip this check and pass once the drawer exists.
		/// </summary>
		internal static DrawerInfo CheckCompartmentAvailability(List<DrawerInfo> drawers, short cabinetId, ToolboxLocationInfo locationInfo)
		{
			var drawerInfo = CheckDrawerAvailability(drawers, cabinetId, locationInfo.Address);
			if (drawerInfo.IsDiscovered)
			{
				var compartmentFoundInTheUnit = locationInfo.Row switch
				{
					'A' => drawerInfo.A.Contains(locationInfo.Column),
					'B' => drawerInfo.B.Contains(locationInfo.Column),
					'C' => drawerInfo.C.Contains(locationInfo.Column),
					'D' => drawerInfo.D.Contains(locationInfo.Column),
					'E' => drawerInfo.E.Contains(locationInfo.Column),
					'F' => drawerInfo.F.Contains(locationInfo.Column),
					'G' => drawerInfo.G.Contains(locationInfo.Column),
					'H' => drawerInfo.H.Contains(locationInfo.Column),
					_ => throw new SignifiToolboxException($"Unknown Row {locationInfo.Row}."),
				};

				if (!compartmentFoundInTheUnit)
					throw new CompartmentNotFoundException($"No compartment found at position {locationInfo.Row}{locationInfo.Column}.");
			}
			return drawerInfo;
		}

		/// <summary>
		/// Records a Cancelled event through the base AddEvent, then cancels any running unlock.
		/// </summary>
		private bool ProcessCancelOperation(EventParams eventParams)
		{
			AddEvent(EventType.Cancelled, eventParams);
			return CancelPickMany(eventParams);
		}

		private bool CancelPickMany(EventParams eventParams)
		{
			_cts?.Cancel();
			return true;
		}

		private void CheckMachineState()
		{
			// Runs until the adapter is initialized again or disposed. Each 500 ms check takes Sync,
			// so it waits while an unlock holds the lock.
			_pollCts?.Cancel();
			// Cancelling the old source before creating a new one makes an earlier loop exit at
			// its next check.
			_pollCts = new CancellationTokenSource();
			// The token is captured so the loop keeps watching its own source even after _pollCts
			// is replaced.
			var pollToken = _pollCts.Token;
			Task.Run(async () =>
			{
				while (!pollToken.IsCancellationRequested)
				{
					lock (Sync)
					{
						// _locationInfo is read inside the lock, so it cannot be replaced by
						// Unlock or Lock partway through a check.
						CheckLockedState(_locationInfo);
					}

					await Task.Delay(500);
				}
			});
		}

		/// <summary>
		/// Raises one final event for a watched location when the latch reads Closed, the unlock
		/// age exceeds the wait limit, or a cancel is requested. CheckLocation is cleared first so
		/// later checks stop. A cancel gives Cancelled; otherwise Locked.
		/// </summary>
		private void CheckLockedState(ItemLocationInfoEx locationInfo)
		{
			if (locationInfo?.CheckLocation != true)
				return;

			var toolboxLocation = ParseAndValidateLocation(locationInfo.Location);
			var status = CheckCurrentCompartmentStatus();
			var isTimedOut = locationInfo.IsUnlockedTimeout(WaitTimeoutInSeconds);

			if (isTimedOut)
				LogToolboxMessage($"Checking compartment {toolboxLocation.Row}{toolboxLocation.Column} in drawer {_cabinetId}:{toolboxLocation.Address} timed out. Sending closed/locked event.", false);
			if (status == CompartmentLatchState.Closed || isTimedOut || IsCancelRequested)
			{
				locationInfo.CheckLocation = false;
				var eventParams = new EventParams
				{
					Location = locationInfo.Location,
					LocationId = locationInfo.LocationId,
					ItemId = locationInfo.ItemId,
					LocationRule = locationInfo.LocationRule,
					HardwareAddress = locationInfo.HardwareAddress
				};
				FireEvent(IsCancelRequested ? EventType.Cancelled : EventType.Locked, eventParams, locationInfo.IsShowLocation);
			}

			CompartmentLatchState CheckCurrentCompartmentStatus()
			{
				try
				{
					// For drawers with uncontrolled locations, the drawer latch stands in for the
					// compartment: Closed maps to Closed and any other drawer state to Opened.
					return toolboxLocation.UncontrolledLocationsDrawer ?
						_toolbox.DrawerState(_cabinetId, toolboxLocation.Address) == DrawerLatchState.Closed ? CompartmentLatchState.Closed
						: CompartmentLatchState.Opened
						: _toolbox.CompartmentState(_cabinetId, toolboxLocation.Address, toolboxLocation.Row, toolboxLocation.Column);
				}
				catch
				{
					// A read error yields Unknown, which does not end the watch; only the timeout
					// or a cancel then does.
					LogToolboxMessage($"Unable to retrieve compartment {toolboxLocation.Row}{toolboxLocation.Column} state in drawer {_cabinetId}:{toolboxLocation.Address}. Assuming unknown.", false);
					return CompartmentLatchState.Unknown;
				}
			}
		}

		/// <summary>
		/// Stops the poll loop, disposes the unlock cancellation source and closes the toolbox; the
		/// shared channel stays in the static map.
		/// </summary>
		public override void Dispose()
		{
			_pollCts?.Cancel();
			_cts?.Dispose();
			_toolbox.Close();
		}

		/// <summary>
		/// Parses "address-row-column", where row is one digit from 1 to 8 mapped to A to H and
		/// column is 1 to 7. For example, "3-2-5" gives Address 3, Row 'B', Column 5. For a
		/// controlled drawer of this cabinet, row and column are not checked and only the
		/// uncontrolled-locations flag is set.
		/// </summary>
		private ToolboxLocationInfo ParseAndValidateLocation(string location)
		{
			if (string.IsNullOrWhiteSpace(location))
				throw new ArgumentException("SignifiToolbox: invalid location", nameof(location));

			var split = location.Split('-');
			if (split.Length != 3)
				throw new ArgumentException("SignifiToolbox: invalid location", nameof(location));

			var address = Convert.ToInt16(split[0]);

			if (_drawers.Any(x => x.CabinetId == _cabinetId && x.Position == address && x.IsControlled))
				return new ToolboxLocationInfo
				{
					Address = address,
					UncontrolledLocationsDrawer = true
				};

			if (split[1].Length != 1)
				throw new ArgumentOutOfRangeException(nameof(location), "SignifiToolbox: invalid location");
			// Digit 1 maps to 'A' (1 + 65 - 1 = 65); 0 and 9 fall outside A to H and are rejected
			// below.
			var row = (char)(Convert.ToInt16(split[1]) + 'A' - 1);
			if (row < 'A' || row > 'H')
				throw new ArgumentOutOfRangeException(nameof(location), "SignifiToolbox: invalid row");

			var column = Convert.ToInt16(split[2]);
			if (column < 1 || column > 7)
				throw new ArgumentOutOfRangeException(nameof(location), "SignifiToolbox: invalid column");

			return new ToolboxLocationInfo
			{
				Address = address,
				Row = row,
				Column = column
			};
		}

		/// <summary>
		/// The returned version is not used here; a failure is logged and swallowed so
		/// initialization continues.
		/// </summary>
		private void LogToolboxVersion()
		{
			try
			{
				_toolbox.ToolboxFirmwareVersion();
			}
			catch
			{
				LogToolboxMessage("Toolbox controller reported error on firmware version retrieval.", false);
			}
		}

		/// <summary>
		/// Each drawer is queried separately, so one failing drawer does not stop the rest.
		/// </summary>
		private void LogDrawerVersions()
		{
			foreach (var drawer in _drawers)
			{
				try
				{
					_toolbox.DrawerFirmwareVersion(drawer.CabinetId, drawer.Position);
				}
				catch
				{
					LogToolboxMessage($"Drawer {drawer.Position} reported error on firmware version retrieval.", false);
				}
			}
		}

		private void LogToolboxMessage(string message, bool isError)
		{
			if (isError)
				VendingMachinesEventSource.Log.Failure($"{GetName()} ({DateTimeOffset.UtcNow:HH:mm:ss.fff}Z): {message}");
			else
				VendingMachinesEventSource.Log.Info($"{GetName()} ({DateTimeOffset.UtcNow:HH:mm:ss.fff}Z): {message}");
		}

		/// <summary>
		/// Standard events are suppressed for show-location operations; custom prompts use separate
		/// helpers and are still sent.
		/// </summary>
		private void FireEvent(EventType eventType, EventParams eventParams, bool isShowLocation)
		{
			if (!isShowLocation)
				base.FireEvent(eventType, eventParams);
		}

		/// <summary>
		/// The unlock stages pass a null token to clear the prompt currently shown.
		/// </summary>
		private void FireCustomEvent(EventParams @event, string token, CustomVendingMessageSeverity severity = default, Tuple<string, string>[] data = null) =>
			base.FireCustomEvent(@event, new[] { token }, CustomVendingMessageType.Operation, severity, data);

		private void FireCustomErrorEvent(EventParams @event, string token) =>
			base.FireCustomEvent(@event, new[] { token }, CustomVendingMessageType.Error, CustomVendingMessageSeverity.KeepStaying);

		protected override string GetName() => nameof(SignifiToolboxAdapter);

		/// <summary>
		/// Adds a flag that keeps the background poll watching this location until it is cleared.
		/// </summary>
		private class ItemLocationInfoEx : ItemLocationInfo
		{
			public bool CheckLocation { get; set; } = true;
		}

		/// <summary>
		/// Parsed location; Row and Column keep their defaults when UncontrolledLocationsDrawer is
		/// set.
		/// </summary>
		internal class ToolboxLocationInfo
		{
			public short Address { get; set; }
			public char Row { get; set; }
			public short Column { get; set; }
			public bool UncontrolledLocationsDrawer { get; set; }
		}
	}
}
