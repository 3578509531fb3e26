/*
 * Single-instance WPF entry point for the manager GUI: OnStartupFirstInstance asks the console
 * tool to exit, hooks global exception handlers, initializes the application and composes this
 * object's MEF imports. OnStartup then applies the brand skin and picks a startup mode from the
 * command line. The modes are the regular main window, a simple auto-update window, or the main
 * window continuing an installation from a saved state folder. Actions queued in a list run in
 * OnExit, which is how the continue mode deletes its folder. Dispatcher and AppDomain exceptions
 * all go to HandleException, which flattens nested messages and tries a window, a popup, then a
 * message box in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using CommandLine;
using Eldatix.AP.SingleInstanceApplication;
using Eldatix.AP.Presentation.Skins;

using Eldatix.CD.Logging.Export;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Logging;
using Loc = Eldatix.CD.Manager.Gui.Localization.LocalizedStrings;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;
using Eldatix.CD.Manager.Common.Helpers;

namespace Eldatix.CD.Manager.Gui
{
	public partial class App : SingleInstanceWpfApplication
	{
		/// <summary>
		/// Serializes HandleException so that exceptions raised on several threads show their
		/// dialogs one at a time.
		/// </summary>
		static readonly object ExceptionLock = new object();

		/// <summary>
		/// The ErrorDialogType app setting can pin one of these choices; when it is missing or
		/// unparsable, HandleException tries them in the order listed.
		/// </summary>
		enum ErrorDialogType
		{
			Window,
			Popup,
			MessageBox,
		};

		protected override int OtherInstanceRunningExitCode => ManagerApplication.OtherInstanceRuningExitCode;

		/// <summary>
		/// Copied from the initialization result; together with _isElevated it decides in
		/// CheckElevatedModeifNeeded whether the app must stop.
		/// </summary>
		bool _elevationRequired;
		bool _isElevated;
		SingletonApplication _singletonApplication;
		/// <summary>
		/// Cleanup callbacks that OnExit runs in insertion order; ContinueAfterRestartAsync adds
		/// one that deletes the installer state folder.
		/// </summary>
		readonly List<Action> _onAppExitActions = new List<Action>();

		#region Dependency Injection

		/// <summary>
		/// Lazy imports are filled by ComposeParts, and each object is built only when a startup
		/// mode or an error dialog first reads Value.
		/// </summary>
		[Import]
		Lazy<INavigationService> _navigationService;

		[Import]
		Lazy<MainWindow> _mainWindow;

		[Import]
		Lazy<AutoUpdateWindow> _autoUpdateWindow;

		[Import]
		IInstaller _installer;

		[Import]
		Lazy<ErrorViewModel> _errorViewModel;

		/// <summary>
		/// Kept after startup so OnStartUp can fetch GlobalConfiguration from it later.
		/// </summary>
		CompositionContainer _compositionContainer;

		#endregion

		/// <summary>
		/// Can not allow the AppDomain. UnhandledException to rethrow exception as this'll cause the app to crash. Thus we defend catch the exception in the global
		/// AppDomain. UnhandledException event
		/// </summary>
		private bool _initializationExceptionThrown;

		/// <summary>
		/// {AppName}.exe - as all instances of tool has {AppName} constant and only appname differs
		/// </summary>
		private App()
			: base("Eldatix.CD.Manager.Gui", SingleAppInstanceMode.OnlyIfSameAppLocationRunning)
		{

		}

		[STAThread]
		public static void Main(params string[] args)
		{
			var app = new App();
			app.InitializeComponent();
			app.Run();
		}

		/// <summary>
		/// Handlers are registered before ManagerApplication.Initialize, so an exception thrown
		/// during initialization still reaches HandleException.
		/// </summary>
		protected override void OnStartupFirstInstance(SingletonApplication singletonApplication, string[] args)
		{
			SingletonApplication.ExitFirstInstance(SingleAppInstanceMode.OnlyIfSameAppLocationRunning,
				"Eldatix.CD.Manager.Console");
			RegisterUnhandledExceptionHandler();

			try
			{
				// Check command line arguments to see if running with auto update parameter
				var initResult = ManagerApplication.Initialize<Options>(typeof(App).Assembly, singletonApplication, args, ShowSplashScreen);

				_compositionContainer = initResult.CompositionContainer;
				// Fills the [Import] fields of this App; every later step relies on them.
				_compositionContainer.ComposeParts(this);
				_elevationRequired = initResult.ElevationRequired;
				_isElevated = initResult.IsElevated;
				_singletonApplication = singletonApplication;
			}
			catch
			{
				// This flag makes OnStartup return early instead of building UI with unfilled
				// imports, while the rethrown exception goes to the registered handlers.
				_initializationExceptionThrown = true;
				throw;
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
				if (_initializationExceptionThrown)
				{
					return;
				}

				// The skin and the shared style and template resources must be loaded before
				// OnStartUp creates any window.
				ThemedWindow.ApplySkin(GlobalConfiguration.Brand.Id);
				ThemedWindow.LoadResource(new Uri("Resources/Styles.xaml", UriKind.Relative));
				ThemedWindow.LoadResource(new Uri("Resources/Templates.xaml", UriKind.Relative));
				RestartManager.PromptBeforeRestart += RestartManager_PromptBeforeRestart;

				// OnStartUp is async void, so it returns at its first await and base.OnStartup
				// runs while the window is still initializing; exceptions it throws after that
				// point come through the dispatcher handler, not the catch blocks below.
				OnStartUp(e.Args);
				base.OnStartup(e);
			}
			catch (CompositionException ex)
			{
				ManagerEventSource.Log.StartupError(ex);
				throw;
			}
			catch (Exception ex)
			{
				ManagerEventSource.Log.StartupError(ex);
				throw;
			}
		}

		private static void ShowSplashScreen(Assembly assembly, string brandResName)
		{
			var splash = new SplashScreen(assembly, brandResName);
			splash.Show(true);
		}

		private void RestartManager_PromptBeforeRestart(object sender, EventArgs e)
		{
			MessageBox.Show(LocalizedStrings.WindowsRestartPrompt, LocalizedStrings.Information);
		}

		/// <summary>
		/// With no arguments the regular UI is shown; arguments the parser rejects have their error
		/// tags logged and shut the app down.
		/// </summary>
		private async void OnStartUp(string[] args)
		{
			if (args.Length != 0)
			{
				ParserResult<Options> options = Parser.Default.ParseArguments<Options>(args);
				if (options.Errors.Any())
				{
					string allErrors = string.Join(", ", options.Errors.Select(x => x.Tag.ToString()));

					ManagerEventSource.Log.StartupError($"Invalid command line arguments: (errors: {allErrors})");
					Shutdown();
					return;
				}

				// Run in quiet mode (auto update)
				Options argOptions = options.Value;
				_installer.Options.StartClient = argOptions.StartClient;
				// Downloading from the installation source is the default, and only the simple
				// auto-update path replaces it with the forcepackagedownload flag.
				_installer.Options.ForcePackageDownloadFromInstallationSource = true;

				if (argOptions.AutoUpdate || argOptions.ForceAutoUpdate)
				{
					GlobalConfiguration globalConfiguration = _compositionContainer.GetExportedValue<GlobalConfiguration>();

					// For example, autoupdate with both client and server installed goes to
					// ShowRegularUI, while forceautoupdate always takes the simple window.
					if (argOptions.ForceAutoUpdate || (globalConfiguration.InstallerSettings.IsClientInstalled && !globalConfiguration.InstallerSettings.IsServerInstalled))
					{
						// only client -> auto update in simple UI
						_installer.Options.ForcePackageDownloadFromInstallationSource = argOptions.ForcePackageDownload;
						await RunAutoUpdate();
					}
					else
					{
						// both client and server installed -> show standard UI
						await ShowRegularUI();
					}
				}
				// Continue auto update or retry after restart
				else if (!string.IsNullOrEmpty(argOptions.RunFrom))
				{
					// The main window is shown first because ContinueAfterRestartAsync hands the
					// folder to it.
					await ShowRegularUI();
					await ContinueAfterRestartAsync(argOptions.RunFrom, argOptions.InstallationContinuesAfterWindowsRestart);
				}
				// In any other case, show the normal GUI
				else
				{
					await ShowRegularUI();
				}
			}
			else
			{
				await ShowRegularUI();
			}
		}

		/// <summary>
		/// An action that throws stops the later ones and the exit log, which is why the queued
		/// folder deletion swallows its own errors.
		/// </summary>
		protected override void OnExit(ExitEventArgs e)
		{
			ManagerEventSource.Log.CleaningBeforeAppExit();
			foreach (Action onExitAction in _onAppExitActions)
			{
				onExitAction();
			}

			ManagerEventSource.Log.Exit(e.ApplicationExitCode);

			base.OnExit(e);
		}

		/// <summary>
		/// It runs after a window has been shown, so the error has a host.
		/// </summary>
		private void CheckElevatedModeifNeeded()
		{
			if (_elevationRequired && !_isElevated)
			{
				_navigationService.Value.ShowError(LocalizedStrings.Error, Eldatix.CD.Manager.Localization.LocalizedStrings.ProcessNotElevatedError);
				_singletonApplication.Exit(ManagerApplication.NotElevatedExitCode);
			}
		}

		private async Task ShowRegularUI()
		{
			ManagerEventSource.Log.Starting("Starting in standard mode");

			// Regular mode delays the finishing installation step, whereas auto-update mode sets
			// it to false.
			_installer.Options.DelayedFinishInstallationStep = true;
			// Setting this as MainWindow is what lets HandleException use the in-window error
			// view.
			MainWindow = _mainWindow.Value;
			_mainWindow.Value.Show();
			await _mainWindow.Value.Initialize();
			_mainWindow.Value.AssureShowsOnTop();

			ManagerEventSource.Log.Started();
			CheckElevatedModeifNeeded();
		}

		private async Task RunAutoUpdate()
		{
			ManagerEventSource.Log.Starting("Starting in 'autoupdate (simple UI)' mode ");

			_installer.Options.DelayedFinishInstallationStep = false;
			MainWindow = _autoUpdateWindow.Value;
			_autoUpdateWindow.Value.Show();
			ManagerEventSource.Log.Started();
			// The elevation check is made before the update is awaited.
			CheckElevatedModeifNeeded();

			await _autoUpdateWindow.Value.RunAutoUpdate();
		}

		private async Task ContinueAfterRestartAsync(string folderPath, bool continueAfterWindowsRestart)
		{
			ManagerEventSource.Log.Starting("Starting in 'continue installation after restart' mode");

			// If the folder is empty or missing, or the main window's continuation throws, the
			// error is logged and the app shuts down without queuing the cleanup.
			folderPath = ParsePathArgument(folderPath);

			if (string.IsNullOrEmpty(folderPath))
			{
				ManagerEventSource.Log.StartupError($"Installer temporary state directory not provided");
				Shutdown();
				return;
			}
			if (!Directory.Exists(folderPath))
			{
				ManagerEventSource.Log.StartupError($"Installer temporary state directory does not exist: '{folderPath}'");
				Shutdown();
				return;
			}

			try
			{
				await _mainWindow.Value.ContinueAfterRestartAsync(folderPath, continueAfterWindowsRestart);
			}
			catch (Exception ex)
			{
				ManagerEventSource.Log.StartupError(ex);
				Shutdown();
				return;
			}

			// Deletion is queued only after the continuation succeeds, and it runs at app exit.
			_onAppExitActions.Add(() =>
			{
				try
				{
					if (Directory.Exists(folderPath))
					{
						DirectoryHelper.DeleteDirectory(folderPath);
					}
				}
				catch
				{
					// nothing to do here
				}
			});
		}

		/// <summary>
		/// Removes quotes surrounding argument
		/// </summary>
		/// <param name="cmdLineArgument">the cmd line argument</param>
		/// <returns>unquoted value</returns>
		private static string ParsePathArgument(string cmdLineArgument)
		{
			// The regex strips one optional leading quote and one optional trailing quote, single
			// or double, which need not match: "C:\tmp" becomes C:\tmp and 'x" becomes x.
			if (string.IsNullOrEmpty(cmdLineArgument))
			{
				return null;
			}

			var trimRegex = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			return trimRegex.Replace(cmdLineArgument, "$1");
		}

		private void RegisterUnhandledExceptionHandler()
		{
			// All exceptions
			AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledException;

			// Wpf exceptions
			DispatcherUnhandledException += App_DispatcherUnhandledException;
		}

		/// <summary>
		/// handle any exceptions in wpf
		/// </summary>
		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			HandleException(e.Exception);

			// Marking the exception handled keeps WPF from ending the app after the dialog.
			e.Handled = true;
		}

		private void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// A thrown object that is not an Exception arrives as null and is replaced with a
			// generic ApplicationException.
			HandleException(e.ExceptionObject as Exception);
		}

		private void HandleException(Exception ex)
		{
			lock (ExceptionLock)
			{
				if (ex == null)
				{
					ex = new ApplicationException("UnexpectedError");
				}

				var title = Loc.Error;
				bool isCritical = false;

				string message;
				try
				{
					// If flattening the chain fails, the top-level message is used instead.
					message = ProcessInnerExceptions(ex, out isCritical);
				}
				catch
				{
					message = ex.Message;
				}

				ErrorDialogType? dialogType = GetErrorDialogType();

				var window = new Action<string, string>((aTitle, aMessage) =>
				{
					// The in-window view is used only while the regular MainWindow is the app's
					// main window and the setting names no other dialog; throwing makes
					// TryShowError move on, so auto-update mode falls through to the popup.
					if (!(MainWindow is MainWindow) || (dialogType.HasValue && dialogType.Value != ErrorDialogType.Window))
					{
						throw new Exception("This error dialog will not be used");
					}

					Current.Dispatcher.Invoke(() =>
					{
						_errorViewModel.Value.Message = aMessage;
						_navigationService.Value.NavigateToView<ErrorWindow>(NavigationAnimation.SwipeLeft);
					});

					// A critical exception ends the process with code 1000 once the error has been
					// shown.
					if (isCritical)
					{
						Environment.Exit(1000);
					}
				});

				var popup = new Action<string, string>((aTitle, aMessage) =>
				{
					if (dialogType.HasValue && dialogType.Value != ErrorDialogType.Popup)
					{
						throw new Exception("This error dialog will not be used");
					}

					_navigationService.Value.ShowError(aTitle, aMessage);

					if (isCritical)
					{
						Environment.Exit(1000);
					}
				});

				// This is the last resort and ignores the setting: it offers a log export, then
				// always exits with code 1000. Being async, the delegate returns at its first
				// await, so TryShowError reports success from that point.
				Action<string, string> messageBox = async (aTitle, aMessage) =>
				{
					aMessage += Environment.NewLine + Loc.SaveLogsQuestion;
					if (MessageBox.Show(aMessage, aTitle, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
					{
						await LogExporter.ExportLogsUiAsync(Loc.LogFilesFilter, Loc.SaveLogsDialogTitle, GlobalConfiguration.Brand.Name, true);
					}

					Environment.Exit(1000);
				};

				Action<string, string>[] dialogs = { window, popup, messageBox };
				foreach (var dialog in dialogs)
				{
					if (TryShowError(title, message, dialog))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Reads the setting case-insensitively; null means no dialog is excluded.
		/// </summary>
		private static ErrorDialogType? GetErrorDialogType()
		{
			ErrorDialogType dialogType;
			if (Enum.TryParse(ConfigurationManager.AppSettings["ErrorDialogType"], true, out dialogType))
			{
				return dialogType;
			}

			return null;
		}

		/// <summary>
		/// Any exception counts as failure, including the deliberate ones that skip a dialog that
		/// was not selected.
		/// </summary>
		static bool TryShowError(string title, string message, Action<string, string> showError)
		{
			try
			{
				showError(title, message);
				return true;
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Returns the messages of the whole exception tree, joined by newlines with duplicates
		/// removed, and reports whether any exception in it is a CriticalException. For example, an
		/// AggregateException holding two exceptions with the same message yields the aggregate's
		/// message plus that message once.
		/// </summary>
		public static string ProcessInnerExceptions(Exception ex, out bool isCriticalException)
		{
			isCriticalException = false;

			if (ex == null)
			{
				return string.Empty;
			}

			if (ex is CriticalException)
			{
				isCriticalException = true;
			}

			var messages = new List<string>();
			ProcessInnerExceptions(ex, messages, out var innerCritical);
			if (innerCritical)
			{
				isCriticalException = true;
			}

			return string.Join(Environment.NewLine, messages.Distinct());
		}

		/// <summary>
		/// Depth-first walk: an AggregateException recurses into each of its InnerExceptions, while
		/// any other exception follows its single InnerException.
		/// </summary>
		static void ProcessInnerExceptions(Exception ex, List<string> messages, out bool isCriticalException)
		{
			isCriticalException = false;

			if (ex is CriticalException)
			{
				isCriticalException = true;
			}

			messages.Add(ex.Message);

			var aggregateEx = ex as AggregateException;
			if (aggregateEx?.InnerExceptions != null)
			{
				foreach (var inner in aggregateEx.InnerExceptions)
				{
					ProcessInnerExceptions(inner, messages, out var innerCritical);
					isCriticalException |= innerCritical;
				}
			}
			else if (ex.InnerException != null)
			{
				ProcessInnerExceptions(ex.InnerException, messages, out var innerCritical);
				isCriticalException |= innerCritical;
			}
		}
	}

	/// <summary>
	/// Any CriticalException found in an exception chain makes the error dialogs end the process
	/// with code 1000.
	/// </summary>
	[Serializable]
	public class CriticalException : Exception
	{
		public CriticalException()
		{ }

		public CriticalException(string message)
			: base(message)
		{ }

		public CriticalException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Serialization constructor used when a [Serializable] exception is rebuilt by the
		/// serializer.
		/// </summary>
		protected CriticalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{ }
	}
}
