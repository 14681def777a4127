/*
 * Defines the log levels, the logging interface and a logger that turns each call into a LogItem
 * with its level, an empty source where none is given, and an optional exception. Write sends each
 * entry to the log pane first, then appends it as one tab-separated line to the day's file under a
 * lock. An IOException in that write is caught, and the entry is still on screen.
 */
using System;
using System.IO;

namespace RenveLix
{
    /// <summary>
    /// Listed from least to most severe; each entry's level is written by its name.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
    }

    /// <summary>
    /// The program's log: every entry names its level, and may name where it comes from.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void Info(string message);
        void Info(string from, string message);
        void Warning(string message);
        void Warning(string from, string message);
        void Error(string message);
        void Error(string from, string message);
        void Error(string message, Exception ex);
        void FatalError(string from, string message, Exception ex);
    }
}

namespace RenveLix.Loggers
{
    /// <summary>
    /// Writes one log file a day into the folder that LogClear cleans at start, and hands each
    /// entry to the log pane (MessagesManager.MainShowMessage).
    /// </summary>
    public class DefaultLogger : ILog
    {
        private readonly object fileLock = new object();

        /// <summary>
        /// Joined to the base directory by plain concatenation, not Path.Combine, so the appended
        /// string has to carry any separator itself.
        /// </summary>
        public string LogDir { get; } = AppDomain.CurrentDomain.BaseDirectory + Blade_IOuk.o6JuNofyzO9xWRhW36("　　　", -8);

        public void Debug(string message) { Write(new LogItem(LogLevel.Debug, "", message)); }
        public void Info(string message) { Write(new LogItem(LogLevel.Info, "", message)); }
        public void Info(string from, string message) { Write(new LogItem(LogLevel.Info, from, message)); }
        public void Warning(string message) { Write(new LogItem(LogLevel.Warning, "", message)); }
        public void Warning(string from, string message) { Write(new LogItem(LogLevel.Warning, from, message)); }
        public void Error(string message) { Write(new LogItem(LogLevel.Error, "", message)); }
        public void Error(string from, string message) { Write(new LogItem(LogLevel.Error, from, message)); }
        public void Error(string message, Exception ex) { Write(new LogItem(LogLevel.Error, "", message, ex)); }
        public void FatalError(string from, string message, Exception ex) { Write(new LogItem(LogLevel.Fatal, from, message, ex)); }

        private void Write(LogItem item)
        {
            MessagesManager.Send(MessagesManager.MainShowMessage, item);
            // The fields are tab-separated in a fixed order, and the exception's text is added as
            // one more field only when there is an exception.
            string line = string.Join("\t", item.Level, item.Date, item.Time, item.From, item.Message)
                + (item.ErrException == null ? "" : "\t" + item.ErrException);
            try
            {
                // The lock belongs to this instance, so two DefaultLogger objects that write the
                // same day's file do not wait for each other.
                lock (fileLock)
                {
                    // Creates the folder on each write if it is missing, so a folder removed while
                    // the program runs is made again.
                    Directory.CreateDirectory(LogDir);
                    File.AppendAllText(Path.Combine(LogDir, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
