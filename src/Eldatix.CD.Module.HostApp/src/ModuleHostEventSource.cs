/*
 * Defines the event source named Eldatix-CD-ModuleHost that the host app writes its trace events
 * through. Each event method passes its arguments to WriteEvent under the same id that its Event
 * attribute declares. One shared instance, Log, is used by ModuleHost and ModuleHostProgram, and
 * the program registers it with its trace listener. Two NonEvent helpers build on the events:
 * WriteException logs a Failure and hands the exception back, and AssemblyVersion(Type) gathers a
 * file version and write time before logging.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;

namespace Eldatix.CD.Module.HostApp
{
   [EventSource(Name = "Eldatix-CD-ModuleHost")]
   public sealed class ModuleHostEventSource : EventSource
   {
      public ModuleHostEventSource()
      {
      }

      /// <summary>
      /// The single instance every caller logs through. Creating a second source with the same name
      /// is not done anywhere in this code.
      /// </summary>
      public static ModuleHostEventSource Log { get; } = new ModuleHostEventSource();

      /// <summary>
      /// Returns the same exception it logged, so callers can log and throw in one expression:
      /// throw Log.WriteException(...).
      /// </summary>
      [NonEvent]
      public Exception WriteException(Exception exception)
      {
         Failure(exception.ToString());
         return exception;
      }

      [NonEvent]
      public void AssemblyVersion(Type type)
      {
         FileVersionInfo versionInfo = null;
         DateTime? lastWriteTimeUtc = null;

         // When Location is null, both values stay null and the event records "(unknown)" for
         // version and time.
         if (type.Assembly.Location != null)
         {
            versionInfo = FileVersionInfo.GetVersionInfo(type.Assembly.Location);
            lastWriteTimeUtc = File.GetLastWriteTimeUtc(type.Assembly.Location);
         }

         // The "O" format writes the time as round-trip ISO 8601 text, and the event payload
         // carries it as a string.
         AssemblyVersion(type.Assembly.GetName().Name, versionInfo?.FileVersion ?? "(unknown)", lastWriteTimeUtc?.ToString("O") ?? "(unknown)");
      }

      /// <summary>
      /// The id in each Event attribute must equal the id passed to WriteEvent. The argument order
      /// must also match the Message placeholders.
      /// </summary>
      [Event(1, Message = "Failure: {0}", Level = EventLevel.Error)]
      public void Failure(string message)
      {
         WriteEvent(1, message);
      }

      [Event(2, Message = "Assembly {0} version {1}", Level = EventLevel.Informational)]
      public void AssemblyVersion(string assemblyName, string version, string lastWriteTimeUtc)
      {
         WriteEvent(2, assemblyName, version, lastWriteTimeUtc);
      }

      /// <summary>
      /// Ids 100 to 104 trace ModuleHostProgram's attempt to start the development host. Timeouts
      /// are passed as TimeSpan text.
      /// </summary>
      [Event(100, Message = "Attempting to start DevelopmentHost, maximum wait {0}", Level = EventLevel.Verbose)]
      public void DevelopmentHostStarting(string timeout)
      {
         WriteEvent(100, timeout);
      }

      [Event(101, Message = "DevelopmentHost not installed", Level = EventLevel.Verbose)]
      public void DevelopmentHostNotInstalled()
      {
         WriteEvent(101);
      }

      [Event(102, Message = "DevelopmentHost already running", Level = EventLevel.Verbose)]
      public void DevelopmentHostAlreadyRunning()
      {
         WriteEvent(102);
      }

      [Event(103, Message = "Started DevelopmentHost '{0}'", Level = EventLevel.Verbose)]
      public void DevelopmentHostStarted(string path)
      {
         WriteEvent(103, path);
      }

      [Event(104, Message = "Started DevelopmentHost '{0}' but it didn't become ready in {1}", Level = EventLevel.Warning)]
      public void DevelopmentHostTimedOut(string path, string timeout)
      {
         WriteEvent(104, path, timeout);
      }

      [Event(213, Message = "AppDomain unhandled exception: {0}", Level = EventLevel.Error)]
      public void UnhandledException(string message)
      {
         WriteEvent(213, message);
      }

      [Event(214, Message = "Module assembly not found in '{0}'", Level = EventLevel.Error)]
      public void ModuleAssemblyNotFound(string moduleDirectory, string error)
      {
         WriteEvent(214, moduleDirectory, error);
      }

      [Event(215, Message = "Module definition loaded from '{0}'", Level = EventLevel.Verbose)]
      public void ModuleInfoLoaded(string moduleDirectory, string loadResult)
      {
         WriteEvent(215, moduleDirectory, loadResult);
      }

      /// <summary>
      /// The message shows only {1}, the module directory, but hostDirectory is still written into
      /// the event payload.
      /// </summary>
      [Event(216, Message = "Starting in directory '{1}'", Level = EventLevel.Informational)]
      public void Initializing(string hostDirectory, string moduleDirectory)
      {
         WriteEvent(216, hostDirectory, moduleDirectory);
      }

      /// <summary>
      /// Written by ModuleHost.Abort when AppDomain.Unload throws CannotUnloadAppDomainException.
      /// </summary>
      [Event(217, Message = "Failed to unload app domain '{0}'", Level = EventLevel.Warning)]
      public void FailedToUnloadAppDomain(string appDomainFriendlyName)
      {
         WriteEvent(217, appDomainFriendlyName);
      }
   }
}
