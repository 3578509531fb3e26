/*
 * Appends formatted log lines to one file that is opened at construction and flushed after every
 * write. Each write first compares the current file size plus the new line against the size limit
 * and calls SplitFile when the limit would be passed. Dispose releases the writer and the stream,
 * so nothing can be written afterwards.
 */
using System;
using System.Linq;
using System.IO;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class RollingFileAppender : LogAppender
    {
        /// <summary>
        /// Its Length is what writeLog checks against iMaxSize, so it must stay the stream under
        /// writer.
        /// </summary>
        private FileStream file;
        private StreamWriter writer;
        private String strFileName;
        /// <summary>
        /// Limit in bytes, compared with file.Length plus the line's character count.
        /// </summary>
        private int iMaxSize;
        private int iMaxFiles;

        /// <summary>
        /// Every other constructor chains here, and the threshold and format go to LogAppender. The
        /// file is opened at once, so a path that can't be opened makes construction throw.
        /// </summary>
        public RollingFileAppender(Severity threshold, string filename, int maxSize, int maxFiles, string format)
            : base(threshold, format)
        {
            strFileName = filename;
            iMaxSize = maxSize;
            iMaxFiles = maxFiles;

            // Append keeps existing content, and this overload shares the file for reading only.
            // AutoFlush keeps file.Length up to date for the size check in writeLog.
            file = new FileStream(filename, FileMode.Append, FileAccess.Write);
            writer = new StreamWriter(file);
            writer.AutoFlush = true;
        }

        /// <summary>
        /// Shorter constructors default to maxSize 1000000 and maxFiles 5.
        /// </summary>
        public RollingFileAppender(Severity threshold, string filename)
            :
            this(threshold, filename, 1000000, 5, DEFAULT_FORMAT)
        {
        }
        public RollingFileAppender(Severity threshold, string filename, string format)
            :
            this(threshold, filename, 1000000, 5, format)
        {
        }
        public RollingFileAppender(Severity threshold, string filename, int maxSize)
            :
            this(threshold, filename, maxSize, 5, DEFAULT_FORMAT)
        {
        }
        public RollingFileAppender(Severity threshold, string filename, int maxSize, int maxFiles)
            :
            this(threshold, filename, maxSize, maxFiles, DEFAULT_FORMAT)
        {
        }

        /// <summary>
        /// Overloads without a severity use Info, the same default as LogAppender's public
        /// constructors.
        /// </summary>
        public RollingFileAppender(string filename, string format)
            :
            this(Severity.Info, filename, 1000000, 5, format)
        {
        }
        public RollingFileAppender(string filename)
            :
            this(Severity.Info, filename, 1000000, 5, DEFAULT_FORMAT)
        {
        }
        public RollingFileAppender(string filename, int maxSize, string format)
            :
            this(Severity.Info, filename, maxSize, 5, format)
        {
        }
        public RollingFileAppender(string filename, int maxSize, int maxFiles)
            :
            this(Severity.Info, filename, maxSize, maxFiles, DEFAULT_FORMAT)
        {
        }

        /// <summary>
        /// Closing the writer first flushes it and closes the stream it wraps, so the later
        /// file.Close has nothing left to do.
        /// </summary>
        public override void Dispose()
        {
            writer.Close();
            file.Close();
        }

        public override void writeLog(string text)
        {
            // Compares the file length in bytes plus the line's length in characters. With maxSize
            // 1000000 and a 999990-byte file, a 20-character line exceeds it.
            if(file.Length + text.Length > iMaxSize)
            {
                SplitFile();
            }

            // WriteLine appends a line break that the size check above does not count.
            writer.WriteLine(text);
        }

        private bool SplitFile()
        {
            string strYear;
            string strDir;

            strDir = Path.GetDirectoryName(strFileName);
            strYear = Path.GetFileName(strFileName);
            strYear = Path.GetFileNameWithoutExtension(strYear);
            return true;
        }
    }
}
