/*
 * Writes log entries to a text file by briefly registering a trace listener on it. The constructor
 * can clear old logs first, deleting the file and every file in its folder whose name ends with
 * the same file name. Each Logging call formats the entry text, opens a listener on the file,
 * writes through the shared Trace listeners and then unregisters the listener.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Data.SqlServerCe;

namespace Mivimex.Logging
{
    public class FileLogAppender : ILogAppender
    {
        #region Constructors

        public FileLogAppender(String filename)
            : this(filename, true)
        {
        }

        public FileLogAppender(String filename, Boolean deleteIfExists)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            _filename = filename;

            if (deleteIfExists && File.Exists(_filename))
            {
                File.Delete(_filename);
            }

            // Récupération des dossiers existants le dossier de _filename.

            String directory = Path.GetDirectoryName(_filename);

            // Delete les fichiers de logs.

            if (deleteIfExists && Directory.Exists(directory))
            {
                // Example: "logs\app.log" gives "*app.log", which also deletes "logs\old_app.log".
                // With a bare file name the directory part is empty and Directory.Exists fails, so
                // only the exact file deleted above goes.
                String searchPattern = String.Format("*{0}", Path.GetFileName(_filename));
                foreach (String file in Directory.GetFiles(directory, searchPattern))
                {
                    File.Delete(file);
                }
            }
        }

        #endregion

        #region Fields

        private String _filename;

        #endregion

        #region Public Properties

        public String Filename
        {
            get
            {
                return _filename;
            }
        }

        #endregion

        #region Interface ILogAppender

        public void Logging(LogInfo logInfo)
        {
            String message = GetMessage(logInfo);

            if (message == null)
            {
                return;
            }

            // Entries are silently dropped when the target folder is missing, since the folder is
            // never created here. A bare file name has an empty folder part and skips this check.
            if (!String.IsNullOrEmpty(Path.GetDirectoryName(_filename)) && !Directory.Exists(Path.GetDirectoryName(_filename)))
            {
                return;
            }

            using (TextWriterTraceListener traceListener = new TextWriterTraceListener(_filename))
            {
                try
                {
                    // Trace.Listeners is process-wide, so the message also reaches every other
                    // registered listener, and any trace output written elsewhere while this
                    // listener is registered also lands in this file.
                    Trace.Listeners.Add(traceListener);

                    if (File.Exists(_filename))
                    {
                        // Each message already ends with a newline, so this adds an empty line
                        // between entries in an existing file.
                        Trace.WriteLine("");
                    }

                    Trace.Write(message);
                    Trace.Flush();
                }
                finally
                {
                    // Removing the listener keeps later trace output out of this file; the using
                    // block then disposes it, which closes the file.
                    if (Trace.Listeners.Contains(traceListener))
                    {
                        Trace.Listeners.Remove(traceListener);
                    }
                }
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// With a message, builds a "timestamp - message" line, then for each exception along the
        /// InnerException chain a type line, a native error line for SqlCeException, its message
        /// and its stack trace. Without a message, the first exception's type line carries the
        /// timestamp instead, and inner exceptions are labelled InnerException. With neither, the
        /// text is empty and null is returned, so nothing is written.
        /// </summary>
        private String GetMessage(LogInfo logInfo)
        {
            StringBuilder message = new StringBuilder();

            Boolean exception = !String.IsNullOrEmpty(logInfo.Message);

            if (exception)
            {
                message.AppendLine(String.Format("{0:dd/MM/yyyy HH:mm:ss.fff} - {1}", DateTime.Now, logInfo.Message));
            }

            Boolean isInnerException = false;
            Exception pointerException = logInfo.Exception;
            while (pointerException != null)
            {
                if (isInnerException)
                {
                    message.AppendLine(String.Format("InnerException - {0}", pointerException.GetType().Name));
                }
                else if (exception)
                {
                    message.AppendLine(String.Format("Exception - {0}", pointerException.GetType().Name));
                }
                else
                {
                    message.AppendLine(String.Format("{0:dd/MM/yyyy HH:mm:ss.fff} - Exception - {1}", DateTime.Now, pointerException.GetType().Name));
                }

                if (pointerException is SqlCeException)
                {
                    message.AppendLine(String.Format("NativeError : {0}", ((SqlCeException)pointerException).NativeError));
                }

                message.AppendLine(pointerException.Message);
                message.AppendLine(pointerException.StackTrace);

                pointerException = pointerException.InnerException;
                isInnerException = true;
            }

            if (message.Length == 0)
            {
                return null;
            }

            return message.ToString();
        }

        #endregion
    }
}
