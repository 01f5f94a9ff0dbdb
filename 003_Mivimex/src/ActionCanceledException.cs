/*
 * Exception that signals a canceled operation; the two constructors without a message supply a
 * fixed French default text, and the others pass message and inner exception straight to
 * Exception.
 */
using System;

namespace Mivimex
{
    public class ActionCanceledException : Exception
    {
        public ActionCanceledException()
            : base("Opération annulée.")
        {
        }

        public ActionCanceledException(string message)
            : base(message)
        {
        }

        public ActionCanceledException(Exception innerException)
            : base("Opération annulée.", innerException)
        {
        }

        public ActionCanceledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
