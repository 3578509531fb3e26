using System;
using System.IO;
using System.Threading;

namespace Eldatix.CD.Environment.Contracts
{
    /// <summary>
    /// The environment's named events (EventNames) reach other processes on Windows. Mono keeps a
    /// named event inside its own process, so on Unix a marker file of the same name in the temp
    /// folder carries the signal between the launcher and the environment host.
    /// </summary>
    public static class NamedEventMarker
    {
        private static readonly TimeSpan PollPeriod = TimeSpan.FromMilliseconds(100);

        public static bool IsUsed
        {
            get { return System.Environment.OSVersion.Platform == PlatformID.Unix; }
        }

        public static string GetPath(string eventName)
        {
            return Path.Combine(Path.GetTempPath(), eventName);
        }

        public static void Set(string eventName)
        {
            File.WriteAllText(GetPath(eventName), String.Empty);
        }

        public static void Clear(string eventName)
        {
            File.Delete(GetPath(eventName));
        }

        /// <summary>
        /// Blocks until the marker exists, then removes it, so a later wait needs a new signal.
        /// </summary>
        public static void Wait(string eventName)
        {
            var path = GetPath(eventName);
            while (!File.Exists(path))
            {
                Thread.Sleep(PollPeriod);
            }

            File.Delete(path);
        }

        /// <summary>
        /// Sets the handle once the marker appears, and removes the marker. Watching ends then or
        /// when the handle is disposed.
        /// </summary>
        public static void Forward(string eventName, EventWaitHandle handle)
        {
            var path = GetPath(eventName);
            var thread = new Thread(() =>
            {
                try
                {
                    while (!handle.SafeWaitHandle.IsClosed)
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                            handle.Set();
                            return;
                        }

                        Thread.Sleep(PollPeriod);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            })
            {
                IsBackground = true,
                Name = "NamedEventMarker " + eventName
            };
            thread.Start();
        }
    }
}
