using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.Infrastructure.Url;

namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    public class KardexAdapter : AdapterBase
    {
        private readonly SemaphoreSlim _fetchSync = new SemaphoreSlim(1, 1);
        private CancellationTokenSource _fetchTokenSource = new CancellationTokenSource();
        private CancellationTokenSource _tokenSource;

        private Kardex _kardex;
        private KardexCommandBuilder _commandBuilder = new KardexCommandBuilder();
        private KardexEventParams _currentEvent;
        private FetchModuleCounter _fetchCounter = new FetchModuleCounter();
        private int TCPPortNo = 15008;

        private string ipAddressWithPort;
        private string IPAddress;

        private bool _finishInAction = false;
        private bool _actionRequiredEntered;
        private object _sync = new object();
        private const string ShowInstructionsDesc = "Follow SFI instructions";

        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = GetName() + ": IP address '" + settings.IPAddress + "' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            ipAddressWithPort = settings.IPAddress;
            IPAddress = NetHelper.GetIPAddress(settings.IPAddress);
            TCPPortNo = NetHelper.GetPortNo(settings.IPAddress) ?? 15008;

            if (_kardex == null)
            {
                _kardex = new Kardex();
            }

            _kardex.IPAddress = IPAddress;
            _kardex.PortNo = TCPPortNo;

            VendingMachinesEventSource.Log.Info(GetName() + " was initialized");
            return true;
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            if (string.IsNullOrWhiteSpace(IPAddress) ||
                (!string.IsNullOrWhiteSpace(request.IPAddress) && ipAddressWithPort != request.IPAddress))
            {
                return false;
            }
            return base.IsInitialized(request);
        }

        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            base.ValidatePickLocations(operationSettings, true, true, GetName());

            if (operationSettings.PickLocations.Count() > 1)
            {
                var uniqueMachines = operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count();

                if (uniqueMachines > 1) throw new Exception(GetName() + ": pick from more locations is allowed for one module only (" + string.Join(",", operationSettings.PickLocations.Select(x => x.Location)) + ").");
            }
        }



        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            KardexEventParams kardexEvent = null;

            if (operationType == OperationType.Lock ||
                operationType == OperationType.Open ||
                operationType == OperationType.CancelPickMany ||
                operationType == OperationType.ShowLocation)
            {
                ValidatePickLocations(operationSettings);
                kardexEvent = GetEvent(operationSettings);
            }

            switch (operationType)
            {
                case OperationType.Lock:
                    return LockLocation(kardexEvent);
                case OperationType.Open:
                    return OpenLocation(kardexEvent);
                case OperationType.CancelPickMany:
                    return CancelPickMany(kardexEvent);
                case OperationType.ShowLocation:
                    return ShowLocation(kardexEvent.PickLocations?.First(), kardexEvent.Location, kardexEvent.ItemIdentification);
                case OperationType.ActionRequired:
                    return TrackActionRequired((string)operationSettings.MessageContext);
                case OperationType.ActionDone:
                    return OnActionDone();
                case OperationType.Finish:
                    bool dispose = (operationSettings.Reason?.ToLower() == "dispose");
                    return OnFinish(operationSettings.ColumnId, dispose);
                case OperationType.FetchModuleMachine:
                    return FetchTray(operationSettings.ColumnId, operationSettings.TransactionId);
                default:
                    throw new ArgumentNullException(GetName() + ": Not implemented operation operationType");
            }
        }

        public bool TrackActionRequired(string message)
        {
            if (_tokenSource?.IsCancellationRequested ?? false)
            {
                return true;
            }

            // Tracking CANCEL button in SFI
            if ((_kardex.ProcessingOrder?.ToLower().IndexOf("inventory")) > -1)
            {
                // Do nothing 
            }
            else if (_kardex.IsWaitingOnConfirmCancel)
            {
                // Legacy mode
                _kardex.AllowMachineAction = false;

                _actionRequiredEntered = true;

                _kardex.SaveState(null);
                _kardex.ShowLocation(addr: null, description: string.IsNullOrWhiteSpace(message) ? ShowInstructionsDesc : message);
            }
            else
            {
                _kardex.AllowMachineAction = false;
                _kardex.PickTray(
                _commandBuilder.ADDR,
                _commandBuilder.TRAY,
                _commandBuilder.ART,
                _commandBuilder.QUANT,
                null,
                _commandBuilder.MPOS,
                _commandBuilder.MPOS2,
                _commandBuilder.ORDER,
                ShowInstructionsDesc);

                if (!_kardex.IsTrayArrivedResponseCorrent() && !_kardex.IsCanceled())
                {
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = GetName() + ": general error at request";
                    VendingMachinesEventSource.Log.Failure(GetName() + ": Invalid machine response '" + _kardex.Responses + "'");

                    return false;
                }

                var tresult = _kardex.WaitForConfirmOrCancel(_tokenSource);

                ProcessResult(tresult, _currentEvent);
            }

            return true;
        }

        private bool OnActionDone()
        {
            _kardex.AllowMachineAction = true;
            _kardex.ShowLocation(addr: null, description: string.Empty);
            return true;
        }

        protected override bool OnFinish(string columnId, bool dispose)
        {
            try
            {
                _finishInAction = true;
                _actionRequiredEntered = false;

                _kardex.WaitShowLocationFinished();

                _kardex.AllowMachineAction = true;
                _kardex.CanCancel = true;
                _kardex.StopKeepAlive();

                if (dispose)
                {
                    _fetchTokenSource.Cancel();
                }

                // wait to finish fetch if any in action
                _fetchSync.Wait();
                try
                {
                    SendConfirm(_commandBuilder.ADDR);

                    if (dispose)
                    {
                        _kardex.ReturnTray(_commandBuilder.ADDR);
                    }
                }
                finally
                {
                    _fetchSync.Release();
                }
            }
            finally
            {
                _finishInAction = false;
            }
            return true;
        }

        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);
            RemoveEvents();
            return OpenLocation(GetEvent(operationSettings));
        }

        public void SendConfirm(string address)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Sending confirmation for '" + address + "'");
            _kardex.ConfirmAction(address);
        }

        public void SendCancel(string address)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Sending cancellation");
            _kardex.CancelAction(address, 0);
        }

        public void CleanOpenings(string address)
        {
            _kardex.ClearOpenings(address);
        }

        public bool FetchTray(string columnName, string transactionId)
        {
            var columnSplits = columnName?.Split(separator: new string[]{";"}, options: StringSplitOptions.RemoveEmptyEntries);
            if (columnSplits == null || columnSplits.Length != 2)
            {
                throw new Exception(GetName() + ": invalid parameter '" + columnName + "' for FetchTray operation.");
            }
            string address = columnSplits[0];
            if (!int.TryParse(columnSplits[1], out int trayNumber))
            {
                throw new Exception(GetName() + ": invalid tray number '" + columnSplits[1] + "' for FetchTray operation");
            }
            if (!_fetchCounter.Acquire(columnName, transactionId))
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": column '" + columnName +"' is already fetching ...");
                return true;
            }

            var fetchTokenSource = new CancellationTokenSource();
            var oldFetchTokenSource = Interlocked.Exchange(ref _fetchTokenSource, fetchTokenSource);
            oldFetchTokenSource.Cancel();
            try
            {
                _fetchSync.Wait(fetchTokenSource.Token);
                try
                {
                    _kardex.Reconnect();

                    SendConfirm(address);
                    VendingMachinesEventSource.Log.Info($"{GetName()}: fetching tray '{trayNumber}'");

                    _kardex.ClearOpenings(address);
                    _kardex.PickTray(
                        address: address,
                        trayId: trayNumber,
                        trayName: string.Empty,
                        quantity: 0,
                        lightPosition: LaserLightPosition.Empty,
                        mPosition: 0,
                        mPosition2: 0,
                        orderId: string.Empty,
                        description: string.Empty);

                    if (!_kardex.IsTrayArrivedResponseCorrent())
                    {
                        ErrorToken = "OpenLocationFailed";
                        ErrorDescription = GetName() + ": general error at request";
                        VendingMachinesEventSource.Log.Failure(GetName() + ": Invalid machine response '" + _kardex.Responses + "'");

                        return false;
                    }
                }
                finally
                {
                    transactionId = _fetchCounter.Release(columnName, transactionId);
                    _fetchSync.Release();
                }
            }
            catch (OperationCanceledException)
            {
                _fetchCounter.Release(columnName, transactionId);
                return true;
            }

            FireEvent(EventType.FetchModuleMachine, new EventParams
            {
                Location = columnName,
                TransactionId = transactionId
            });

            return true;
        }

        private bool OpenLocation(KardexEventParams @event)
        {
            WaitOnFinishDone();
            _kardex.Reconnect();
            _actionRequiredEntered = false;
            _kardex.AllowMachineAction = !IsInventory(@event.Reason);
            _kardex.CanCancel = @event.CanCancel;

            SendConfirm(@event.PickLocations.First().OpeningAddress);

            lock (_sync)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: open location {@event.Location} for item '{@event.ItemId}':'{@event.ItemIdentification}'");

                _tokenSource?.Dispose();
                _tokenSource = new CancellationTokenSource();

                var loc = @event.PickLocations.First();

                // prepare command builder
                UpdateCommand(@event);

                #region erase openings

                _kardex.ClearOpenings(loc.OpeningAddress);
                  
                #endregion

                // check if cancellation  waiting on
                if (_tokenSource.IsCancellationRequested)
                {
                    FireEvent(EventType.OpenLocationRequest, @event);
                    FireNextEvent();
                    return true;
                }
                     
                FireEvent(EventType.OpenLocationRequestCommandSent, @event);

                _kardex.PickTray(
                       loc.OpeningAddress,
                       loc.TrayNo,
                       GetItemName(@event),
                       loc.Quantity,
                       GetLightPosition(@event),
                       loc.MPosition,
                       loc.MPosition2,
                       @event.Reason,
                       GetDescription(@event.Reason));

                if (!_kardex.IsTrayArrivedResponseCorrent() && !_kardex.IsCanceled())
                {
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = GetName() + ": general error at request";
                    VendingMachinesEventSource.Log.Failure(GetName() + ": Invalid machine response '" + _kardex.Responses + "'");

                    return false;
                }

                _currentEvent = @event;

                FireEvent(EventType.OpenLocationRequest, @event);
                FireEvent(EventType.OpenLocationRequestCommandAccepted, @event);

                var tresult = _kardex.WaitForConfirmOrCancel(_tokenSource);

                ProcessResult(tresult, @event);

                return true;
            }
        }

        private void ProcessResult(ManipulationResultType resultType, KardexEventParams @event)
        {
            if (resultType == ManipulationResultType.Canceled)
            {
                if (_actionRequiredEntered)
                {
                    AddEvent(EventType.SetMachineTrayLocked, @event);
                    FireEvent(EventType.OpenLocationRequestDispensingCanceled, @event);
                }
                else
                {
                    FireEvent(EventType.SetMachineTrayLocked, @event);
                }

                return;
            }

            if (resultType == ManipulationResultType.Timeout)
            {
                if (_actionRequiredEntered)
                {
                    AddEvent(EventType.SetMachineTrayLocked, @event);
                    FireEvent(EventType.OpenLocationRequestDispensingCanceled, @event);
                }
                else
                {
                    FireEvent(EventType.OpenLocationRequestFailed, @event);
                }

                return;
            }

            if (resultType == 0)
            {
                FireEvent(EventType.OpenLocationRequestFailed, @event);
            }
        }

        private void UpdateCommand(KardexEventParams @event)
        {
            _commandBuilder.ADDR = @event.PickLocations.First().OpeningAddress;
            _commandBuilder.TRAY = @event.PickLocations.First().TrayNo;
            _commandBuilder.QUANT = @event.PickLocations.First().Quantity;
            _commandBuilder.ART = GetItemName(@event);
            _commandBuilder.ORDER = @event.Reason;
            _commandBuilder.DESC = GetDescription(@event.Reason);
        }

        private bool ShowLocation(PickLocation pick,string location, string item)
        {
            if (string.IsNullOrWhiteSpace(item))
            {
                // No light for empty slot
                return true;
            }

            VendingMachinesEventSource.Log.Info(GetName() + ": ShowLocation required for location '" + location + "' and item '" + item + "'");

            _kardex.ShowLocation(
                lightPos: pick?.LightPosition,
                mPosition: pick?.MPosition, 
                mPosition2: pick?.MPosition2, 
                addr: item,
                description: ShowInstructionsDesc);

            return true;
        }

        private bool LockLocation(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for lock for '" + @event.HardwareAddress + "' (location: " + @event.Location);

            _actionRequiredEntered = false;
            AddEvent(EventType.SetMachineTrayLocked, @event);
            SetCancelRequired();

            return true;
        }

        private bool CancelPickMany(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for Cancel PickMany (hwAddress: " + @event.HardwareAddress + ", location: " + @event.Location + ")");
            FireNextEvent();
            return LockLocation(@event);
        }

        private void WaitOnFinishDone()
        {
            var timeout = 200;
            while (_finishInAction)
            {
                Thread.Sleep(100);
                if (--timeout <= 0) return;
            }
        }

        private KardexEventParams GetEvent(PickOperationSettings operationSettings)
        {
            var loc = operationSettings.PickLocations.First();

            return new KardexEventParams
            {
                Location = loc.Location,
                LocationId = loc.LocationId,
                HardwareAddress = loc.HardwareAddress,
                Quantity = loc.Quantity,
                ItemId = loc.ItemId,
                LocationRule = loc.LocationRule,

                Reason = operationSettings.Reason,
                CanCancel = operationSettings.CanCancel,
                ItemIdentification = loc.ItemIdentification,
                TransactionId = operationSettings.TransactionId,
                PickLocations = operationSettings.PickLocations.Select(x => PickLocation.Parse(x.Location, x.ItemIdentification, x.Quantity)).ToArray()
            };
        }

        private void SetCancelRequired()
        {
            try
            {
                _tokenSource?.Cancel();
            }
            catch (Exception exc)
            {
                VendingMachinesEventSource.Log.Failure(GetName() + ": " + exc.Message);
            }
        }

        private string GetDescription(string reason)
        {
            if (IsInventory(reason))
            {
                return ShowInstructionsDesc;
            }

            return string.Empty;
        }

        private string GetItemName(KardexEventParams kardexEvent)
        {
            if (IsInventory(kardexEvent.Reason) && kardexEvent.PickLocations.Length > 1)
            {
                return string.Empty;
            }

            return kardexEvent.PickLocations.First().Item;
        }

        private LaserLightPosition GetLightPosition(KardexEventParams kardexEvent)
        {
            if (IsInventory(kardexEvent.Reason) && kardexEvent.PickLocations.Length > 1)
            {
                return LaserLightPosition.Empty;
            }

            return kardexEvent.PickLocations.First().LightPosition;
        }

        private bool IsInventory(string reason)
        {
            return reason == "Inventory" || reason == "Adjustment";
        }

        public override void Dispose()
        {
            _kardex?.Dispose();
            _tokenSource?.Dispose();
        }

        protected override string GetName()
        {
            return "KardexAdapter [" + Description() + "]";
        }
    }
}
