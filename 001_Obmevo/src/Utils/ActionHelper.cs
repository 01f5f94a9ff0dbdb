/*
 * Runs an action and catches any exception it throws, so nothing reaches the caller, and shows a
 * message box chosen by the exception's type.
 */
using System;
using System.Reflection;

namespace Obmevo.Utils
{
  internal class ActionHelper
  {
    internal static void Execute(Action action)
    {
      try
      {
        action();
      }
      catch (Exception ex)
      {
        // One level of wrapping is removed, so a Warning that has an inner exception is handled
        // below as that inner exception.
        if (ex.InnerException != null &&
            (ex is TargetInvocationException ||
              ex is Warning))
        {
          ex = ex.InnerException;
        }

        if (ex is System.NotImplementedException ||
            ex is Mivimex.IO.OutOfUsbKeySpaceException)
        {
          UIspw.BigMessageBox.Show(ExceptionHelper.GetMessage(ex));
        }
        else if (ex is Warning)
        {
          UIspw.BigMessageBox.Show(ex.Message, ((Warning)ex).Caption);
        }
        else if (ex is Data.PbfCompatibilityException)
        {
          // Incompatible shows no caption; any other compatibility value uses the resource
          // caption.
          if (((Data.PbfCompatibilityException)ex).Compatibility == Data.PbfCompatibility.Incompatible)
          {
            UIspw.BigMessageBox.Show(ex.Message);
          }
          else
          {
            UIspw.BigMessageBox.Show(ex.Message, Lanlavik.ApplicationResources.Instance.GetString("General.sPbfIncompatibleCaption"));
          }
        }
        else
        {
          // Only exceptions matching none of the branches above are also logged.
          MsgHelper.ShowException(ex);

          Mivimex.Logging.Logger.Instance.LogException(ex);
        }
      }
    }
  }
}
