/*
 * Shows a modal confirmation dialog through the fConfirm builder and returns the choice as a
 * DialogResult. Each overload passes its arguments to the four-argument Show, filling a missing
 * caption with null, missing buttons with OK and a missing size with the default size.
 */
using System.Windows.Forms;
using Dravator.Framework.Windows.Forms;

namespace UIspw
{
    public class BigMessageBox
    {
        public static DialogResult Show(string text)
        {
            return Show(text, null, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType.OK, _defaultSize);
        }

        public static DialogResult Show(string text, double size)
        {
            return Show(text, null, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType.OK, size);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType.OK, _defaultSize);
        }

        public static DialogResult Show(string text, string caption, double size)
        {
            return Show(text, caption, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType.OK, size);
        }

        public static DialogResult Show(string text, string caption, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType buttons)
        {
            return Show(text, caption, buttons, _defaultSize);
        }

        public static DialogResult Show(string text, string caption, Dravator.Framework.Windows.Forms.fConfirm.ResultBarType buttons, double size)
        {
            // The DefaultCursor object lives only while the dialog is shown and is disposed once
            // ShowDialogEx returns.
            using (new DefaultCursor())
            {
                fConfirm.fConfirmParam param = new fConfirm.fConfirmParam(buttons, caption, text, DialogResult.Abort, size);
                return Dravator.Framework.Windows.Forms.fConfirmBuilder.Instance.ShowDialogEx(param);
            }
        }

        #region champs

        /// <summary>
        /// Size used by each overload that takes no size argument.
        /// </summary>
        private static double _defaultSize = 60;

        #endregion
    }
}
