/*
 * Turns an exception into a user-facing message looked up in string resources, and falls back to
 * the exception's own message. SQL CE errors are keyed by native error number and formatted with
 * the first error's parameters; other exceptions are keyed by type name and may receive one
 * placeholder value.
 */
using System;
using System.Data.SqlServerCe;
using System.Resources;
using Mivimex.IO;

namespace Obmevo.Utils
{
    public class ExceptionHelper
    {
        /// <summary>
        /// Obtient le message d'erreur correspondant à l'exception spécifiée
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            string resourceKey = null;
            string resourceValue = null;
                        
            if (exception is SqlCeException)
            {
                try
                {
                    SqlCeException sqlCeException = (SqlCeException)exception;
                    // For example, native error 123 gives the key "Exception.SqlCeException123".
                    resourceKey = string.Format("Exception.SqlCeException{0}", sqlCeException.NativeError);
                    if (sqlCeException.Errors.Count > 0)
                    {
                        resourceValue = StringResources.Instance.Get(resourceKey, sqlCeException.Errors[0].ErrorParameters);
                    }
                }
                catch
                {
                    // Any failure during the lookup discards the partial result, so the default
                    // message is used.
                    resourceKey = null;
                    resourceValue = null;
                }
            }
            else
            {
                Type exceptionType = exception.GetType();
                resourceKey = string.Format("Exception.{0}", exceptionType.Name);
                resourceValue = StringResources.Instance.Get(resourceKey);

                // A {0} placeholder is filled with the box name for disk-space errors and with the
                // exception's own message otherwise.
                if (resourceValue.Contains("{0}"))
                {
                    if (exception is OutOfDiskSpaceException)
                    {
                        resourceValue = string.Format(resourceValue, AppContext.Instance.BoxName);
                    }
                    else
                    {
                        resourceValue = string.Format(resourceValue, exception.Message);
                    }
                }
            }

            // A value equal to its key counts as no custom message, as does an empty one.
            if (!string.IsNullOrEmpty(resourceKey) && !string.IsNullOrEmpty(resourceValue) && !resourceValue.Equals(resourceKey))
            {
                //Message personnalisé
                return resourceValue;
            }
            else
            {
                //Message par défaut
                return exception.Message;
            }
        }
    }
}
