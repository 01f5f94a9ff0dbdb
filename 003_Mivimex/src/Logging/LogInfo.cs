/*
 * Carries one log entry as either a text message or an exception; each constructor sets one and
 * leaves the other null.
 */
using System;
namespace Mivimex.Logging
{
    public class LogInfo
    {
        public LogInfo(string message)
        {
            Message = message;
            Exception = null;
        }
        public LogInfo(Exception exception)
        {
            Message = null;
            Exception = exception;
        }
        public string Message
        {
            get;
            private set;
        }
        public Exception Exception
        {
            get;
            private set;
        }
    }
}
