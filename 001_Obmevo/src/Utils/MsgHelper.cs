/*
 * Displays user messages. ShowException uses a plain WinForms MessageBox that shows the exception
 * type, message and stack trace. The other helpers load a caption and a message from
 * ApplicationResources by key, sometimes formatting a name, a date or the box name into the
 * message, and display them with BigMessageBox. The Confirm methods return the DialogResult of a
 * yes/no box, while the Show methods return nothing. The class keeps no state, and each call is
 * independent of the others.
 */
using System.Windows.Forms;
using Lanlavik;
using Dravator.Framework.Windows.Forms;
using System;
using System.Reflection;
using UIspw;
using Obmevo.Data;

namespace Obmevo.Utils
{
    public class MsgHelper
    {
        /// <summary>
        /// Affiche une exception
        /// Simplement la pile des appels ..
        /// </summary>
        /// <param name="exception">exception</param>
        public static void ShowException(Exception exception)
        {
            // A null exception shows nothing.
            if (exception == null)
                return;

            // Unwraps one level of TargetInvocationException, which reflection wraps around
            // exceptions from invoked methods, so the box shows the underlying error.
            if ((exception is TargetInvocationException) && exception.InnerException != null)
                exception = exception.InnerException;
            
            string sTitle = "Erreur non gérée";
            // Produces, for example, "InvalidOperationException : message" followed by the stack
            // trace on the next line.
            string sMessage = string.Format("{0} : {1}\n{2}", exception.GetType().Name, exception.Message, exception.StackTrace);

            // The title is a fixed string rather than a resource, and a standard MessageBox is
            // used here instead of BigMessageBox.
            MessageBox.Show(sMessage, sTitle);
        }

        internal static DialogResult ConfirmImportPbf(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sImportPbfCaption");
            string message = ApplicationResources.Instance.GetString("General.sImportPbfQuestion", nom);

            // Returns the yes/no answer so the caller can decide whether to import.
            return BigMessageBox.Show(message, titre, fConfirm.ResultBarType.YESNO);
        }

        internal static void ShowPbfIncompatibility(PbfCompatibility compatibilite)
        {
            // A compatible value shows nothing.
            if(compatibilite == PbfCompatibility.Ok)
                return;

            string message = null;

            // Each handled value selects its own message key; any value not listed leaves message
            // null.
            switch (compatibilite)
            {
                case PbfCompatibility.CEOutDated:
                    // Only the CE case formats the box name into the message.
                    message = ApplicationResources.Instance.GetString("General.sPbfOutdatedCEMessage", AppContext.Instance.BoxName);
                    break;

                case PbfCompatibility.PCOutDated:
                    message = ApplicationResources.Instance.GetString("General.sPbfOutdatedPCMessage");
                    break;

                case PbfCompatibility.Incompatible:
                    message = ApplicationResources.Instance.GetString("General.sPbfIncompatibleMessage");
                    break;
            }

            // Guards against values that no case handles, so no box is shown without a message.
            if (message != null)
            {
                // Uses the same caption as ConfirmImportPbf.
                string titre = ApplicationResources.Instance.GetString("General.sImportPbfCaption");
                BigMessageBox.Show(message, titre);
            }
        }

        internal static void ShowPbfNotFound()
        {
            string titre = ApplicationResources.Instance.GetString("General.sPbfNotFoundCaption");
            string message = ApplicationResources.Instance.GetString("General.sPbfNotFoundMessage");

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowUsbKeyMissing()
        {
            string titre = ApplicationResources.Instance.GetString("General.sUsbKeyMissingCaption");
            // The box name is formatted into the message.
            string message = ApplicationResources.Instance.GetString("General.sUsbKeyMissingMessage", AppContext.Instance.BoxName);

            BigMessageBox.Show(message, titre);
        }

        internal static DialogResult ConfirmDeleteDb(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sDeleteDbCaption");
            string message = ApplicationResources.Instance.GetString("General.sDeleteDbQuestion", nom);

            // Returns the yes/no answer so the caller can decide whether to delete.
            return BigMessageBox.Show(message, titre, fConfirm.ResultBarType.YESNO);
        }

        internal static void ShowDeleteDbSuccess(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sDeleteDbCaption");
            // Takes two format arguments: the database name and the box name.
            string message = ApplicationResources.Instance.GetString("General.sDeleteDbSuccess", nom, AppContext.Instance.BoxName);

            BigMessageBox.Show(message, titre);
        }

        internal static DialogResult ConfirmRestoreRescueDb(DateTime date)
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreRescueDbCaption");
            // The date is passed as the format argument, so its display depends on the resource
            // string and the current culture.
            string message = ApplicationResources.Instance.GetString("General.sRestoreRescueDbQuestion", date);

            return BigMessageBox.Show(message, titre, fConfirm.ResultBarType.YESNO);
        }

        internal static void ShowRestoreRescueDbNotFound()
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreRescueDbCaption");
            string message = ApplicationResources.Instance.GetString("General.sRestoreRescueDbNotFound");

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowRestoreRescueDbSuccess(DateTime date)
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreRescueDbCaption");
            // Uses the same date formatting as the restore confirmation.
            string message = ApplicationResources.Instance.GetString("General.sRestoreRescueDbSuccess", date);

            BigMessageBox.Show(message, titre);
        }

        internal static DialogResult ConfirmRestoreSupportDb(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreSupportDbCaption");
            string message = ApplicationResources.Instance.GetString("General.sRestoreSupportDbQuestion", nom);

            // Returns the yes/no answer for the support database restore.
            return BigMessageBox.Show(message, titre, fConfirm.ResultBarType.YESNO);
        }

        internal static void ShowRestoreSupportDbNotFound()
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreSupportDbCaption");
            string message = ApplicationResources.Instance.GetString("General.sRestoreSupportDbNotFound");

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowRestoreSupportDbSuccess(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sRestoreSupportDbCaption");
            string message = ApplicationResources.Instance.GetString("General.sRestoreSupportDbSuccess", nom);

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowBackupSupportDbSuccess(string nom)
        {
            string titre = ApplicationResources.Instance.GetString("General.sBackupSupportDbCaption");
            // Backup has its own caption key, separate from the restore caption.
            string message = ApplicationResources.Instance.GetString("General.sBackupSupportDbSuccess", nom);

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowSynchroRescueNotFound()
        {
            string titre = ApplicationResources.Instance.GetString("General.sSynchroRescueCaption");
            // Both rescue synchronisation messages share one caption and take no arguments.
            string message = ApplicationResources.Instance.GetString("General.sSynchroRescueNotFound");

            BigMessageBox.Show(message, titre);
        }

        internal static void ShowSynchroRescueSuccess()
        {
            string titre = ApplicationResources.Instance.GetString("General.sSynchroRescueCaption");
            string message = ApplicationResources.Instance.GetString("General.sSynchroRescueSuccess");

            BigMessageBox.Show(message, titre);
        }
    }
}
