/*
 * Result handed back through the builder channel: the selected Appros on OK (null otherwise),
 * whether the close was critical, and whether a creation changed the intervention's Appros.
 */
using System.Collections.Generic;
using Obmevo.Data;

namespace Obmevo.Forms
{
    internal class fIntrantDialogResult
    {
        #region constructors

        public fIntrantDialogResult()
        {
            Appros = null;
            CriticallyClosing = false;
            InterventionApprosChanged = false;
        }

        #endregion

        #region properties

        public List<Appro> Appros { get; set; }

        public bool CriticallyClosing { get; set; } // fermeture critique

        public bool InterventionApprosChanged { get; set; }

        #endregion
    }
}
