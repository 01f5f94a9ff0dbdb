/*
 * Lazily created singleton builder for fParamDialog. Instance creates it on first access, and
 * GetInternalInstance hands the base class that same static instance, which is null until Instance
 * has been read once.
 */
using Dravator.Framework.Windows.Forms;
using Obmevo.Forms;
using System;

namespace Obmevo.Forms
{
    // requis pour le fonctionnement du comptage de formulaires actifs
    internal class fParamDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        #region fields

        private static fParamDialogBuilder _instance;

        #endregion

        #region constructors

        internal fParamDialogBuilder(Type t)
            : base(t)
        {
        }

        #endregion

        #region methods

        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }

        #endregion

        #region properties

        public static fParamDialogBuilder Instance
        {
            get { return _instance ?? (_instance = new fParamDialogBuilder(typeof(fParamDialog))); }
        }

        #endregion
    }
}
