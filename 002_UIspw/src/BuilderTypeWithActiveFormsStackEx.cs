/*
 * Adds ShowDialogEx extension methods that show a builder's dialog and prefer the SignalResult of
 * its registered BuilderManager over the dialog's own output. Afterwards they bring the top form
 * of ActiveFormsStack back to the foreground. The two shorter overloads pass null data and discard
 * the result through the full overload.
 */
using System;
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;
using Lanlavik.Windows.Forms;
using System.Runtime.InteropServices;

namespace UIspw
{
    public static class BuilderTypeWithActiveFormsStackEx
    {
        /// <summary>
        /// GetForegroundWindow is imported from coredll, the core system library on Windows CE.
        /// </summary>
        [DllImport("coredll")]
        private static extern IntPtr GetForegroundWindow();


        public static DialogResult ShowDialogEx(this BuilderTypeWithActiveFormsStack builderType)
        {
            object result = null;
            return ShowDialogEx(builderType, null, ref result);
        }

        public static DialogResult ShowDialogEx(this BuilderTypeWithActiveFormsStack builderType, Object data)
        {
            object result = null;
            return ShowDialogEx(builderType, data, ref result);
        }


        public static DialogResult ShowDialogEx(this BuilderTypeWithActiveFormsStack builderType, Object data, ref Object result)
        {
            try
            {
                DialogResult testResult = builderType.ShowDialog(data, out result);
                // The manager is looked up by the builder's runtime type; when one exists, its
                // SignalResult overwrites the result that ShowDialog returned.
                BuilderManager bm = BuilderCollection.Instance.GetBuilderManager(builderType.GetType());
                if (bm != null)
                {
                    result = bm.SignalResult;
                }

                return testResult;
            }
            finally
            {
                // Runs even when ShowDialog throws; the top form is reactivated only when it is
                // not already the foreground window.
                if (ActiveFormsStack.Instance.FormsStack.Count > 0)
                {
                    Form pForm = ActiveFormsStack.Instance.FormsStack.Peek();
                    if (pForm.Handle != GetForegroundWindow())
                    {
                        ActiveFormsStack.Instance.SetForeGroundParentWindow(pForm);
                    }
                }
            }
        }
    }
}
