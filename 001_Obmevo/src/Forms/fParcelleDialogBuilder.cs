/*
 * Describes a parcel dialog's outcome, its chosen Parcelle list and a CriticallyClosing flag, and
 * exposes one lazily created builder for the fParcelleDialog form type.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Collections.Generic;

using Dravator.Framework.Windows.Forms;

using Obmevo.Data;


namespace Obmevo.Forms
{
    class fParcelleDialogResult
    {
        public fParcelleDialogResult()
        {
            // Left null, not empty, until a caller assigns a list, so readers must check for null.
            Parcelles = null;
            this.CriticallyClosing = false;
        }

        public List<Parcelle> Parcelles { get; set; }
        public bool CriticallyClosing { get; set; }
    }
    class fParcelleDialogBuilder: BuilderTypeWithActiveFormsStack
    {
        private static fParcelleDialogBuilder _instance = null;

        public static fParcelleDialogBuilder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new fParcelleDialogBuilder(typeof(fParcelleDialog));
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gives the base class the shared instance, which is null until Instance has been read
        /// once.
        /// </summary>
        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }

        internal fParcelleDialogBuilder(Type t)
            : base(t)
        {
        }
    }
}
