using System;
using System.Windows.Forms;
using Lanlavik;
using Lanlavik.Progiciel.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Dravator.Framework.Drawing;
using Obmevo.Data;
using Obmevo.Utils;
using UIspw;
using UIspw.Theme;
using Lanlavik.Windows.Forms;
using System.Collections.Generic;

namespace Obmevo.Forms
{
    /// <summary>
    /// fSynchroDialog expects parameters to create its fSynchroDialogArgs argument.
    /// </summary>
    internal class fSynchroDialogArgs
    {
        #region Constructors

        /// <summary>
        /// Default constructor of fSynchroDialogArgs.
        /// </summary>
        /// <param name="intervAction">Action associated with intervention steps</param>
        /// <param name="fprodAction">Action associated with farm production steps</param>
        internal fSynchroDialogArgs(SynchroAsyncAction intervAction, SynchroAsyncAction fprodAction)
        {
            // Both actions are required, so null is rejected here before the dialog can use either
            // one.
            if (intervAction == null)
                throw new ArgumentNullException("intervAction");
            if (fprodAction == null)
                throw new ArgumentNullException("fprodAction");

            IntervAction = intervAction;
            FProdAction = fprodAction;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Action associated with intervention steps
        /// </summary>
        internal SynchroAsyncAction IntervAction { private set; get; }

        /// <summary>
        /// Action associated with farm production steps
        /// </summary>
        internal SynchroAsyncAction FProdAction { private set; get; }
        #endregion
    }

    /// <summary>
    /// fSynchroDialogBuilder is just the builder of fSynchroDialog.
    /// </summary>
    internal class fSynchroDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        #region Champs

        /// <summary>
        /// Created lazily by Instance; GetInternalInstance returns null until then.
        /// </summary>
        private static fSynchroDialogBuilder _instance;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Default constructor of fSynchroDialogBuilder.
        /// </summary>
        /// <param name="t">instance type</param>
        internal fSynchroDialogBuilder(Type t)
            : base(t)
        {
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Method to override to provide the wanted instance of a BuilderType derived class.
        /// </summary>
        /// <returns>the wanted instance</returns>
        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }

        #endregion

        #region Propriétés

        #region Instance & ShowDialog methods

        /// <summary>
        /// Instance du BuilderType.
        /// </summary>
        public static fSynchroDialogBuilder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new fSynchroDialogBuilder(typeof(fSynchroDialog));
                }
                return _instance;
            }
        }

        #endregion

        #region Show dialog functions

        /// <summary>
        /// Méthode permettant d'afficher le Dialog d'Import des Pbs depuis une clef
        /// </summary>
        /// <param name="pbfInfos">Liste des PBF à importer</param>
        /// <param name="succeeded">Indique si l'importation a réussi</param>
        /// <returns>DialogResult</returns>
        internal static DialogResult ShowDialogImportPbf(List<PbfInfo> pbfInfos, out bool succeeded)
        {
            // Appel du dialog synchro avec l'action d'importation
            var args = new fSynchroDialogArgs(SynchroAsyncAction.CreateIntervNotFound(),
                                              SynchroAsyncAction.CreateImportPbf(pbfInfos));
            // Left null unless the dialog sets a result.
            object result = null;
            var dr = Instance.ShowDialogEx(args, ref result);

            // True only when the dialog hands back a boxed true. Null or any other type gives
            // false, whatever dr is.
            succeeded = (result is bool && (bool)result);
            return dr;
        }

        /// <summary>
        /// Méthode permettant d'afficher le Dialog pour la Synchro des Pbfs et des Intervs entre appliPC et PPCUSB
        /// </summary>
        /// <param name="dossier">Dossier dont il faut synchroniser les données</param>
        /// <returns>DialogResult</returns>
        internal static DialogResult ShowDialogSynchronize(Dossier dossier)
        {
            // Appel du dialog synchro avec l'action de synchronisation
            var args = new fSynchroDialogArgs(SynchroAsyncAction.CreateSynchroInterv(dossier.RadicalAppliPC, dossier.ID),
                                              SynchroAsyncAction.CreateSynchroPbf(dossier.RadicalAppliPC, dossier.ID));
            // dossier must not be null, since its fields are read above. Both actions target the
            // same RadicalAppliPC and ID, and no result object is read back.
            return Instance.ShowDialogEx(args);
        }

        #endregion
        #endregion
    }
}
