/*
 * Writes each formatted log line to one fixed file, either appending to it or truncating it at
 * construction. The constructors without a format use DEFAULT_FORMAT, and the one without an
 * append flag truncates.
 */
using System;
using System.Linq;
using System.IO;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class FileAppender : LogAppender
    {
        private FileStream file;
        private StreamWriter writer;
        private String strFileName;

        public FileAppender(Severity threshold, string filename, string format, bool append) : base(threshold, format) {
            strFileName = filename;

            if (append)
            {
                // FileShare.Read lets other processes read the file while it stays open, and
                // AutoFlush below pushes every line to disk as it is written.
                file = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
            }
            else
            {
                file = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            }

            writer = new StreamWriter(file);
            writer.AutoFlush = true;
        }

        public FileAppender(Severity threshold, string filename, bool append) : this(threshold, filename, DEFAULT_FORMAT, append) { }
        public FileAppender(Severity threshold, string filename) : this(threshold, filename, DEFAULT_FORMAT, false) { }

        public override void Dispose() {
            writer.Close();
            file.Close();
        }

        public override void writeLog(string text)
        {
            writer.WriteLine(text);
        }
    }
}
