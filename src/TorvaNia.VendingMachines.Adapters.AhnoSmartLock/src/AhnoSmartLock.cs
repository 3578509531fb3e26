/*
 * Drives a drawer lock controller over an ICommunication link. It opens the link, finds which
 * drawer boards and latches answer in each cabinet, reports lock and open state, and sends unlock
 * commands with retries. Each hardware call builds a ReadSingleLockStatus or ControlSingleLock
 * frame with ProtocolConfig and sends it through SendRawCommand, which reopens the link and
 * retries on IOException using Polly. The reply is then parsed by ProtocolHelper. The drawer
 * layout is kept in _drawers, filled by RescanConfiguration or UpdateConfiguration and read by the
 * query methods, and Open must be called before any command is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    internal class AhnoSmartLock
    {
        /// <summary>
        /// Number of retries after the first attempt in RetryPolicy, so an operation runs at most
        /// six times before the IOException propagates.
        /// </summary>
        private const int MaxCommandRetryCount = 5;

        /// <summary>
        /// Layout for all cabinets; each entry is identified by CabinetId plus Position, and
        /// UpdateConfiguration keeps that pair unique within a cabinet.
        /// </summary>
        private readonly List<DrawerInfo> _drawers = new List<DrawerInfo>();
        /// <summary>
        /// Keys are "PortName-cabinetId" and exist only while DiscoverDrawers runs for that pair;
        /// the stored value is never read, only key presence matters.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, bool> _cabinetDiscoveries =
                    new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();

        private ICommunication _com;
        /// <summary>
        /// Its token is passed to every SendCommand call; Close cancels it and Open replaces it.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Receives each message plus a flag that is true for errors; when unset, logging is
        /// silently skipped.
        /// </summary>
        public Action<string, bool> LogMessage;

        /// <summary>
        /// Calls Close first so any earlier link is closed and its token cancelled, then opens the
        /// new link, retrying up to five times on IOException with no delay because no retry
        /// context is given.
        /// </summary>
        public void Open(ICommunication com)
        {
            Close();

            _com = com ?? throw new ArgumentNullException(nameof(com));

            _cts = new CancellationTokenSource();

            RetryPolicy().Execute(ct =>
            {
                Reopen();
            }, _cts.Token);
        }

        /// <summary>
        /// Opens only a link that exists and is not already open, so it can be called before every
        /// send.
        /// </summary>
        private void Reopen()
        {
            if (_com != null && !_com.IsOpen)
            {
                _com.Open();
            }
        }

        /// <summary>
        /// Cancels before closing so a SendCommand still holding the token can observe the
        /// cancellation.
        /// </summary>
        public void Close()
        {
            _cts?.Cancel();
            if (_com != null)
            {
                _com.Close();
                _com = null;
            }
        }

        public void RescanConfiguration(short cabinetId)
        {
            // Drops the layout of cabinetId only, then adds back what is found in it.
            _drawers.RemoveAll(x => x.CabinetId == cabinetId);
            // If discovery throws, this cabinet's old entries have already been removed and none
            // are added back.
            _drawers.AddRange(DiscoverDrawers(cabinetId));
        }

        /// <summary>
        /// Probes boards 1 to 16, treating a valid reply for lock 21 as board present, then probes
        /// latches 1 to 20 and records only those reporting locked. For example, if board 3 answers
        /// and latches 2 and 5 read locked, it yields Position 3 with Latches [2, 5].
        /// </summary>
        private List<DrawerInfo> DiscoverDrawers(short cabinetId)
        {
            try
            {
                // Makes IsDiscoveryProcessing return true for this port and cabinet; the finally
                // block removes the mark even when a send throws.
                _cabinetDiscoveries.TryAdd($"{_com.PortName}-{cabinetId}", true);

                var drawersFound = new List<DrawerInfo>();

                LogInfo($"Starting Ahno Smart Lock drawers discovery...");

                for (byte drawer = 1; drawer <= 16; drawer++)
                {
                    LogInfo($"Discovering drawer {drawer} in cabinet {cabinetId}...");

                    // Lock index 21 serves as the presence probe for the whole board.
                    var readStatusFrame = GetLockStatus(cabinetId, drawer, 21);
                    var drawerExists =
                        readStatusFrame?.IsValid == true;

                    if (drawerExists)
                    {
                        LogInfo($"Drawer {drawer} in cabinet {cabinetId} found, discovering locations...");

                        var drawerInfo = new DrawerInfo();
                        drawerInfo.CabinetId = cabinetId;
                        drawerInfo.Position = drawer;
                        for (byte latch = 1; latch <= 20; latch++)
                        {
                            LogInfo($"Discovering lock {latch} in drawer {drawer}, cabinet {cabinetId}...");

                            readStatusFrame = GetLockStatus(cabinetId, drawer, latch);
                            // An invalid or missing reply counts as no latch and, unlike an
                            // unlocked one, is not logged.
                            var latchExists =
                                readStatusFrame?.IsValid == true &&
                                ProtocolHelper.IsLocked(readStatusFrame.DataField);

                            if (latchExists)
                            {
                                LogInfo($"Drawer {drawer}, cabinet {cabinetId}, lock {latch} - Location found (lock locked)");
                                drawerInfo.Latches.Add(latch);
                            }
                            else if (readStatusFrame?.IsValid == true &&
                                !ProtocolHelper.IsLocked(readStatusFrame.DataField))
                            {
                                LogInfo($"Drawer {drawer}, cabinet {cabinetId}, lock {latch} - Location not found (lock unlocked)");
                            }
                        }

                        // A board that answered but had no latch reading locked is left out of the
                        // result.
                        if (drawerInfo.Latches?.Any() == true)
                        {
                            drawersFound.Add(drawerInfo);
                        }

                        LogInfo(
                            $"Drawer {drawer} in cabinet {cabinetId} discovery completed, found {drawerInfo.Latches?.Count ?? 0} locations");
                    }
                    else
                    {
                        LogInfo(
                            $"Drawer {drawer} in cabinet {cabinetId} is not responding or response is invalid, considering it as drawer not present");
                    }
                }

                return drawersFound;
            }
            finally
            {
                _cabinetDiscoveries.TryRemove($"{_com.PortName}-{cabinetId}", out _);
            }
        }

        /// <summary>
        /// Builds the key exactly as DiscoverDrawers does, so it matches only the same port name
        /// and cabinet.
        /// </summary>
        public bool IsDiscoveryProcessing(short cabinetId)
        {
            return _cabinetDiscoveries.ContainsKey($"{_com.PortName}-{cabinetId}");
        }

        /// <summary>
        /// True for drawers added by discovery or by UpdateConfiguration alike.
        /// </summary>
        public bool IsConfigurationAvailable(short cabinetId)
        {
            return _drawers.Any(x => x.CabinetId == cabinetId);
        }


        /// <summary>
        /// Returns at most one position. It returns the picked drawer if it is configured and its
        /// lock 21 reads valid and unlocked, otherwise the first other configured drawer of the
        /// cabinet that reads unlocked, in list order. When none is found it returns an empty
        /// array; an invalid reply counts as closed. For example, picked 4 locked, drawers 2 locked
        /// and 6 open gives [6].
        /// </summary>
        public byte[] OpenedDrawers(short cabinetId, byte pickedDrawerAddress)
        {
            LogInfo($"Checking opened drawers for cabinet {cabinetId}, drawer requested for operation {pickedDrawerAddress}...");

            if (_drawers.Any(x => x.CabinetId == cabinetId && x.Position == pickedDrawerAddress))
            {
                var readStatusFrame = GetLockStatus(cabinetId, pickedDrawerAddress, 21 /* Reed switch is LOCK21 */);
                var drawerOpen =
                    readStatusFrame?.IsValid == true &&
                    !ProtocolHelper.IsLocked(readStatusFrame.DataField);

                if (drawerOpen)
                {
                    LogInfo($"Drawer {pickedDrawerAddress} in cabinet {cabinetId} is unlocked");

                    return new byte[] { pickedDrawerAddress };
                }
                if (readStatusFrame?.IsValid == true &&
                    ProtocolHelper.IsLocked(readStatusFrame.DataField))
                {
                    LogInfo($"Drawer {pickedDrawerAddress} in cabinet {cabinetId} is locked");
                }
            }


            // Skips the picked drawer because it was already checked above.
            foreach (var drawer in _drawers.Where(x => x.CabinetId == cabinetId && x.Position != pickedDrawerAddress))
            {
                var readStatusFrame = GetLockStatus(cabinetId, drawer.Position, 21 /* Reed switch is LOCK21 */);
                var drawerOpen =
                    readStatusFrame?.IsValid == true &&
                    !ProtocolHelper.IsLocked(readStatusFrame.DataField);

                if (drawerOpen)
                {
                    LogInfo($"Drawer {drawer.Position} in cabinet {cabinetId} is unlocked");

                    return new byte[] { drawer.Position };
                }
                if (readStatusFrame?.IsValid == true &&
                    ProtocolHelper.IsLocked(readStatusFrame.DataField))
                {
                    LogInfo($"Drawer {drawer.Position} in cabinet {cabinetId} is locked");
                }
            }

            return Array.Empty<byte>();
        }


        /// <summary>
        /// Callers treat a null or invalid result as no answer from the board.
        /// </summary>
        private FrameParseResult GetLockStatus(short cabinetId, byte drawerBoardAddress, byte lockIndex)
        {
            LogInfo($"Getting lock status for cabinet {cabinetId}, drawer {drawerBoardAddress}, lock index {lockIndex}...");
            var readStatusFrame =
                ProtocolHelper.ParseFrame(SendRawCommand(
                    ProtocolConfig.BuildCommand(ProtocolConfig.Command.ReadSingleLockStatus, (byte)cabinetId,
                        drawerBoardAddress, lockIndex)));
            return readStatusFrame;
        }

        /// <summary>
        /// A valid locked reply returns true; an invalid reply returns false just like an unlocked
        /// one, so only the log tells them apart.
        /// </summary>
        public bool IsLatchLocked(short cabinetId, byte drawerBoardAddress, byte lockIndex = 21 /* Reed switch is LOCK21 */)
        {
            LogInfo($"Checking if lock is locked for cabinet {cabinetId}, drawer {drawerBoardAddress}, lock index {lockIndex} ...");
            var readStatusFrame =
                ProtocolHelper.ParseFrame(SendRawCommand(
                    ProtocolConfig.BuildCommand(ProtocolConfig.Command.ReadSingleLockStatus, (byte)cabinetId,
                        drawerBoardAddress, lockIndex)));
            var msg =
                readStatusFrame?.IsValid != true
                ? $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} status is unknown, response frame is invalid ({readStatusFrame?.ErrorMessage})"
                : ProtocolHelper.IsLocked(readStatusFrame.DataField)
                    ? $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} is locked"
                    : $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} is unlocked";
            LogInfo(msg);
            return readStatusFrame?.IsValid == true && ProtocolHelper.IsLocked(readStatusFrame.DataField);
        }

        /// <summary>
        /// Sends up to retryCount ControlSingleLock commands, waiting 800 ms before each resend,
        /// until a reply reads valid and unlocked. With retryCount 3 and replies locked, invalid,
        /// unlocked, it sends three times and returns true. A retryCount of zero or less still
        /// sends once, because the counter drops below one only after the first send.
        /// </summary>
        public bool UnlockLatch(short cabinetId, byte drawerBoardAddress, byte lockIndex, int retryCount)
        {
            LogInfo($"Unlocking lock for cabinet {cabinetId}, drawer {drawerBoardAddress}, lock index {lockIndex}...");

            FrameParseResult readStatusFrame = null;
            var remainingRetryCount = retryCount;
            do
            {
                // On the first pass the counter still equals retryCount, so no wait happens before
                // the first send.
                if (remainingRetryCount != retryCount)
                {
                    var msgReasonPrefix = readStatusFrame?.IsValid != true
                        ? "status is unknown"
                        : "is still locked";
                    LogInfo(
                        $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} {msgReasonPrefix}, waiting before retrying...");
                    Thread.Sleep(800);
                    LogInfo($"Retrying unlocking lock for cabinet {cabinetId}, drawer {drawerBoardAddress}, lock index {lockIndex}...");
                }

                remainingRetryCount--;

                readStatusFrame =
                    ProtocolHelper.ParseFrame(SendRawCommand(
                        ProtocolConfig.BuildCommand(ProtocolConfig.Command.ControlSingleLock, (byte)cabinetId,
                            drawerBoardAddress, lockIndex)));

                // Breaks before the loop condition so the last reply is the one reported, whatever
                // its state.
                if (remainingRetryCount <= 0)
                    break;

            } while (readStatusFrame?.IsValid != true || ProtocolHelper.IsLocked(readStatusFrame.DataField)); // if there are issues continue retring

            // The attempt count in the message is the requested retryCount, which for zero or less
            // differs from the single send made.
            var msg =
                readStatusFrame?.IsValid != true
                ? $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} status is unknown, response frame is invalid after {retryCount} attempts ({readStatusFrame?.ErrorMessage})"
                : ProtocolHelper.IsLocked(readStatusFrame.DataField)
                    ? $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} is still locked after {retryCount} attempts"
                    : $"Lock index {lockIndex} in cabinet {cabinetId}, drawer {drawerBoardAddress} is unlocked";
            LogInfo(msg);
            // Success is judged from the reply to the control command itself, with no separate
            // status read.
            return readStatusFrame?.IsValid == true && !ProtocolHelper.IsLocked(readStatusFrame.DataField);
        }

        /// <summary>
        /// Each attempt reopens the link first, so a port closed by a failed send is reopened on
        /// the next try. A fresh CommunicationRetryContext per command supplies the delays and
        /// records the last attempt number and exception.
        /// </summary>
        private byte[] SendRawCommand(byte[] command)
        {
            return
                RetryPolicy(new CommunicationRetryContext()).Execute(() =>
                {
                    Reopen();
                    return _com.SendCommand(command, cancellationToken: _cts.Token);
                });
        }

        /// <summary>
        /// Only IOException is retried; any other exception propagates at once. The wait comes from
        /// context.NextDelay, or is zero without a context, and after the last retry the
        /// IOException is rethrown.
        /// </summary>
        private RetryPolicy RetryPolicy(CommunicationRetryContext context = null)
        {
            var handle = Policy
                .Handle<System.IO.IOException>();
            var retryPolicy = handle.WaitAndRetry(MaxCommandRetryCount, _ =>
            {
                return context?.NextDelay() ?? TimeSpan.Zero;
            }, (ex, ts, attempt, ctx) =>
            {
                if (context != null)
                {
                    context.Attempt = attempt;
                    context.Exception = ex;
                }
                LogInfo($"Retrying due to exception. Message: {ex.GetType()}: {ex.Message} (atempt {attempt})");
            });
            return retryPolicy;
        }

        /// <summary>
        /// Makes the cabinet's drawer list match the given module ids. Missing positions are added
        /// with no latches, positions not in the list are removed, and existing entries keep their
        /// latches. A null or empty array returns without any change, so it cannot clear a cabinet.
        /// </summary>
        public void UpdateConfiguration(Eldatix.TorvaNia.VendingMachines.StorageModuleInfo[] storageModules,
            short cabinetId)
        {
            if (storageModules?.Any() != true)
                return;

            var drawerPositions = new List<short>();
            foreach (var storageModule in storageModules)
            {
                // Convert.ToByte throws when the id cannot be converted to a byte, and drawers
                // added earlier in this loop stay in the list.
                var drawerPosition = Convert.ToByte(storageModule.Id);
                drawerPositions.Add(drawerPosition);
                var drawerInfo =
                    _drawers.Find(x => x.CabinetId == cabinetId && x.Position == drawerPosition);
                if (drawerInfo == null)
                {
                    _drawers.Add(new DrawerInfo(){CabinetId = cabinetId, Position = drawerPosition});
                }
            }

            // ToArray takes a snapshot, since removing from _drawers while enumerating a query
            // over it would throw InvalidOperationException.
            foreach (var drawerInfo in _drawers.Where(x => x.CabinetId == cabinetId).ToArray())
            {
                if (!drawerPositions.Contains(drawerInfo.Position))
                {
                    _drawers.Remove(drawerInfo);
                }
            }
        }

        /// <summary>
        /// Covers every cabinet, not just one.
        /// </summary>
        public bool HasDrawers => _drawers.Any();

        /// <summary>
        /// Wraps the list in an anonymous object, so the JSON holds a single property named
        /// "_drawers" containing the array.
        /// </summary>
        public string SerializeDrawers()
        {
            return JsonConvert.SerializeObject(new
            {
                _drawers
            });
        }

        /// <summary>
        /// Passes true as the error flag to LogMessage.
        /// </summary>
        private void LogError(string message)
        {
            LogMessage?.Invoke(message, true);
        }

        /// <summary>
        /// Passes false as the error flag to LogMessage.
        /// </summary>
        private void LogInfo(string message)
        {
            LogMessage?.Invoke(message, false);
        }
    }
}
