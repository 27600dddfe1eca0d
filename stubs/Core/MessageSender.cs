// Stand-in for the setup core library's message sender (Siemens.Automation.Setup.Core), written
// from its callers in this program.
using System;

namespace Siemens.Automation.Setup.Core
{
    public enum LogMessageSeverity
    {
        Error,
        Warning,
        Success,
        StartImportant,
        EndImportant,
        Info,
        DebugBeginEnd,
        DebugEnd
    }

    /// <summary>
    /// Sends log lines to LogFile.GetInstance() under the sender's name (by default its type's).
    /// </summary>
    public class MessageSender
    {
        private readonly string m_name;

        public MessageSender()
            : this(null)
        {
        }

        public MessageSender(string name)
        {
            m_name = name ?? GetType().Name;
        }

        public void RaiseLogMessage(string text)
        {
            RaiseLogMessage(LogMessageSeverity.Info, text);
        }

        public void RaiseLogMessage(Exception ex)
        {
            RaiseLogMessage(LogMessageSeverity.Error, ex.ToString());
        }

        public void RaiseLogMessage(LogMessageSeverity severity, string text)
        {
            LogFile.GetInstance().Write(m_name, severity, text);
        }

        public static void RaiseLogMessage(string sender, LogMessageSeverity severity, string text, string type, object data)
        {
            LogFile.GetInstance().Write(sender, severity, string.Format("{0}: {1}{2}", type, text, data == null ? string.Empty : " (" + data + ")"));
        }
    }
}
