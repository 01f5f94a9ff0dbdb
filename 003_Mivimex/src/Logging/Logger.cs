/*
 * Sends log entries to pluggable appenders through a shared, lazily created Instance. Appenders
 * are kept in a list in the order they were added. The Log methods skip empty input, build a
 * LogInfo and pass it to every appender in turn. An exception thrown by one appender is swallowed
 * so the others still receive the entry.
 */
using Mivimex.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivimex.Logging
{
    public class Logger
    {
        /// <summary>
        /// The same appender can be added twice and will then receive each entry twice;
        /// RemoveAppender removes only the first occurrence.
        /// </summary>
        private List<ILogAppender> _appenders = new List<ILogAppender>();

        private static Logger _instance;

        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Logger();
                }

                return _instance;
            }
        }

        public void AddAppender(ILogAppender appender)
        {
            if (appender == null)
            {
                throw new ArgumentNullException("appender");
            }

            _appenders.Add(appender);
        }

        public void RemoveAppender(ILogAppender appender)
        {
            if (appender == null)
            {
                throw new ArgumentNullException("appender");
            }

            _appenders.Remove(appender);
        }

        public void LogException(Exception exception)
        {
            if (exception == null)
                return;

            OnLogging(new LogInfo(exception));
        }

        public void LogMessage(String message)
        {
            if (String.IsNullOrEmpty(message))
                return;

            OnLogging(new LogInfo(message));
        }

        /// <summary>
        /// Null arguments are shown as the text null. If formatting fails, for example "Total {1}"
        /// with one argument 5, the message becomes "Total {1} : 5". If args is null and formatting
        /// fails, the format string is used unchanged.
        /// </summary>
        public void LogMessageFormat(String format, params Object[] args)
        {
            if (String.IsNullOrEmpty(format))
                return;

            Object[] formatArgs;

            if (args == null || args.Length == 0)
            {
                formatArgs = args;
            }
            else
            {
                formatArgs = args.Select(o => (o != null ? o : "null")).ToArray();
            }

            String message = null;

            try
            {
                message = String.Format(format, formatArgs);
            }
            catch
            {
                if (formatArgs == null || formatArgs.Length == 0)
                {
                    message = format;
                }
                else
                {
                    String arguments = String.Join(",", formatArgs.Select(o => o.ToString()).ToArray());
                    message = String.Format("{0} : {1}", format, arguments);
                }
            }

            // A formatted result that is empty, such as format "{0}" with argument "", is dropped
            // by LogMessage.
            LogMessage(message);
        }

        /// <summary>
        /// The empty catch means a failing appender neither stops the remaining appenders nor
        /// reaches the caller.
        /// </summary>
        private void OnLogging(LogInfo logInfo)
        {
            foreach (ILogAppender appender in _appenders)
            {
                try
                {
                    appender.Logging(logInfo);
                }
                catch
                {
                }
            }
        }
    }
}
