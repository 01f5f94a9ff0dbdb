/*
 * Provides a single shared builder for the fSupportDialog form type, which the Instance property
 * creates on first read. GetInternalInstance hands that same static field to the
 * BuilderTypeWithActiveFormsStack base class, so it returns null until Instance has been read.
 */
using System;
using System.Windows.Forms;
using Lanlavik.Progiciel.Windows.Forms;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Utils;
using UIspw;
using UIspw.Theme;

namespace Obmevo.Forms
{
    internal class fSupportDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        #region Champs

        private static fSupportDialogBuilder _instance;
        #endregion

        #region Constructeurs

        internal fSupportDialogBuilder(Type t)
            : base(t)
        {
        }
        #endregion

        #region Méthodes

        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }
        #endregion

        #region Propriétés

        /// <summary>
        /// Instance du BuilderType.
        /// </summary>
        public static fSupportDialogBuilder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new fSupportDialogBuilder(typeof(fSupportDialog));
                }
                return _instance;
            }
        }
        #endregion
    }
}
