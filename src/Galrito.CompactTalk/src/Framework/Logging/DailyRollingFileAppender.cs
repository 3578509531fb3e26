/*
 * Writes log lines to a file whose name carries the current day, switching to a new file when the
 * day changes and deleting dated files older than a set number of days. The constructor folds any
 * undated file into today's file, prunes old files, and opens today's file for appending. On every
 * call, writeLog checks whether today's file exists; if not, it closes the current file, opens the
 * new one and prunes again.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class DailyRollingFileAppender : LogAppender
    {
        private String m_FileName;
        private Int32 m_DaysToKeep;
        private FileStream file;
        private StreamWriter writer;
        /// <summary>
        /// Finds a yyyy-MM-dd date anywhere in a found file path; files whose path has no such date
        /// are never pruned.
        /// </summary>
        Regex dateExpression = new Regex("(?<DATE>[0-9]{4}-[0-9]{2}-[0-9]{2})", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public DailyRollingFileAppender(Severity threshold, String filename, int daysToKeep, String format)
            :
            base(threshold, format)
        {
            m_FileName = filename;
            m_DaysToKeep = daysToKeep;

            // An existing undated file is renamed to today's name, or deleted if today's file
            // already exists, so logging never continues under the undated name.
            if (File.Exists(m_FileName))
            {
                if (File.Exists(CreateFileNameWithCurrentDate()))
                {
                    File.Delete(m_FileName);
                }
                else
                {
                    File.Move(m_FileName, CreateFileNameWithCurrentDate());
                }
            }

            RemoveToOldFiles();
            file = new FileStream(CreateFileNameWithCurrentDate(), FileMode.Append, FileAccess.Write, FileShare.Read);
            writer = new StreamWriter(file);
            writer.AutoFlush = true;
        }

        public DailyRollingFileAppender(Severity threshold, String filename, int daysToKeep)
            :
            this(threshold, filename, daysToKeep, DEFAULT_FORMAT)
        {
        }


        /// <summary>
        /// Inserts the local date before the extension, so logs\app.log becomes
        /// logs\app_&lt;yyyy-MM-dd&gt;.log, and a name without an extension just gets the
        /// _&lt;yyyy-MM-dd&gt; suffix.
        /// </summary>
        private string CreateFileNameWithCurrentDate()
        {
            String filename = m_FileName;
            String extension = "";
            if (Path.HasExtension(m_FileName))
            {
                extension = Path.GetExtension(m_FileName);
                filename = m_FileName.Substring(0, m_FileName.LastIndexOf('.'));
            }

            String date = DateTime.Now.ToString("yyyy-MM-dd");

            if (extension.Length > 0)
                filename = filename + "_" + date + extension;
            else
                filename = filename + "_" + date;


            return filename;
        }

        private Boolean DoesDailyLogExist()
        {
            if (!File.Exists(CreateFileNameWithCurrentDate()))
                return false;
            return true;
        }

        public override void Dispose()
        {
            writer.Close();
            file.Close();
            writer = null;
        }

        private void RollFiles()
        {
            writer.Close();
            file.Close();

            file = new FileStream(CreateFileNameWithCurrentDate(), FileMode.Append, FileAccess.Write, FileShare.Read);
            writer = new StreamWriter(file);
            writer.AutoFlush = true;

            RemoveToOldFiles();
        }

        private void RemoveToOldFiles()
        {
            String path = ".\\";
            if (m_FileName.Contains('\\'))
            {
                path = m_FileName.Substring(0, m_FileName.LastIndexOf('\\'));
            }

            String searchPattern = Path.GetFileNameWithoutExtension(m_FileName) + @"*" + Path.GetExtension(m_FileName);
            String[] files = Directory.GetFiles(path, searchPattern);

            for (int i = 0; i < files.Length; i++)
            {
                Match match = dateExpression.Match(files[i]);
                if (match.Success)
                {
                    DateTime date = DateTime.Parse(match.ToString());
                    // Keeps files whose age in whole days is below m_DaysToKeep. With 3, files
                    // dated today, yesterday and two days ago stay, while one dated three days ago
                    // gives 3 > 2 and is deleted.
                    if ((DateTime.Now - date).Days > (m_DaysToKeep - 1))
                        File.Delete(files[i]);
                }
            }
        }
        public override void writeLog(string text)
        {
            // A missing file for today means the date has changed, or the file was removed, since
            // the current file was opened.
            if (!DoesDailyLogExist())
            {
                RollFiles();
            }

            if (writer.BaseStream.CanWrite)
                writer.WriteLine(text);
        }
    };
}
