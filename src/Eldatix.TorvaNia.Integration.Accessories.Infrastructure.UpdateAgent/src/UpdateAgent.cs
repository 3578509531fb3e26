/*
 * Runs external command-line programs to check for, download and apply updates, and turns the
 * check program's exit code into events. Each command string is split once at construction into a
 * filename and arguments. AreUpdatesAvailable decodes the check's exit code, and CheckForUpdates,
 * called by the periodic action, raises UpdatesAvailable or UpdatesNotAvailable from it. Every
 * launch goes through Execute, which retries once on a transient code; launches that do not wait
 * are routed through a shortcut in the temp folder opened by explorer.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure.UpdateAgent
{
  public class UpdateAgent
  {
    private const int SuccesExitCode = 0;
    private const int UpdateAvailableBitMask = 3;
    private const int UpdateNotNecessaryExitCode = 2;
    private const int UpdateAvailableExitCode = 1;
    private const int NoUpdateAvailableExitCode = 0;
    private const int OtherInstanceRuningExitCode = 99;
    private const int ManagerUpgradedExitCode = 88;
    private const int RestartInElevatedModeExitCode = 77;
    private const int InternalErrorExitCode = 1000;
    private readonly UpdateAgent.CommandEntry _checkForUpdatesCmd;
    private readonly UpdateAgent.CommandEntry _doUpdateCmd;
    private readonly UpdateAgent.CommandEntry _doDownloadCmd;
    private readonly RepetitiveAction _repetitiveAction;

    public event EventHandler<UpdateEventArgs> UpdatesAvailable;

    /// <summary>
    /// Codes 99, 88 and 77 count as transient, and Execute retries the launch once when it sees
    /// one.
    /// </summary>
    private static bool IsTransientExitCode(int code)
    {
      if (code != UpdateAgent.OtherInstanceRuningExitCode && code != UpdateAgent.ManagerUpgradedExitCode)
        return code == UpdateAgent.RestartInElevatedModeExitCode;
      return true;
    }

    private static bool IsSuccessExitCodeNotElevated(int code)
    {
      switch (code)
      {
        case 0:
        case 1:
        case 2:
          return true;
        default:
          return false;
      }
    }

    private static bool IsSuccessExitCodeElevated(int code)
    {
      // Negated codes mark the elevation-required variants, so -1 and -2 pass here, as does 0.
      return UpdateAgent.IsSuccessExitCodeNotElevated(code * -1);
    }

    /// <summary>
    /// A code is an error only if it is none of the transient, plain success or negated success
    /// codes; for example 1000 and 3 are errors, but -2 is not.
    /// </summary>
    private static bool IsErrorExitCode(int code)
    {
      if (!UpdateAgent.IsTransientExitCode(code) && !UpdateAgent.IsSuccessExitCodeNotElevated(code))
        return !UpdateAgent.IsSuccessExitCodeElevated(code);
      return false;
    }

    protected virtual void OnUpdatesAvailable(
      bool areUpdatesNecessary,
      bool isElevationRequired,
      DateTimeOffset? autoUpdateFrom)
    {
      EventHandler<UpdateEventArgs> updatesAvailable = this.UpdatesAvailable;
      if (updatesAvailable == null)
        return;
      updatesAvailable((object) this, new UpdateEventArgs()
      {
        AreUpdatesNecessary = areUpdatesNecessary,
        IsElevationRequired = isElevationRequired,
        AutoUpdateFrom = autoUpdateFrom
      });
    }

    public event EventHandler UpdatesNotAvailable;

    protected virtual void OnUpdatesNotAvailable()
    {
      EventHandler updatesNotAvailable = this.UpdatesNotAvailable;
      if (updatesNotAvailable == null)
        return;
      updatesNotAvailable((object) this, EventArgs.Empty);
    }

    public UpdateAgent(
      string checkForUpdatesCmd,
      string doUpdateCmd,
      string doDownloadCmd,
      TimeSpan checkUpdatesInterval)
    {
      this._checkForUpdatesCmd = UpdateAgent.ParseCommand(checkForUpdatesCmd);
      this._doUpdateCmd = UpdateAgent.ParseCommand(doUpdateCmd);
      this._doDownloadCmd = UpdateAgent.ParseCommand(doDownloadCmd);
      // The periodic action is given CheckForUpdates and the interval; StartPeriodicUpdateCheck
      // and StopPeriodicUpdateCheck only forward to it.
      this._repetitiveAction = new RepetitiveAction(new Action(this.CheckForUpdates), checkUpdatesInterval);
    }

    /// <exception cref="T:System.Exception">A process returned an unknown error</exception>
    public bool AreUpdatesAvailable(
      out bool areUpdatesNecessary,
      out bool isElevationRequired,
      out DateTimeOffset? autoUpdateFrom)
    {
      int exitCode = UpdateAgent.Execute(this._checkForUpdatesCmd.Filename, this._checkForUpdatesCmd.Arguments, false);
      // The exit code packs three fields: the sign means elevation, the low two bits give the
      // update kind, and the remaining bits give minutes since the Unix epoch. For example, -21
      // gives kind 1 (available and necessary), elevation required, and 21>>2 = 5 minutes, so
      // autoUpdateFrom is the epoch plus 300 seconds; zero minutes gives null.
      int updateKind = Math.Abs(exitCode) & UpdateAgent.UpdateAvailableBitMask;
      // Kind 2 means available but not necessary; kinds 0 and 3 mean no update, and then both out
      // flags are false.
      bool areUpdatesAvailable = updateKind == UpdateAgent.UpdateAvailableExitCode || updateKind == UpdateAgent.UpdateNotNecessaryExitCode;
      areUpdatesNecessary = areUpdatesAvailable && updateKind != UpdateAgent.UpdateNotNecessaryExitCode;
      isElevationRequired = areUpdatesAvailable && exitCode < 0;
      int autoUpdateMinutes = Math.Abs(exitCode) >> 2;
      autoUpdateFrom = autoUpdateMinutes > 0 ? new DateTimeOffset?(DateTimeOffset.FromUnixTimeSeconds((long) autoUpdateMinutes * 60L)) : new DateTimeOffset?();
      return areUpdatesAvailable;
    }

    public void ExecuteAutoUpdate(bool runAsAdministrator = false)
    {
      // waitForExit is false, so the update program is started through a shortcut and this returns
      // without its exit code.
      UpdateAgent.Execute(this._doUpdateCmd.Filename, this._doUpdateCmd.Arguments, runAsAdministrator, false);
    }

    public int ExecuteDownloadPackages()
    {
      // Waits for the download program and returns its exit code after at most one retry.
      return UpdateAgent.Execute(this._doDownloadCmd.Filename, this._doDownloadCmd.Arguments, false);
    }

    public void StartPeriodicUpdateCheck()
    {
      this._repetitiveAction.Start();
    }

    public void StopPeriodicUpdateCheck()
    {
      this._repetitiveAction.Stop();
    }

    private void CheckForUpdates()
    {
      bool areUpdatesNecessary;
      bool isElevationRequired;
      DateTimeOffset? autoUpdateFrom;
      if (this.AreUpdatesAvailable(out areUpdatesNecessary, out isElevationRequired, out autoUpdateFrom))
        this.OnUpdatesAvailable(areUpdatesNecessary, isElevationRequired, autoUpdateFrom);
      else
        this.OnUpdatesNotAvailable();
    }

    private static int Execute(
      string exeFilename,
      string arguments,
      bool runAsAdministrator,
      bool waitForExit = true)
    {
      int exitCode = UpdateAgent.ExecuteProcess(exeFilename, arguments, runAsAdministrator, waitForExit);
      // There is only one retry: a second transient or error code is logged and returned as it is,
      // not thrown.
      if (UpdateAgent.IsTransientExitCode(exitCode))
      {
        AccessoriesIntegrationEventSource.Log.StartExternalProcess("Retrying to start process " + exeFilename + " " + arguments);
        exitCode = UpdateAgent.ExecuteProcess(exeFilename, arguments, runAsAdministrator, waitForExit);
        if (UpdateAgent.IsTransientExitCode(exitCode) || UpdateAgent.IsErrorExitCode(exitCode))
          AccessoriesIntegrationEventSource.Log.ExternalProcessError("Failed to execute process " + exeFilename + " " + arguments);
      }
      return exitCode;
    }

    private static int ExecuteProcess(
      string exeFilename,
      string arguments,
      bool runAsAdministrator,
      bool waitForExit = true)
    {
      if (waitForExit)
        return UpdateAgent.ExecuteProcessInternal(exeFilename, arguments, runAsAdministrator);
      UpdateAgent.StartExternalProcessNoWait(exeFilename, arguments, runAsAdministrator);
      // Launches that do not wait report 0, so Execute never retries them.
      return 0;
    }

    private static void StartExternalProcessNoWait(
      string exeFilename,
      string arguments,
      bool runAsAdmin)
    {
      string argument = UpdateAgent.CreateTempShortcut(exeFilename, arguments, runAsAdmin);
      // Opening the link through explorer.exe starts the target via the shell, so the link's
      // working directory and flags take effect; explorer itself is not waited for.
      int processInternal = UpdateAgent.ExecuteProcessInternal("explorer.exe", argument, false, false);
      // A non-zero result here can only be 1000, from Process.Start returning no process.
      if (processInternal != 0)
        throw new Exception("Failed to start " + exeFilename + " " + arguments);
    }

    private static string CreateTempShortcut(string exeFilename, string arguments, bool runAsAdmin)
    {
      string tempPath = Path.GetTempPath();
      // A fixed name in the temp folder is reused, and any existing link is deleted first so the
      // new one is built from scratch.
      string linkFilename = Path.Combine(tempPath, "start_cd_manager.lnk");
      if (File.Exists(linkFilename))
        File.Delete(linkFilename);
      // The working directory is the program's own folder; with no icon given, ShortcutHelper uses
      // the program itself as the icon.
      ShortcutHelper.CreateShortcut(linkFilename, exeFilename, arguments, Path.GetDirectoryName(exeFilename), (string) null, new int?(), (string) null, runAsAdmin);
      return linkFilename;
    }

    private static int ExecuteProcessInternal(
      string exeFilename,
      string arguments,
      bool runAsAdmin,
      bool waitForExit = true)
    {
      // A blank filename counts as a command that succeeded without starting anything.
      if (string.IsNullOrWhiteSpace(exeFilename))
        return 0;
      AccessoriesIntegrationEventSource.Log.StartExternalProcess("Starting process " + exeFilename + " " + arguments);
      int exitCode;
      using (Process process = Process.Start(new ProcessStartInfo()
      {
        FileName = exeFilename,
        Arguments = arguments,
        UseShellExecute = false,
        CreateNoWindow = true,
        Verb = runAsAdmin ? "runas" : ""
      }))
      {
        // When Process.Start returns no process, the result is the internal error code 1000.
        if (process != null)
        {
          // Without waiting, the process object is disposed right away and 0 stands for a
          // successful start.
          if (!waitForExit)
            return 0;
          process.WaitForExit();
          exitCode = process.ExitCode;
          AccessoriesIntegrationEventSource.Log.FinishedExternalProcess(string.Format("Process finished (exit code:{0} - {1})", (object) exitCode, (object) UpdateAgent.GetExitCodeText(exitCode)));
        }
        else
          exitCode = UpdateAgent.InternalErrorExitCode;
      }
      return exitCode;
    }

    private static string GetExitCodeText(int exitCode)
    {
      // The error check runs first, so 1000 and other unknown codes read as "error"; success codes
      // with no case, such as 2 or -1, get an empty string.
      if (UpdateAgent.IsErrorExitCode(exitCode))
        return "error";
      switch (exitCode)
      {
        case 0:
          return "finished";
        case UpdateAgent.UpdateAvailableExitCode:
          return "update available";
        case UpdateAgent.RestartInElevatedModeExitCode:
          return "CD.Manager restarted in elevated mode";
        case UpdateAgent.ManagerUpgradedExitCode:
          return "CD.Manager upgraded";
        case UpdateAgent.OtherInstanceRuningExitCode:
          return "other instance runing";
        default:
          return "";
      }
    }

    private static UpdateAgent.CommandEntry ParseCommand(string command)
    {
      // Exactly one '|' splits the filename from the arguments, as in "tool.exe|/check"; no '|' or
      // more than one leaves the whole string as the filename with null arguments.
      string[] commandParts = command.Split('|');
      if (commandParts.Length == 2)
        return new UpdateAgent.CommandEntry()
        {
          Filename = commandParts[0],
          Arguments = commandParts[1]
        };
      return new UpdateAgent.CommandEntry()
      {
        Filename = command,
        Arguments = (string) null
      };
    }

    private class CommandEntry
    {
      public string Filename;
      public string Arguments;
    }
  }
}
