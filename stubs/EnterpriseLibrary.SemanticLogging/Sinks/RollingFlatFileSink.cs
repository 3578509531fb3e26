// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    /// <summary>
    /// Writes events to a file and archives it as "name.timestamp[.n].ext" when it reaches the
    /// size limit or the roll interval has passed since the file was created.
    /// </summary>
    internal sealed class RollingFlatFileSink : IObserver<EventEntry>
    {
        private readonly object _sync = new object();
        private readonly FileInfo _file;
        private readonly long _rollSizeInBytes;
        private readonly string _timestampPattern;
        private readonly RollFileExistsBehavior _rollFileExistsBehavior;
        private readonly RollInterval _rollInterval;
        private readonly int _maxArchivedFiles;
        private readonly IEventTextFormatter _formatter;
        private readonly BlockingCollection<EventEntry> _queue;
        private readonly Task _writerTask;
        private StreamWriter _writer;
        private DateTime _nextRoll;
        private bool _completed;

        public RollingFlatFileSink(string fileName, int rollSizeKB, string timestampPattern,
            RollFileExistsBehavior rollFileExistsBehavior, RollInterval rollInterval, int maxArchivedFiles,
            IEventTextFormatter formatter, bool isAsync)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            _file = new FileInfo(Path.GetFullPath(fileName));
            _rollSizeInBytes = rollSizeKB * 1024L;
            _timestampPattern = timestampPattern;
            _rollFileExistsBehavior = rollFileExistsBehavior;
            _rollInterval = rollInterval;
            _maxArchivedFiles = maxArchivedFiles;
            _formatter = formatter;

            Directory.CreateDirectory(_file.DirectoryName);
            OpenFile();

            if (isAsync)
            {
                _queue = new BlockingCollection<EventEntry>();
                _writerTask = Task.Factory.StartNew(() =>
                {
                    foreach (var entry in _queue.GetConsumingEnumerable())
                    {
                        Write(entry);
                    }
                }, TaskCreationOptions.LongRunning);
            }
        }

        public void OnNext(EventEntry value)
        {
            if (_queue == null)
            {
                Write(value);
                return;
            }

            try
            {
                _queue.Add(value);
            }
            catch (InvalidOperationException)
            {
                // Completed: later events are dropped.
            }
        }

        public void OnError(Exception error)
        {
            OnCompleted();
        }

        public void OnCompleted()
        {
            lock (_sync)
            {
                if (_completed)
                {
                    return;
                }
                _completed = true;
            }

            if (_queue != null)
            {
                _queue.CompleteAdding();
                _writerTask.Wait();
            }

            lock (_sync)
            {
                _writer.Dispose();
            }
        }

        private void Write(EventEntry entry)
        {
            string text;
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                _formatter.WriteEvent(entry, writer);
                text = writer.ToString();
            }

            lock (_sync)
            {
                if (_writer.BaseStream == null)
                {
                    return;
                }

                var length = _writer.BaseStream.Length;
                if (DateTime.Now >= _nextRoll ||
                    (_rollSizeInBytes > 0 && length > 0 && length + _writer.Encoding.GetByteCount(text) > _rollSizeInBytes))
                {
                    Roll();
                }

                _writer.Write(text);
                _writer.Flush();
            }
        }

        private void OpenFile()
        {
            var stream = new FileStream(_file.FullName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            _writer = new StreamWriter(stream, new UTF8Encoding(false));
            _file.Refresh();
            _nextRoll = NextRoll(_file.CreationTime);
        }

        private void Roll()
        {
            _writer.Dispose();

            var archive = GetArchiveFileName();
            if (File.Exists(archive))
            {
                File.Delete(archive);
            }
            File.Move(_file.FullName, archive);
            PurgeArchives();

            OpenFile();
            // A new file can inherit the old name's creation time on some file systems.
            _nextRoll = NextRoll(DateTime.Now);
        }

        private string GetArchiveFileName()
        {
            var baseName = Path.Combine(_file.DirectoryName, Path.GetFileNameWithoutExtension(_file.Name)) + "." +
                           DateTime.Now.ToString(_timestampPattern, CultureInfo.InvariantCulture);
            var archive = baseName + _file.Extension;

            if (_rollFileExistsBehavior == RollFileExistsBehavior.Increment)
            {
                for (var sequence = 1; File.Exists(archive); sequence++)
                {
                    archive = baseName + "." + sequence.ToString(CultureInfo.InvariantCulture) + _file.Extension;
                }
            }

            return archive;
        }

        private void PurgeArchives()
        {
            if (_maxArchivedFiles <= 0)
            {
                return;
            }

            var pattern = Path.GetFileNameWithoutExtension(_file.Name) + ".*" + _file.Extension;
            var archives = _file.Directory.GetFiles(pattern)
                .Where(f => !string.Equals(f.FullName, _file.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Skip(_maxArchivedFiles);

            foreach (var archive in archives)
            {
                try
                {
                    archive.Delete();
                }
                catch (IOException)
                {
                    // In use: left for the next roll.
                }
            }
        }

        private DateTime NextRoll(DateTime from)
        {
            switch (_rollInterval)
            {
                case RollInterval.Minute:
                    return from.AddMinutes(1);
                case RollInterval.Hour:
                    return from.AddHours(1);
                case RollInterval.Day:
                    return from.AddDays(1);
                case RollInterval.Week:
                    return from.AddDays(7);
                case RollInterval.Month:
                    return from.AddMonths(1);
                case RollInterval.Year:
                    return from.AddYears(1);
                case RollInterval.Midnight:
                    return from.AddDays(1).Date;
                default:
                    return DateTime.MaxValue;
            }
        }
    }
}
