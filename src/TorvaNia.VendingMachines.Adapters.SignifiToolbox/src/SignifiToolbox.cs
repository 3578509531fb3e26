/*
 * Drives a toolbox controller over a Communication link using short text commands, and turns the
 * response lines into drawer, compartment and firmware results. Open attaches the link, creates a
 * cancellation source and reads the toolbox UID; every command then goes through BuildRawCommand,
 * a Polly retry policy for IOException and a SendCommandRaw overload that reopens the link and
 * reads the UID again when needed. Responses are parsed into Report objects, and the public
 * methods pick the last matching report or fall through to failure checks and an
 * InvalidOperationException. Close cancels pending commands through the shared token source and
 * clears the UID, so Open must be called before any command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Polly;
using Polly.Retry;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
	internal class SignifiToolbox
	{
		/// <summary>
		/// Passed as the last-response threshold for the DS and CS state queries.
		/// </summary>
		private static readonly int LastStateResponseThresholdMilliseconds = 250;
		private static readonly TimeSpan MaxResponseWaitTimeSlow = TimeSpan.FromMilliseconds(10000);
		private static readonly TimeSpan MaxResponseWaitTimeScan = TimeSpan.FromMilliseconds(10000);
		/// <summary>
		/// Number of retries after the first attempt, so a command can be tried up to six times.
		/// </summary>
		private const int MaxCommandRetryCount = 5;

		public delegate void CommandSendingEventHandler(string command);
		/// <summary>
		/// Raised with the full raw command text before each send, including each retried send.
		/// </summary>
		public event CommandSendingEventHandler CommandSending;

		public delegate void CommandResponseReceivedEventHandler(string[] responses);
		/// <summary>
		/// Receives raw response lines for command replies and for unsolicited data from the link.
		/// </summary>
		public event CommandResponseReceivedEventHandler CommandResponseReceived;

		/// <summary>
		/// Null until InitializeToolbox reads it; Close resets it to null so the next Reopen reads
		/// it again.
		/// </summary>
		public uint? UID { get; private set; }

		private Communication _com;
		/// <summary>
		/// Shared by every command; Close cancels it, which aborts retries and waits in progress.
		/// </summary>
		private CancellationTokenSource _cts;

		#region Interface

		/// <summary>
		/// Close runs first so a previous link is detached and its commands are cancelled before
		/// the new link is attached. The token source must exist before the retry call, because the
		/// policy and every later command take its token.
		/// </summary>
		public void Open(Communication com)
		{
			Close();

			_com = com ?? throw new ArgumentNullException(nameof(com));
			_com.UnhandledDataReceived += Communication_UnhandledDataReceived;

			_cts = new CancellationTokenSource();

			// Opening and reading the UID are retried on IOException through the same policy
			// commands use, with no delay between attempts.
			RetryPolicy().Execute(_ =>
			{
				Reopen();
			}, _cts.Token);
		}

		/// <summary>
		/// Does nothing when the link is already open and the UID is known. Otherwise it opens the
		/// link if needed and reads the UID again, so every retried command may reinitialize the toolbox.
		/// </summary>
		private void Reopen()
		{
			if (_com != null && (!_com.IsOpen || UID == null))
			{
				if (!_com.IsOpen)
					_com.Open();
				InitializeToolbox();
			}
		}

		/// <summary>
		/// Safe to call repeatedly: each step checks for null first.
		/// </summary>
		public void Close()
		{
			_cts?.Cancel();

			if (_com != null)
			{
				_com.UnhandledDataReceived -= Communication_UnhandledDataReceived;
				_com.Close();
				_com = null;
			}

			UID = null;
		}

		/// <summary>
		/// Called only from Reopen. With UID 43981 the identifier becomes "0x0000ABCD".
		/// </summary>
		private void InitializeToolbox()
		{
			UID = ToolboxId();

			// Assign name to communication channel now that we know the UID.
			_com.CustomIdentifier = $"0x{UID:X8}";
		}

		/// <summary>
		/// Sends TS with no thresholds and the 10-second scan wait. The result is accepted only
		/// when the cabinet count report is positive and equals the number of cabinet drawer
		/// reports; only reports for the requested cabinet are then expanded, one CC command per
		/// drawer position.
		/// </summary>
		public List<DrawerInfo> DiscoverDrawers(short cabinetId)
		{
			var drawers = new List<DrawerInfo>();

			LogInfo("Starting Signifi Toolbox drawers discovery...");

			var responses = SendCommand(_cts.Token, "TS", lastResponseThreshold: null, containsResponseThreshold: null, maxResponseWaitTime: MaxResponseWaitTimeScan);
			var cabinets = responses.LastReport<InfoReportToolboxCabinets>();
			var drawersDimension = responses.Reports<InfoReportToolboxCabinetDrawers>();

			if (cabinets?.TotalCabinets > 0 && cabinets.TotalCabinets == drawersDimension?.Count())
			{
				foreach (var report in drawersDimension.Where(x => x.CabinetId == cabinetId))
				{
					foreach (var address in report.DrawerPositions)
					{
						LogInfo($"Toolbox id=0x{UID:X8}: CabinetId={report.CabinetId}: Discovered drawer at address: {address}");
						DiscoverDrawerCompartments(drawers, report, address);
					}
				}

				return drawers;
			}

			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure();

			// Reached only when the consistency check fails and the failure check above returned
			// without throwing; the message includes every received frame.
			throw new InvalidOperationException("Unable to retrieve Signifi Toolbox drawers configuration. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		/// <summary>
		/// Adds one DrawerInfo to the caller's list per call, or throws, so a single failing drawer
		/// aborts the whole discovery.
		/// </summary>
		private void DiscoverDrawerCompartments(List<DrawerInfo> drawers, InfoReportToolboxCabinetDrawers report, short address)
		{
			var responses = SendCommand(_cts.Token, "CC", report.CabinetId, address);
			var compConfig = responses.LastInfoReport<InfoReportCompartmentConfig>(report.CabinetId, address);

			if (compConfig != null)
			{
				var drawer = new DrawerInfo()
				{
					IsDiscovered = true,
					CabinetId = report.CabinetId,
					DrawerDimensions = report.DrawersDimensions,
					Rows = compConfig.MaximumSize.Item1,
					Columns = compConfig.MaximumSize.Item2,
					Position = address,
					TotalCompartments = compConfig.TotalCompartments,
					A = GetCompartments(compConfig.A),
					B = GetCompartments(compConfig.B),
					C = GetCompartments(compConfig.C),
					D = GetCompartments(compConfig.D),
					E = GetCompartments(compConfig.E),
					F = GetCompartments(compConfig.F),
					G = GetCompartments(compConfig.G),
					H = GetCompartments(compConfig.H),
				};

				// Builds the log text, for example "A1,A2,B3" when row A has positions 1 and 2 and
				// row B has position 3.
				var cs = string.Join(",", 
					drawer.A.Select(x => $"A{x}").Concat(drawer.B.Select(x => $"B{x}"))
						.Concat(drawer.C.Select(x => $"C{x}"))
						.Concat(drawer.D.Select(x => $"D{x}"))
						.Concat(drawer.E.Select(x => $"E{x}"))
						.Concat(drawer.F.Select(x => $"F{x}"))
						.Concat(drawer.G.Select(x => $"G{x}"))
						.Concat(drawer.H.Select(x => $"H{x}"))
						);

				LogInfo($"Toolbox id=0x{UID:X8}: CabinetId={report.CabinetId}: Drawer addr={address}: Discovered compartments: {cs}");

				drawers.Add(drawer);
			}
			else
			{
				// Resolve exception with detailed information on level of failure
				responses.ThrowOnFailure(report.CabinetId, address);

				throw new InvalidOperationException("Unable to retrieve Signifi Toolbox drawer compartments configuration. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
			}
		}

		/// <summary>
		/// Reads the mask from its lowest bit upward and numbers bits from 1. For 11 (binary 1011):
		/// bit 1 set adds 1, bit 2 set adds 2, bit 3 clear, bit 4 set adds 4, giving [1, 2, 4].
		/// Zero yields an empty array.
		/// </summary>
		private short[] GetCompartments(ushort encoded)
		{
			var r = new List<short>();

			short i = 0;

			while (encoded > 0)
			{
				i++;

				if ((encoded & 1) == 1)
				{
					r.Add(i);
				}

				encoded >>= 1;
			}

			return r.ToArray();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sends TI through SendCommandRaw with reopen false and no retry policy. Reopen reaches
		/// this method through InitializeToolbox while UID is still null, so a reopening send here
		/// would enter Reopen again and recurse.
		/// </summary>
		public uint ToolboxId()
		{
			var responses = SendCommandRaw("TI", false);

			var reports = responses.Select(Report.Parse);
			var infoReportToolboxId = reports.LastReport<InfoReportToolboxId>();

			if (infoReportToolboxId != null)
			{
				// This method is used during initialization and assigning Name here is not useful,
				// but rather is used in the higher level to indentify the first access to toolbox in order to initialize it.
				LogInfo($"Initialized communication channel with toolbox id=0x{infoReportToolboxId.UID:X8}");
				return infoReportToolboxId.UID;
			}

			// Resolve exception with detailed information on level of failure
			reports.ThrowOnFailure();

			throw new InvalidOperationException("Unable to initialize Signifi Toolbox. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		public Version ToolboxFirmwareVersion()
		{
			// Sent as "TR0". Version.Parse throws if Value1 is not a valid version string.
			var responses = SendCommand(_cts.Token, "TR", (short)0);
			var regReport = responses.LastRegReport<RegReportToolboxParamRead>();

			if (regReport != null)
			{
				var version = Version.Parse(regReport.Value1);

				LogInfo($"Toolbox id=0x{UID:X8}: toolbox firmware version retrieved: {version}");
				return version;
			}

			responses.ThrowOnWarnings();
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure();

			throw new InvalidOperationException("Drawer reg report response invalid. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		public Version DrawerFirmwareVersion(short cabinetId, short address)
		{
			// The command text becomes, for example, "DR1,3,118" for cabinet 1 and address 3.
			var responses = SendCommand(_cts.Token, "DR", cabinetId, address, (short)118);
			var regReport = responses.LastRegReport<RegReportDrawerParamRead>(cabinetId, address);

			if (regReport != null)
			{
				var version = Version.Parse(regReport.Value1);

				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: drawer firmware version retrieved: {version}");
				return version;
			}

			responses.ThrowOnWarnings(cabinetId);
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure(cabinetId, address);

			throw new InvalidOperationException("Drawer reg report response invalid. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		public DrawerLatchState DrawerState(short cabinetId, short address) => DrawerState(cabinetId, address, 0);

		/// <summary>
		/// The wait grows with each retry: 5 s, then 10 s, then 15 s, so there are at most three
		/// sends. The sends also end on the 250 ms last-response threshold or on a line containing
		/// "IRds" plus the cabinet id.
		/// </summary>
		private DrawerLatchState DrawerState(short cabinetId, short address, int retry)
		{
			var responses = SendCommand(_cts.Token, "DS", TimeSpan.FromMilliseconds(LastStateResponseThresholdMilliseconds), $"IRds{cabinetId}", TimeSpan.FromMilliseconds(5000 * (retry + 1)), cabinetId, address);
			var infoReportDrawerState = responses.LastInfoReport<InfoReportDrawerLatchState>(cabinetId, address);

			if (infoReportDrawerState != null)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: state retrieved: {infoReportDrawerState.State}");
				return infoReportDrawerState.State;
			}

			responses.ThrowOnWarnings(cabinetId);
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure(cabinetId, address);

			// The retry is reached only when the warning and failure checks above return without
			// throwing.
			if (retry < 2)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: expected response was not retrieved. Retrying.");
				return DrawerState(cabinetId, address, retry + 1);
			}

			throw new InvalidOperationException("Drawer state response invalid. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		/// <summary>
		/// Uses the slow send with a 10-second wait and no thresholds. It returns Unknown instead
		/// of throwing when no state report arrives and the checks pass.
		/// </summary>
		public DrawerLatchState OpenDrawer(short cabinetId, short address)
		{
			var responses = SendCommandSlow(_cts.Token, "DO", cabinetId, address);
			var infoReportDrawerState = responses.LastInfoReport<InfoReportDrawerLatchState>(cabinetId, address);

			if (infoReportDrawerState != null)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: state retrieved: {infoReportDrawerState.State}");
				return infoReportDrawerState.State;
			}

			responses.ThrowOnWarnings(cabinetId);
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure(cabinetId, address);

			return DrawerLatchState.Unknown;
		}

		public CompartmentLatchState CompartmentState(short cabinetId, short address, char row, short position) => CompartmentState(cabinetId, address, row, position, 0);

		/// <summary>
		/// Same retry and wait pattern as DrawerState, matching "IRcs" lines. The compartment is
		/// sent as row and position joined, for example "CS1,3,A2".
		/// </summary>
		private CompartmentLatchState CompartmentState(short cabinetId, short address, char row, short position, int retry)
		{
			var responses = SendCommand(_cts.Token, "CS", TimeSpan.FromMilliseconds(LastStateResponseThresholdMilliseconds), $"IRcs{cabinetId}", TimeSpan.FromMilliseconds(5000 * (retry + 1)), cabinetId, address, $"{row}{position}");
			var infoReport = responses.LastCompartmentInfoReport(cabinetId, address, row, position);

			if (infoReport != null)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: compartment {row}{position}: state retrieved: {infoReport.State}");
				return infoReport.State;
			}

			responses.ThrowOnWarnings(cabinetId);
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure(cabinetId, address);

			if (retry < 2)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: compartment {row}{position}: expected response was not retrieved. Retrying.");
				return CompartmentState(cabinetId, address, row, position, retry + 1);
			}

			throw new InvalidOperationException("Compartment state response invalid. Frames: " + string.Join(Environment.NewLine, responses.Select(x => x.ToString())));
		}

		public CompartmentLatchState OpenCompartment(short cabinetId, short address, char row, short position)
		{
			var responses = SendCommandSlow(_cts.Token, "CO", cabinetId, address, $"{row}{position}");
			var infoReport = responses.LastCompartmentInfoReport(cabinetId, address, row, position);

			if (infoReport != null)
			{
				LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: compartment {row}{position}: open retrieved: {infoReport.State}");
				return infoReport.State;
			}

			responses.ThrowOnWarnings(cabinetId);
			// Resolve exception with detailed information on level of failure
			responses.ThrowOnFailure(cabinetId, address);

			return CompartmentLatchState.Unknown;
		}

		/// <summary>
		/// The linked source lets either the caller's token or Close cancel the wait. Each batch of
		/// responses goes to the subscriber below. An Opened or AlreadyUnlocked report for this
		/// compartment yields true without consulting the caller; otherwise the caller's callback
		/// decides, and its last answer is kept.
		/// </summary>
		public CompartmentLatchState OpenCompartment(short cabinetId, short address, char row, short position, TimeSpan maxResponseWaitTime, Func<IEnumerable<Report>, bool> processUnexpectedResponse, CancellationToken token)
		{
			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token, _cts.Token))
			{
				var processUnexpectedResponseResult = false;
				var responses = SendCommand(cts.Token, "CO",
					responses =>
					{
						var infoReport = responses.LastCompartmentInfoReport(cabinetId, address, row, position);

						if (infoReport != null && (infoReport.State == CompartmentLatchState.Opened || infoReport.State == CompartmentLatchState.AlreadyUnlocked))
							return true;

						processUnexpectedResponseResult = processUnexpectedResponse(responses);
						return processUnexpectedResponseResult;
					},
					maxResponseWaitTime, cabinetId, address, $"{row}{position}");

				var infoReport = responses.LastCompartmentInfoReport(cabinetId, address, row, position);

				if (infoReport != null)
				{
					LogInfo($"Toolbox id=0x{UID:X8}: cabinetId={cabinetId}: drawer addr={address}: compartment {row}{position}: open retrieved: {infoReport.State}");
					return infoReport.State;
				}

				// When the caller's callback accepted the last responses, the failure checks are
				// skipped and Unknown is returned.
				if (!processUnexpectedResponseResult)
				{
					responses.ThrowOnWarnings(cabinetId);
					// Resolve exception with detailed information on level of failure
					responses.ThrowOnFailure(cabinetId, address);
				}

				return CompartmentLatchState.Unknown;
			}
		}

		#endregion

		/// <summary>
		/// All thresholds are null, so only the 10-second slow wait limits the reply.
		/// </summary>
		private Report[] SendCommandSlow(CancellationToken token, string command, params object[] data)
		{
			return SendCommand(token, command,
				(cmd, reopen, retryCount) => SendCommandRaw(cmd, null, null, MaxResponseWaitTimeSlow, reopen: reopen, retryCtx: retryCount)
				, data);
		}
		private Report[] SendCommand(CancellationToken token, string command, TimeSpan? lastResponseThreshold, string containsResponseThreshold, TimeSpan? maxResponseWaitTime, params object[] data)
		{
			return SendCommand(token, command,
				(cmd, reopen, retryCount) => SendCommandRaw(cmd, lastResponseThreshold, containsResponseThreshold, maxResponseWaitTime, reopen: reopen, retryCtx: retryCount)
				, data);
		}
		/// <summary>
		/// Uses the plain SendCommandRaw overload, so all thresholds and the wait time are left
		/// null.
		/// </summary>
		private Report[] SendCommand(CancellationToken token, string command, params object[] data)
		{
			return SendCommand(token, command, SendCommandRaw, data);
		}

		/// <summary>
		/// The raw text is built once and reused on every retry. The same retry context goes both
		/// to the policy, which records attempts in it, and to the link, so the link can see the
		/// current attempt. Each attempt passes reopen true, so a link that closed after an
		/// IOException is reopened and the UID is read again.
		/// </summary>
		private Report[] SendCommand(CancellationToken token, string command, SendRawCommandFunc sendRawCommand, params object[] data)
		{
			var rawCmd = BuildRawCommand(command, data);
			var retryCtx = new CommunicationRetryContext();

			return RetryPolicy(retryCtx).Execute((i) =>
			{
				i.ThrowIfCancellationRequested();

				return sendRawCommand(rawCmd, true, retryCtx);
			}, token)
			.Select(Report.Parse)
			.ToArray();
		}

		private delegate string[] SendRawCommandFunc(string rawCommand, bool reopen, CommunicationRetryContext retryCount);

		/// <summary>
		/// Unlike the other overloads, responses are reported as they arrive. The callback compares
		/// the current lines with the previous batch and raises CommandResponseReceived only for
		/// new lines; Except also removes duplicate lines. No event is raised again after the send
		/// returns.
		/// </summary>
		private Report[] SendCommand(CancellationToken token, string command, Func<IEnumerable<Report>, bool> responseSubscriber, TimeSpan? maxResponseWaitTime, params object[] data)
		{
			var rawCmd = BuildRawCommand(command, data);
			var retryCtx = new CommunicationRetryContext();

			return RetryPolicy(retryCtx).Execute((token) =>
			{
				token.ThrowIfCancellationRequested();
				string[] tmpResponses = new string[] { };

				return SendCommandRaw(rawCmd, (responses, timestamp) =>
				{
					if (responses.Length != tmpResponses.Length)
					{
						OnCommandResponseReceived(responses.Except(tmpResponses).ToArray());
						tmpResponses = responses;
					}

					// Checked on every callback, so cancellation can stop a long wait between
					// batches instead of only between retries.
					token.ThrowIfCancellationRequested();

					return responseSubscriber(responses.Select(Report.Parse));
				}, maxResponseWaitTime, reopen: true, retryCtx, token);
			}, token)
			.Select(Report.Parse)
			.ToArray();
		}

		/// <summary>
		/// The command is followed directly by the first value, and later values are separated by
		/// commas: "CO", 1, 3, "A2" gives "CO1,3,A2". More than ten values throw.
		/// </summary>
		private string BuildRawCommand(string command, params object[] data)
		{
			if (data != null && data.Length > 10)
			{
				throw new ArgumentOutOfRangeException(nameof(data), "Exceeded maximum number of data input parameters.");
			}

			var r = new StringBuilder();

			r.Append(command);

			if (data.Length > 0)
			{
				r.Append(data[0]);
			}

			if (data.Length > 1)
			{
				r.Append(',').Append(data[1]);
			}

			if (data.Length > 2)
			{
				r.Append(',').Append(data[2]);
			}

			if (data.Length > 3)
			{
				r.Append(',').Append(data[3]);
			}

			if (data.Length > 4)
			{
				r.Append(',').Append(data[4]);
			}

			if (data.Length > 5)
			{
				r.Append(',').Append(data[5]);
			}

			if (data.Length > 6)
			{
				r.Append(',').Append(data[6]);
			}

			if (data.Length > 7)
			{
				r.Append(',').Append(data[7]);
			}

			if (data.Length > 8)
			{
				r.Append(',').Append(data[8]);
			}

			if (data.Length > 9)
			{
				r.Append(',').Append(data[9]);
			}

			return r.ToString();
		}

		/// <summary>
		/// Only IOException is retried; any other exception, including cancellation, propagates at
		/// once. Retries run with zero delay. When a context is given, the retry callback writes
		/// the attempt number and the exception into it before the next attempt.
		/// </summary>
		private RetryPolicy RetryPolicy(CommunicationRetryContext context = null)
		{
			return Policy
			.Handle<System.IO.IOException>()
			.WaitAndRetry(MaxCommandRetryCount, _ => TimeSpan.Zero, (ex, ts, attempt, ctx) =>
			{
				if (context != null)
				{
					context.Attempt = attempt;
					context.Exception = ex;
				}

				LogInfo($"Retrying due to exception. Message: {ex.GetType()}: {ex.Message}");
			});
		}

		private string[] SendCommandRaw(string rawCommand, bool reopen, CommunicationRetryContext retryCtx = null) => SendCommandRaw(rawCommand, null, null, null, reopen, retryCtx);

		/// <summary>
		/// Raises CommandSending before Reopen, so listeners see the command even when reopening
		/// then fails.
		/// </summary>
		private string[] SendCommandRaw(string rawCommand, TimeSpan? lastResponseThreshold, string containsResponseThreshold, TimeSpan? maxResponseWaitTime, bool reopen, CommunicationRetryContext retryCtx)
		{
			OnCommandSending(rawCommand);
			if (reopen)
			{
				Reopen();
			}
			var responses = _com.SendCommand(rawCommand, lastResponseThreshold, containsResponseThreshold, maxResponseWaitTime, retryCtx);
			OnCommandResponseReceived(responses);

			return responses;
		}

		private string[] SendCommandRaw(string rawCommand, CommunicationResponseSubscriber responseSubscriber, TimeSpan? maxResponseWaitTime, bool reopen, CommunicationRetryContext retryCtx, CancellationToken token = default)
		{
			OnCommandSending(rawCommand);
			if (reopen)
			{
				Reopen();
			}

			return _com.SendCommand(rawCommand, responseSubscriber, maxResponseWaitTime, retryCtx, token);
		}

		protected virtual void OnCommandSending(string command)
		{
			LogInfo("Sending command: " + command);
			CommandSending?.Invoke(command);
		}

		/// <summary>
		/// Null or empty response sets raise nothing. EOF markers are escaped only in the log text;
		/// listeners receive the lines unchanged.
		/// </summary>
		protected virtual void OnCommandResponseReceived(string[] responses)
		{
			if (responses != null && responses.Any())
			{
				LogInfo("Received command response: " + string.Join(Environment.NewLine, responses?.Select(x => x.Replace(GeneralDefinitions.EOF_String, GeneralDefinitions.EOF_Escaped)) ?? new string[] { }));
				CommandResponseReceived?.Invoke(responses);
			}
		}

		/// <summary>
		/// Forwards unsolicited data to the same event used for command replies, so listeners
		/// cannot tell the two apart by the event alone.
		/// </summary>
		private void Communication_UnhandledDataReceived(List<string> responses)
		{
			LogInfo("Unhandled report received: " + string.Join(Environment.NewLine, responses?.Select(x => x.Replace(GeneralDefinitions.EOF_String, GeneralDefinitions.EOF_Escaped)) ?? new string[] { }));
			CommandResponseReceived?.Invoke(responses.ToArray());
		}

		/// <summary>
		/// The second argument is true for errors and false for information messages.
		/// </summary>
		public Action<string, bool> LogMessage;

		private void LogError(string message)
		{
			LogMessage?.Invoke(message, true);
		}

		private void LogInfo(string message)
		{
			LogMessage?.Invoke(message, false);
		}

	}
}
