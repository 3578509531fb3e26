/*
 * Turns input from the key readers (the keystroke scanner window, the Coges key adapter and the
 * fingerprint reader) into login or pre-enrollment notifications, depending on the current
 * listening mode. SetListeningModeAsync decides which readers are active and hooks up the scanner
 * window's key event. Reader events pass their data to ReceiveData: barcode and fingerprint input
 * go through a thread-pool task, while Coges input is passed on directly. In login mode,
 * ReceiveData asks the access-control client for a one-time credential and reports it, or reports
 * the failure. In pre-enrollment mode, it forwards card or Coges data and collects fingerprint
 * samples until enrollment ends.
 */
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Infrastructure.Fingerprint.Abstraction;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Infrastructure;

namespace Eldatix.TorvaNia.Integration.Accessories.Services
{
    internal class ListeningService : IListeningService, IDisposable
    {
        /// <summary>
        /// Polling step used by SetListeningModeAsync while the key window is still starting up.
        /// </summary>
        private readonly static TimeSpan InitializationWait = TimeSpan.FromMilliseconds(100);

        private IAccessControlDailyUseClient DailyUseClient => _dailyUseClientLazy.Value;
        /// <summary>
        /// The factory creates the client on first use, not in the constructor.
        /// </summary>
        private readonly Lazy<IAccessControlDailyUseClient> _dailyUseClientLazy;
        
        private readonly IDailyUseNotificationClient _dailyUseNotificationClient;

        private readonly KeyListeningWindow _keyListenWindow;

        private readonly Lazy<IFingerprintReaderLibrary> _fingerprintReaderLazy;
        private IFingerprintReaderLibrary FingerprintReader => _fingerprintReaderLazy.Value;

        /// <summary>
        /// Fingerprint samples collected during pre-enrollment. The list is cleared when an
        /// enrollment succeeds or fails, and when pre-enrollment is set again with fingerprint
        /// capture allowed.
        /// </summary>
        private readonly List<string> _preEnrollmentFmds = new List<string>();

        public ListeningMode ListeningMode { get; private set; }

        /// <summary>
        /// Card readers through the key window once it is ready, the Coges key reader once its adapter
        /// is started, and the fingerprint reader while one is connected.
        /// </summary>
        public KeyType[] LoginMethods
        {
            // Reading FingerprintReader here creates the fingerprint library on first access,
            // which attaches its event handlers and logs the device information.
            get
            {
                var methods = new List<KeyType>();
                if (_keyListenWindow.IsInitialized) methods.Add(KeyType.Barcode);
                if (_cogesAdapter != null) methods.Add(KeyType.Coges);
                if (FingerprintReader.IsReaderAvailable) methods.Add(KeyType.Fingerprint);
                return methods.ToArray();
            }
        }
        /// <summary>
        /// Null until InitializeCoges assigns it; once set it is never replaced, so the adapter is
        /// created at most once.
        /// </summary>
        private ISecurityKeyAdapter _cogesAdapter;
        /// <summary>
        /// Guards InitializeCoges so that two concurrent mode changes cannot both create an
        /// adapter.
        /// </summary>
        private object _sync = new object();

        public ListeningService(IAccessControlDailyUseClientFactory factory)
        {
            _dailyUseClientLazy = new Lazy<IAccessControlDailyUseClient>(factory.Create);
            _dailyUseNotificationClient = DailyUseNotificationClient.Instance;

            _keyListenWindow = new KeyListeningWindow();
            // Not awaited: the window finishes starting in the background, which is why
            // SetListeningModeAsync polls IsInitialized.
            _keyListenWindow.StartAsync();

            // The library is loaded on first use of FingerprintReader, and its Captured and Error
            // handlers are attached only here. Later mode changes only start or stop capturing.
            _fingerprintReaderLazy = new Lazy<IFingerprintReaderLibrary>(() =>
            {
                var fpReader = FingerprintAdapter.GetFingerprintReaderLibrary();
                fpReader.Captured += FingerprintReader_Captured;
                fpReader.Error += FingerprintReader_Error;

                AccessoriesIntegrationEventSource.Log.Info($"Fingerprint reader runtime library initialized. Device information:{Environment.NewLine}{fpReader.GetDeviceInfo()}");

                return fpReader;
            });
        }

        public async Task SetListeningModeAsync(ListeningMode mode, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Blocks the calling thread, one InitializationWait step at a time, until the key
            // window reports that it is initialized.
            while (!_keyListenWindow.IsInitialized)
            {
                AccessoriesIntegrationEventSource.Log.ListeningInfrastructureIsNotReadyYet(InitializationWait);
                Thread.Sleep(InitializationWait);
            }

            AccessoriesIntegrationEventSource.Log.SettingListingMode(mode.ToString());
            
            ListeningMode = mode;
            // Removes every handler from the window's key event before one is added back below.
            // Without this, repeated mode changes would stack handlers and a single scan would be
            // processed several times.
            ClearInvocationList();

            // Login and pre-enrollment share the same setup. If either flag is set, this branch
            // runs and returns, even when Off is also set.
            if (mode.HasFlag(ListeningMode.PreEnroll) || mode.HasFlag(ListeningMode.LoginKey))
            {
                InitializeCoges();

                _keyListenWindow.SetScanningEnabled = true;
                _keyListenWindow.OnKeySequenceEntered += KeyListenWindow_KeySequenceEntered;
                // Drops keystrokes buffered before this mode change, so they are not read as a new
                // key.
                _keyListenWindow.ClearBuffer();

                // Capture starts only when a reader is connected and the server settings allow
                // fingerprint use. The settings are fetched on every mode change.
                if (FingerprintReader.IsReaderAvailable && (await DailyUseClient.GetSettingsAsync(cancellationToken).ConfigureAwait(false)).CanUseFingerprintReader)
                {
                    FingerprintReader.StartCapturing();
                    if (mode.HasFlag(ListeningMode.PreEnroll))
                    {
                        _preEnrollmentFmds.Clear(); // cancel any ongoing enrollment process
                    }
                }

                return;
            }
            
            // Off stops fingerprint capture under the same reader and settings check, and turns
            // scanning off. The key handler was already removed by ClearInvocationList, and Coges
            // listening keeps running.
            if (mode.HasFlag(ListeningMode.Off))
            {
                if (FingerprintReader.IsReaderAvailable && (await DailyUseClient.GetSettingsAsync(cancellationToken).ConfigureAwait(false)).CanUseFingerprintReader)
                {
                    FingerprintReader.StopCapturing();
                }

                _keyListenWindow.SetScanningEnabled = false;

                return;
            }
        }

        private void InitializeCoges()
        {
            lock (_sync)
            {
                // Already started, so repeated calls do nothing.
                if (_cogesAdapter != null) return;
                try
                {
                    _cogesAdapter = CogesKeyAdapter.GetAdapter();
                    _cogesAdapter.KeyInserted += CogesAdapterKeyInserted;
                    _cogesAdapter.KeyRemoved += CogesAdapterKeyRemoved;
                    _cogesAdapter.StartListnening();
                }
                catch (Exception ex)
                {
                    AccessoriesIntegrationEventSource.Log.Failure($"Coges initialization error (COM '{HardwareSettings.Instance.CogesComPort}'): {ex}");
                }
            }
        }
        

        private void KeyListenWindow_KeySequenceEntered(string keyText)
        {
            // Hands the data to the thread pool so the window's event returns at once.
            Task.Run(() => ReceiveData(keyText, KeyType.Barcode));
        }

        private void FingerprintReader_Captured(FingerprintCaptureEventArgs args)
        {
            // A failed capture is reported but never reaches ReceiveData, so it does not count as
            // an enrollment sample.
            if (args.HasError)
            {
                NotifyFingerprintReaderFailed($"Fingerprint reader capture failed. Capture ignored. Reason: {args.ErrorReason} (fake finger, bad quality, etc.)");
                return;
            }

            Task.Run(() => ReceiveData(args.Fmd, KeyType.Fingerprint));
        }

        private void FingerprintReader_Error(FingerprintErrorEventArgs args)
        {
            NotifyFingerprintReaderFailed(args.Exception?.ToString());
        }

        /// <summary>
        /// The notifications depend on the mode at the moment of failure: pre-enrollment gets a
        /// read failure and login gets a fingerprint login failure. Both are sent when both flags
        /// are set.
        /// </summary>
        private void NotifyFingerprintReaderFailed(string message)
        {
            AccessoriesIntegrationEventSource.Log.Info(message);
            if (ListeningMode.HasFlag(ListeningMode.PreEnroll))
            {
                _dailyUseNotificationClient.NotifyFingerprintReadFailed();
            }
            if (ListeningMode.HasFlag(ListeningMode.LoginKey))
            {
                NotifyLoginFailed(KeyType.Fingerprint);
            }
        }

        /// <summary>
        /// Being async void, this cannot be awaited, so it handles its own exceptions. When
        /// LoginKey and PreEnroll are both set, one input runs through both branches.
        /// </summary>
        public async void ReceiveData(string data, KeyType keyType)
        {
            // Null input, or input that arrives while neither login nor pre-enrollment is active,
            // is logged and dropped.
            if (data == null || (!ListeningMode.HasFlag(ListeningMode.LoginKey)) && !ListeningMode.HasFlag(ListeningMode.PreEnroll))
            {
                AccessoriesIntegrationEventSource.Log.DataReceivedToTheListeningServiceButNoConsumerIsInterested(data, keyType.ToString());
                return;
            }
            
            try
            {
                if (ListeningMode.HasFlag(ListeningMode.LoginKey))
                {
                    try
                    {
                        var oneTimeCredential = await DailyUseClient.CreateOneTimeAccessAsync(data, (int)keyType).ConfigureAwait(false);

                        _dailyUseNotificationClient.NotifyExternalAuthentication(oneTimeCredential.Key, oneTimeCredential.Password);
                    }
                    catch (OneTimeAccessException ex)
                    {
                        NotifyOneTimeAccessException(ex, data, keyType);
                    }
                    catch (Exception ex) when (ex.InnerException is OneTimeAccessException innerOneTimeAccessException)
                    {
                        NotifyOneTimeAccessException(innerOneTimeAccessException, data, keyType);
                    }
                    catch (Exception ex) when (ex is AggregateException aggregateException && aggregateException.Flatten().InnerException is OneTimeAccessException innerOneTimeAccessException)
                    {
                        NotifyOneTimeAccessException(innerOneTimeAccessException, data, keyType);
                    }
                    catch(Exception ex)
                    {
                        AccessoriesIntegrationEventSource.Log.Failure(ex);
                        NotifyLoginFailed(keyType);
                    }
                }

                if (ListeningMode.HasFlag(ListeningMode.PreEnroll))
                {
                    if (keyType == KeyType.Barcode)
                    {
                        _dailyUseNotificationClient.NotifyCardData(data);
                    }
                    if (keyType == KeyType.Coges)
                    {
                        _dailyUseNotificationClient.NotifyCogesData(data);
                    }
                    if (keyType == KeyType.Fingerprint)
                    {
                        // The first three samples are only stored. From the fourth on, each new
                        // sample is added and the whole list goes to Enroll. For example, samples
                        // 1 to 3 bring the count to 3 with a success notice each, and sample 4
                        // brings it to 4 and calls Enroll with four samples.
                        if (_preEnrollmentFmds.Count < 3)
                        {
                            _preEnrollmentFmds.Add(data);
                            _dailyUseNotificationClient.NotifyFingerprintReadSuccess();
                        }
                        else
                        {
                            _preEnrollmentFmds.Add(data);
                            try
                            {
                                var enrollmentResult = FingerprintReader.Enroll(_preEnrollmentFmds.ToArray());

                                // Result codes other than the three below leave the samples in
                                // place and send no notification.
                                switch (enrollmentResult.Result)
                                {
                                    case EnrollmentResultCode.Success:
                                        _preEnrollmentFmds.Clear();
                                        _dailyUseNotificationClient.NotifyFingerprintData(enrollmentResult.Fmd);
                                        break;
                                    // Ok keeps the samples, so the next capture adds one more and
                                    // Enroll runs again on the longer list.
                                    case EnrollmentResultCode.Ok:
                                        _dailyUseNotificationClient.NotifyFingerprintReadSuccess();
                                        break;
                                    // Too few usable samples, so the list is reset and the user
                                    // starts over.
                                    case EnrollmentResultCode.NotEnoughSampleForEnroll:
                                        _preEnrollmentFmds.Clear();
                                        _dailyUseNotificationClient.NotifyFingerprintReadFailed();
                                        break;
                                }
                            }
                            catch (FingerprintLibraryException ex)
                            {
                                // A library error also resets the collection so the next sample
                                // starts a new enrollment.
                                _preEnrollmentFmds.Clear();
                                _dailyUseNotificationClient.NotifyFingerprintReadFailed();
                                AccessoriesIntegrationEventSource.Log.Info($"Enrollment reset due to unknown error: {Environment.NewLine}{ex}");
                            }
                        }

                       
                    }
                }
            }
            catch (Exception ex)
            {
                AccessoriesIntegrationEventSource.Log.Failure(ex);
            }
        }

        /// <summary>
        /// Maps the server's message key to a phrase for the log. Any key other than the two known
        /// ones is logged as a plain request failure.
        /// </summary>
        private void NotifyOneTimeAccessException(OneTimeAccessException ex, string data, KeyType keyType)
        {
            // Log that we could not transform incoming data into a One Time Login Key
            var failureReason = ex.MessageKey == "FingerprintMultipleUsersIdentification" ? "is assigned to multiple users" : ex.MessageKey == "UserKeyNoMatchFound" ? "is not assigned to any user" : "request failed";
            AccessoriesIntegrationEventSource.Log.ReceivedDataCannotToTransformedToOneTimeLoginKeyNotFound(
                data,
                keyType.ToString(),
                failureReason);
            // Notify about the authentication failure

            NotifyLoginFailed(keyType);
        }

        /// <summary>
        /// Sends the failure message key that matches the key type; any other key type sends
        /// nothing.
        /// </summary>
        private void NotifyLoginFailed(KeyType keyType)
        {
            switch (keyType)
            {
                case KeyType.Barcode:
                    _dailyUseNotificationClient.NotifyExternalAuthenticationFailed("CardLoginFailed");
                    break;
                case KeyType.Coges:
                    _dailyUseNotificationClient.NotifyExternalAuthenticationFailed("CogesLoginFailed");
                    break;
                case KeyType.Fingerprint:
                    _dailyUseNotificationClient.NotifyExternalAuthenticationFailed("FingerprintLoginFailed");
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as KeyListenWindow_KeySequenceEntered, but for the (object, KeyEventArgs)
        /// event signature.
        /// </summary>
        private void OnKeySequenceEntered(object sender, KeyEventArgs e)
        {
            Task.Run(() => ReceiveData(e.Key, KeyType.Barcode));
        }

        private void CogesAdapterKeyInserted(object sender, KeyEventArgs e)
        {
            AccessoriesIntegrationEventSource.Log.CogesAdapterKeyChange("Inserted", GetCogesKeyDescription(e.Key));
            // Called directly rather than through Task.Run, so ReceiveData runs on the adapter's
            // event thread until its first await.
            ReceiveData(e.Key, KeyType.Coges);
        }

        private void CogesAdapterKeyRemoved(object sender, KeyEventArgs e)
        {
            AccessoriesIntegrationEventSource.Log.CogesAdapterKeyChange("Removed", GetCogesKeyDescription(e.Key));
            // Key removal is reported whatever the listening mode.
            _dailyUseNotificationClient.NotifyCogesRemoved();
        }

        private void ClearInvocationList()
        {
            // OnKeySequenceEntered is a delegate exposed by the window, so its subscribers can be
            // read and removed one by one.
            if (_keyListenWindow != null && _keyListenWindow.OnKeySequenceEntered != null)
            {
                foreach (var @delegate in _keyListenWindow.OnKeySequenceEntered.GetInvocationList())
                {
                    _keyListenWindow.OnKeySequenceEntered -= (KeyListeningWindow.KeySequenceEnteredDelegate)@delegate;
                }
            }
        }

        public void Dispose()
        {
            // Releases the Coges adapter and the key window; the fingerprint library is not
            // touched here.
            if (_cogesAdapter != null)
            {
                _cogesAdapter.StopListnening();
                _cogesAdapter.Dispose();
            }

            if (_keyListenWindow != null)
            {
                ClearInvocationList();
                _keyListenWindow.Dispose();
            }
        }

        private string GetCogesKeyDescription(string cogesKey)
        {
            // Masks the key for logging down to its last three characters, so "ABCDEF12" becomes
            // "...F12". Blank keys and keys of up to two characters are logged unchanged.
            if (string.IsNullOrWhiteSpace(cogesKey) || cogesKey.Length <= 2)
            {
                return cogesKey;
            }
            return "..." + cogesKey.Substring(cogesKey.Length - 3);
        }
    }
}
