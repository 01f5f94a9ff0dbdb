/*
 * Backs a dialog for choosing appros for an intervention. fIntrantDialogBuilder hands out one
 * builder, created on first use for the fIntrantDialog type. fIntrantDialogData is built from an
 * fInterventionData. It first resets and updates the NonHomologue and ZntInterdite columns of the
 * ApproInfo table for the intervention's date and cultures, then loads the appros. Two IntrantInfo
 * snapshots are kept: one for the phyto appros already entered on the intervention, and one for
 * the checked selection given through SetSelection. GetAppros and GetPreferenceAffichage use both
 * snapshots to hide or mark items according to the homologation and mixing preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravator.Framework.Windows.Forms;

namespace Obmevo.Forms
{
    internal class fIntrantDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        /// <summary>
        /// Set only by the Instance getter, so GetInternalInstance returns null until Instance has
        /// been read once.
        /// </summary>
        private static fIntrantDialogBuilder _instance;
        internal fIntrantDialogBuilder(Type t) :
            base(t)
        {
        }
        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }
        /// <summary>
        /// The builder is created on the first read and the same object is returned on every later
        /// read.
        /// </summary>
        public static fIntrantDialogBuilder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new fIntrantDialogBuilder(typeof(fIntrantDialog));
                }
                return _instance;
            }
        }
    }

    internal class fIntrantDialogData
    {
        private Obmevo.Data.Database _db;
        private List<Obmevo.Data.Appro> _appros;
        private List<Obmevo.Data.Appro> _phytos;
        /// <summary>
        /// Each flag is true only when its preference check is on and its display type is not
        /// Aucune. When a flag is false, the matching Init method and filters do nothing.
        /// </summary>
        private bool _controleHomologation, _controleMelange;
        private fInterventionData _interData;
        private IntrantInfo _approsSaisis;
        /// <summary>
        /// Stays null until SetSelection is called, which is why every use of it is guarded by a
        /// null test.
        /// </summary>
        private IntrantInfo _approsCoches;

        /// <summary>
        /// The two Init methods run before the IntrantInfo and UpdateAppros calls, so the ApproInfo
        /// updates are already done when those calls load appros.
        /// </summary>
        internal fIntrantDialogData(fInterventionData interData)
        {
            _interData = interData;
            _db = interData.Db;

            Obmevo.Data.Preference pref = _db.Preference;
            _controleHomologation = pref.ControleHomologation && pref.TypeAffichageHomologation != Obmevo.Data.PreferenceAffichage.Aucune;
            _controleMelange = pref.ControleMelange && pref.TypeAffichageMelange != Obmevo.Data.PreferenceAffichage.Aucune;

            InitApprosNonHomologues();
            InitApprosZntInterdites();
            _approsSaisis = new IntrantInfo(interData);
            _approsCoches = null;
            UpdateAppros();
        }

        /// <summary>
        /// Takes the IDs of the appros already entered on the intervention and loads those appros.
        /// It then keeps the _appros in the given familles, minus the entered ones, and removes
        /// more items according to the preferences. Example: with the mixing display set to
        /// Masquer, one entered Toxique phyto removes every phyto in _phytos. If instead the
        /// entered phytos only have risk lists, just those risk appros are removed.
        /// </summary>
        internal List<Obmevo.Data.Appro> GetAppros(IEnumerable<Obmevo.Data.FamilleAppro> familles)
        {
            var idApproSaisies = _interData.InterventionAppros.Select(ia => ia.IDAppro).ToList();
            var approSaisies = _db.GetAppros(idApproSaisies);
            // Except compares items with Appro equality, so an entered appro is removed only if
            // the loaded object equals its counterpart in _appros.
            var appros = _db.GetAppros(_appros, familles).Except(approSaisies).ToList();
            var pref = _db.Preference;

            // Filtres des appros qui ne sont pas la cible.
            if (_controleHomologation && pref.TypeAffichageHomologation == Obmevo.Data.PreferenceAffichage.Masquer)
            {
                appros = appros.Where(a => !a.NonHomologue).ToList();
            }

            // Filtres des appros phyto interdit dans le champ (selon les preferences).
            if (_controleMelange && pref.TypeAffichageMelange == Obmevo.Data.PreferenceAffichage.Masquer && _phytos != null && _phytos.Count != 0)
            {
                if (_approsSaisis.IsPhytoInterdit)
                {   // Cas des appros saisies/cochees phyto interdit.
                    appros = appros.Except(_phytos).ToList();
                }
                else if (_approsSaisis.PhytosRisques != null && _approsSaisis.PhytosRisques.Count != 0)
                {   // Toutes les appros identifiees comme potentiel risque quand une phyto interdit est saisie.
                    appros = appros.Except(_approsSaisis.PhytosRisques).ToList();
                }
                if (_approsCoches != null)
                {
                    if (_approsCoches.PhytoInterdit != null)
                    {   // Cas des appros saisies/cochees phyto interdit.
                        // Removes every phyto except the checked forbidden one, so that one stays
                        // listed. Example: _phytos {A,B,C} with B checked and forbidden leaves B
                        // and removes A and C.
                        appros = appros.Except(_phytos.Except((new List<Obmevo.Data.Appro>() { _approsCoches.PhytoInterdit }))).ToList();
                    }
                    else if (_approsCoches.PhytosRisques != null && _approsCoches.PhytosRisques.Count != 0)
                    {   // Toutes les appros identifiees comme potentiel risque quand une phyto interdit est saisie.
                        appros = appros.Except(_approsCoches.PhytosRisques).ToList();
                    }
                }
            }

            return appros;
        }
        /// <summary>
        /// Starts from Aucune. A non-homologue appro whose display type is Masquer returns Masquer
        /// at once. Otherwise any mixing match replaces the homologation value with
        /// TypeAffichageMelange, so an appro that is both non-homologue and at risk gets the mixing
        /// display type.
        /// </summary>
        internal Obmevo.Data.PreferenceAffichage GetPreferenceAffichage(Obmevo.Data.Appro appro)
        {
            Obmevo.Data.PreferenceAffichage pref = Obmevo.Data.PreferenceAffichage.Aucune;
            Obmevo.Data.Preference preference = _db.Preference;

            if (_controleHomologation && appro.NonHomologue)
            {
                pref = preference.TypeAffichageHomologation;
                if (pref == Obmevo.Data.PreferenceAffichage.Masquer)
                {
                    return pref;
                }
            }

            if (_controleMelange && _phytos != null)
            {
                // An appro matches when an entered phyto is forbidden and the appro is a phyto, or
                // when it is in the entered risk list, and the same two tests are then made for
                // the checked selection. Unlike in GetAppros, the checked forbidden phyto also
                // matches here, since it is itself in _phytos.
                bool fetching = _approsSaisis.IsPhytoInterdit && _phytos.Contains(appro);
                if (!fetching)
                {
                    fetching = _approsSaisis.PhytosRisques != null && _approsSaisis.PhytosRisques.Contains(appro);
                }
                if (!fetching && _approsCoches != null)
                {
                    fetching = _approsCoches.IsPhytoInterdit && _phytos.Contains(appro);
                    if (!fetching)
                    {
                        fetching = _approsCoches.PhytosRisques != null && _approsCoches.PhytosRisques.Contains(appro);
                    }
                }
                if (fetching)
                {
                    pref = preference.TypeAffichageMelange;
                }
            }

            return pref;
        }
        /// <summary>
        /// Marks every ApproInfo row as NonHomologue, then clears the flag through an update query.
        /// With no cultures, the update uses only the intervention date. With cultures, it uses the
        /// date, the default cible, the culture list and its count. If there are cultures but no
        /// default cible, no update runs and every row stays NonHomologue.
        /// </summary>
        private void InitApprosNonHomologues()
        {
            if (!_controleHomologation)
            {
                return;
            }
            var dateIntervention = _interData.Intervention.Date;

            // Recupere les cultures associees a l'intervention.
            var nodeCultures = _interData.InterventionParcelles.Select(ip => ip.IDCulture).Where(id => id != null).Distinct().ToList();

            // Reinitialise le flag homologue pour toutes les appros.
            ((Mivimex.Data.SqlCeDatabase)_db).Manager.SetValue("NonHomologue", "ApproInfo", true);

            if (nodeCultures.Count == 0)
            {
                ((Mivimex.Data.SqlCeDatabase)_db).Manager.ExecuteNonQuery(Obmevo.Data.InitApproInfoQuery.GetUpdateHomologueByDate(), dateIntervention);
            }
            else
            {
                string cible = _db.GetDefaultIDCible();
                if (cible != null)
                {
                    ((Mivimex.Data.SqlCeDatabase)_db).Manager.ExecuteNonQuery(Obmevo.Data.InitApproInfoQuery.GetUpdateHomologueByDateCibleCultures(), dateIntervention, cible, nodeCultures, nodeCultures.Count);
                }
            }
        }
        /// <summary>
        /// Clears ZntInterdite on every row first. With no cultures nothing sets it again, so no
        /// appro is marked. When there is no default cible, the query by cultures alone is used.
        /// </summary>
        private void InitApprosZntInterdites()
        {
            if (!_controleMelange)
            {
                return;
            }

            var nodeCultures = _interData.InterventionParcelles.Select(ip => ip.IDCulture).Where(id => id != null).Distinct().ToList();

            // Reinitialise le flag zntInterdite pour toutes les appros.
            ((Mivimex.Data.SqlCeDatabase)_db).Manager.SetValue("ZntInterdite", "ApproInfo", false);

            if (nodeCultures.Count != 0)
            {
                string cible = _db.GetDefaultIDCible();
                if (cible == null)
                {
                    ((Mivimex.Data.SqlCeDatabase)_db).Manager.ExecuteNonQuery(Obmevo.Data.InitApproInfoQuery.GetUpdateZntInterditesByCultures(), nodeCultures);
                }
                else
                {
                    ((Mivimex.Data.SqlCeDatabase)_db).Manager.ExecuteNonQuery(Obmevo.Data.InitApproInfoQuery.GetUpdateZntInterditesByCibleCultures(), cible, nodeCultures);
                }
            }
        }
        /// <summary>
        /// Replaces the checked snapshot, which the next GetAppros and GetPreferenceAffichage calls
        /// use. An empty selection gives a snapshot with no forbidden phyto and no risks. Unlike
        /// null, such a snapshot still enters the guarded branches but changes nothing.
        /// </summary>
        internal void SetSelection(List<Obmevo.Data.Appro> selection)
        {
            _approsCoches = new IntrantInfo(_interData, selection);
        }
        /// <summary>
        /// Reloads _appros and drops Masque appros unless AfficheApproMasque is set. _phytos is the
        /// subset in phytosanitary families. Only those phytos are passed to the non-homologue and
        /// ZntInterdite lookups, and the returned items get their flag set in memory.
        /// </summary>
        internal void UpdateAppros()
        {
            Obmevo.Data.Preference pref = _db.Preference;
            _appros = _db.GetAppros();
            if (!pref.AfficheApproMasque)
            {
                _appros = _appros.Where(a => !a.Masque).ToList();
            }
            _phytos = _appros.Where(a => _db.IsPhytosanitaire(a.IDFamille)).ToList();
            if (_controleHomologation)
            {
                List<Obmevo.Data.Appro> approsNonHomologues = _db.GetApprosNonHomologues(_phytos);
                if (approsNonHomologues != null && approsNonHomologues.Count != 0)
                {
                    approsNonHomologues.ForEach(a => a.NonHomologue = true);
                }
            }
            if (_controleMelange)
            {
                List<Obmevo.Data.Appro> zntInterdites = _db.GetApprosZntInterdites(_phytos);
                if (zntInterdites != null && zntInterdites.Count != 0)
                {
                    zntInterdites.ForEach(a => a.ZntInterdite = true);
                }
            }
        }
        internal Obmevo.Data.AppProperties AppProperties
        {
            get { return _interData.AppProperties; }
        }
        internal Obmevo.Data.Database Db
        {
            get { return _db; }
        }
        internal IList<Obmevo.Data.InterventionAppro> InterventionAppros
        {
            // ToList returns a new list, so adding to it or removing from it leaves the
            // intervention's collection as it is.
            get { return _interData.InterventionAppros.ToList(); }
        }
        // Structure permettant de recuperer les infos des appros (phyto interdit ou risque).
        private class IntrantInfo
        {
            private Obmevo.Data.Database _db;

            private IntrantInfo()
            {
                IsPhytoInterdit = false;
                PhytoInterdit = null;
                PhytosRisques = null;
            }
            // UNIQUEMENT pour les appros saisies.
            internal IntrantInfo(fInterventionData interData) : this()
            {
                _db = interData.Db;
                bool controleMelange = _db.Preference.ControleMelange && _db.Preference.TypeAffichageMelange != Obmevo.Data.PreferenceAffichage.Aucune;
                if (!controleMelange)
                {
                    return;
                }
                var idApprosSaisies = interData.InterventionAppros.Where(ia => _db.IsPhytosanitaire(ia.IDFamilleAppro)).Select(ia => ia.IDAppro).ToList();
                var appros = _db.GetAppros(idApprosSaisies);
                if (appros.Count == 0)
                {
                    return;
                }
                IsPhytoInterdit = appros.Exists(a => a.Toxique || a.ZntInterdite);
                if (!IsPhytoInterdit)
                {
                    PhytosRisques = GetApprosRisques(appros);
                }
            }
            // UNIQUEMENT pour les appros cochees.
            internal IntrantInfo(fInterventionData interData, List<Obmevo.Data.Appro> appros) : this()
            {
                _db = interData.Db;
                bool controleMelange = _db.Preference.ControleMelange && _db.Preference.TypeAffichageMelange != Obmevo.Data.PreferenceAffichage.Aucune;
                if (!controleMelange)
                {
                    return;
                }
                appros = appros.Where(a => _db.IsPhytosanitaire(a.IDFamille)).ToList();
                if (appros.Count == 0)
                {
                    return;
                }
                PhytoInterdit = appros.FirstOrDefault(a => a.Toxique || a.ZntInterdite);
                IsPhytoInterdit = PhytoInterdit != null;
                if (!IsPhytoInterdit)
                {
                    PhytosRisques = GetApprosRisques(appros).Except(appros).ToList();
                }
            }
            /// <summary>
            /// Makes one database call per appro, joins the results and removes duplicates with
            /// Distinct.
            /// </summary>
            private List<Obmevo.Data.Appro> GetApprosRisques(List<Obmevo.Data.Appro> appros)
            {
                List<Obmevo.Data.Appro> lesApprosRisques = new List<Obmevo.Data.Appro>();
                foreach (var appro in appros)
                {
                    lesApprosRisques.AddRange(_db.GetApprosRisques(appro.ID));
                }
                return lesApprosRisques.Distinct().ToList();
            }
            internal bool IsPhytoInterdit { get; private set; }
            internal Obmevo.Data.Appro PhytoInterdit { get; private set; }
            internal List<Obmevo.Data.Appro> PhytosRisques { get; private set; }
        }
    }
}
