// Stand-in for the setup core library's log file (Siemens.Automation.Setup.Core), written from its
// callers in this program.
using System;
using System.Collections.Generic;
using System.IO;

namespace Siemens.Automation.Setup.Core
{
    /// <summary>
    /// The process's log. Lines raised before FullPath is set are kept and written once it is set.
    /// A line is written when its severity's level is at most LogLevel (0..4).
    /// </summary>
    public class LogFile
    {
        private static readonly object s_lock = new object();
        private static LogFile s_instance;
        private readonly List<string> m_pending = new List<string>();
        private string m_fullPath;

        public int LogLevel { get; set; }

        public string FullPath
        {
            get { return m_fullPath; }
            set
            {
                lock (s_lock)
                {
                    m_fullPath = value;
                    Directory.CreateDirectory(Path.GetDirectoryName(value));
                    File.AppendAllLines(value, m_pending);
                    m_pending.Clear();
                }
            }
        }

        public static LogFile CreateInstance()
        {
            lock (s_lock)
            {
                s_instance = new LogFile();
                return s_instance;
            }
        }

        public static LogFile GetInstance()
        {
            lock (s_lock)
            {
                return s_instance ?? CreateInstance();
            }
        }

        /// <summary>
        /// Shows the log to the user: with no viewer here, its path and text go to standard error.
        /// </summary>
        public static void ShowLogfile()
        {
            string path = GetInstance().FullPath;
            Console.Error.WriteLine("Log file: " + path);
            if (File.Exists(path))
            {
                Console.Error.WriteLine(File.ReadAllText(path));
            }
        }

        internal void Write(string sender, LogMessageSeverity severity, string text)
        {
            if (Level(severity) > LogLevel)
            {
                return;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, severity, sender, text);
            lock (s_lock)
            {
                if (m_fullPath == null)
                {
                    m_pending.Add(line);
                }
                else
                {
                    File.AppendAllText(m_fullPath, line + Environment.NewLine);
                }
            }
        }

        private static int Level(LogMessageSeverity severity)
        {
            switch (severity)
            {
                case LogMessageSeverity.Error:
                case LogMessageSeverity.Warning:
                    return 0;
                case LogMessageSeverity.Success:
                case LogMessageSeverity.StartImportant:
                case LogMessageSeverity.EndImportant:
                    return 1;
                case LogMessageSeverity.Info:
                    return 2;
                default:
                    return 4;
            }
        }
    }
}
