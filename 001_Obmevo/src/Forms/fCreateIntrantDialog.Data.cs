/*
 * Holds the editing state behind the intrant (appro) dialog: a BindingSource over the database's
 * appro list, plus fertiliser and seed detail records for the current row, loaded and cached on
 * demand. Each public operation first detaches the change listeners, then acts on the binding
 * source or the database, resets the _isCreating and _isEditing flags, and reattaches the
 * listeners in a finally block. Any change notification from the current row sets _isEditing, and
 * that flag gates saving and navigation. Saving validates the row, writes the appro and its detail
 * row in one transaction, then resorts the list while keeping the same item current. Close unhooks
 * the events and releases the data source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Obmevo.Data;
using Obmevo.Utils;
using Mivimex.Data;
using Mivimex.Linq;

namespace Obmevo.Forms
{
    internal class fCreateIntrantDialogData
    {
        private Database _db;
        private AppProperties _appProperties;
        private BindingSource _approsSource;

        /// <summary>
        /// Cached detail records for the current appro. Null means not yet loaded, and
        /// SynchronizeLists clears both whenever the current row changes.
        /// </summary>
        private ApproFertilisant _approFertilisant;
        private ApproSemence _approSemence;

        /// <summary>
        /// Appros attached to the intervention being edited in the caller, possibly not yet saved;
        /// only IsInInterventionEnCours reads them.
        /// </summary>
        private IList<InterventionAppro> _interventionAppros;

        /// <summary>
        /// _isCreating stays set while an added row has been neither saved nor discarded.
        /// _isEditing is set by any change notification on the current row, and only the public
        /// operations and InitializeFamilleAppro clear it.
        /// </summary>
        private bool _isCreating;
        private bool _isEditing;

        /// <summary>
        /// Replaces approsSource's DataSource with the database's appro list. CurrentChanged is
        /// subscribed last, so the change of current row caused by this initial binding does not
        /// reach the handler.
        /// </summary>
        internal fCreateIntrantDialogData(Database database, BindingSource approsSource, IList<InterventionAppro> interventionAppros)
        {
            _db = database;
            _appProperties = AppProperties.Get(database);

            _approsSource = approsSource;
            _approsSource.DataSource = _db.GetApprosBox();

            _interventionAppros = interventionAppros;

            // Clears the detail caches, so they load for the first current row when first read.
            SynchronizeLists();

            RaiseApproChanged(true);
            _approsSource.CurrentChanged += new EventHandler(_approsBindingSource_CurrentChanged);
        }

        /// <summary>
        /// Only drops the cached detail records. The ApproFertilisant and ApproSemence getters then
        /// refetch them for whatever appro is current on their next read.
        /// </summary>
        private void SynchronizeLists()
        {
            _approFertilisant = null;
            _approSemence = null;
        }

        /// <summary>
        /// Returns false while an added row has not yet been changed, so unchanged blank rows do
        /// not pile up. Throws when the source forbids adding.
        /// </summary>
        internal bool AddNew()
        {
            if (_isCreating && !_isEditing)
                return false;

            if (!_approsSource.AllowNew)
                throw new InvalidOperationException("L'ajout d'appro est refusé dans ce contexte.");

            // Detaching here and reattaching in finally moves the PropertyChanged subscriptions
            // from the old current appro to the new one.
            RaiseApproChanged(false);
            try
            {
                // The ID comes from NewApproID, a brace-wrapped upper-case GUID.
                Appro appro = new Appro()
                {
                    ID = NewApproID(),
                    Origine = OrigineEnum.Isa360.ID,
                    Masque = false
                };

                int position = _approsSource.Add(appro);

                // Add returns the new item's index. Moving to that index makes the item Current,
                // which is what the Appro property reads.
                _approsSource.Position = position;

                _isCreating = true;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// Writes the family ID and name onto the current appro, which must exist because Appro is
        /// dereferenced without a check. _isEditing is reset afterwards, so change notifications
        /// raised by these writes do not count as user edits.
        /// </summary>
        internal void InitializeFamilleAppro(FamilleAppro familleAppro)
        {
            Appro.IDFamille = familleAppro.ID;
            Appro.NomFamille = familleAppro.Nom;

            _isCreating = true;
            _isEditing = false;
        }

        /// <summary>
        /// Returns false when nothing is pending. A row still being created is removed outright,
        /// while an existing row has its pending edit cancelled through the binding source.
        /// </summary>
        internal bool CancelChanges()
        {
            if (!_isCreating && !_isEditing)
                return false;

            RaiseApproChanged(false);
            try
            {
                if (_isCreating)
                {
                    if (!_approsSource.AllowRemove)
                        throw new InvalidOperationException("La suppression d'appro est refusée dans ce contexte.");

                    _approsSource.RemoveCurrent();
                }
                else
                {
                    _approsSource.CancelEdit();
                }

                _isCreating = false;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// Format "B" gives 32 hex digits in hyphenated groups, wrapped in braces, 38 characters in
        /// all. ToUpper turns the hex letters a–f into upper case.
        /// </summary>
        private string NewApproID()
        {
            return Guid.NewGuid().ToString("B").ToUpper();
        }

        /// <summary>
        /// Makes bound controls reread the current item. Listeners are detached meanwhile, so the
        /// CurrentItemChanged raised by the reset does not set _isEditing.
        /// </summary>
        internal void ResetCurrent()
        {
            RaiseApproChanged(false);
            try
            {
                _approsSource.ResetCurrentItem();
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// Only an edited row is saved: a new row that was never changed returns false. Validate
        /// throws on the first failed rule, before any listener is detached or anything is written.
        /// </summary>
        internal bool SaveChanges()
        {
            if (!_isEditing)
                return false;

            Validate();

            RaiseApproChanged(false);
            try
            {
                SaveAppro();
                // EndEdit runs only after the database write has succeeded. If SaveAppro throws,
                // the binding source's edit stays open and CancelChanges can still undo it.
                _approsSource.EndEdit();

                // When the data source is a BindingListView, a changed value may move the saved
                // item in the sort order. The list is therefore resorted, the currency manager
                // refreshed, and the position set back to the same object.
                Mivimex.ComponentModel.BindingListView<Appro> list = _approsSource.DataSource as Mivimex.ComponentModel.BindingListView<Appro>;
                if (list != null)
                {
                    // The reference is taken before sorting because Current follows the position,
                    // not the object.
                    Appro current = Appro;

                    list.ApplySort();
                    _approsSource.CurrencyManager.Refresh();

                    int position = _approsSource.IndexOf(current);
                    _approsSource.Position = position;
                }

                _isCreating = false;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// Runs every write in one transaction on an opened connection. Any exception rolls back
        /// and is rethrown, so SaveChanges leaves its flags unchanged.
        /// </summary>
        private void SaveAppro()
        {
            Appro appro = Appro;

            // The cast requires Db to be a SqlCeDatabase; any other Database type throws
            // InvalidCastException here.
            DbManager manager = ((SqlCeDatabase)Db).Manager;
            using (manager.GetOpenedConnection())
            {
                manager.BeginTransaction();
                try
                {
                    // Must be read before the Update below, because it compares the current appro
                    // with the copy still stored in the database.
                    bool isOldEngraisOrganique = IsOldEngraisOrganiqueChanged;

                    if (_isCreating)
                    { manager.Insert(new[] { appro }); }
                    else
                    {
                        // For an existing appro, both detail rows are deleted and only the one
                        // matching the current family is reinserted. For example, a change from a
                        // fertiliser family to a seed family leaves no fertiliser row behind.
                        manager.Update(new[] { appro });
                        manager.Delete(new[] { ApproFertilisant });
                        manager.Delete(new[] { ApproSemence });
                    }

                    // An appro gets at most one detail row, chosen by its family type; other
                    // family types get none.
                    if (IsFertilisant)
                        manager.Insert(new[] { ApproFertilisant });
                    else if (IsSemence)
                        manager.Insert(new[] { ApproSemence });

                    // Interventions are revisited only when an appro that was an organic
                    // fertiliser stops being one.
                    if (isOldEngraisOrganique)
                        UpdateInterventionBase();

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// For each intervention using this appro, clears the burial mode and delay when none of
        /// its appros belongs to an organic-fertiliser family any more. It is called from inside
        /// SaveAppro's transaction, so an exception here reaches that rollback.
        /// </summary>
        private void UpdateInterventionBase()
        {
            List<Intervention> interventions = this.Db.GetInterventions(this.Appro.ID);

            foreach (var intervention in interventions)
            {
                IList<InterventionAppro> appros = Db.GetInterventionAppros(intervention);
                bool existApproEngraisOrganique = appros.Exists(ia => _appProperties.EngraisOrganique(ia.IDFamilleAppro));
                if (!existApproEngraisOrganique)
                {
                    intervention.IDModeEnfouis = null;
                    intervention.IDDelaiEnfouis = null;
                    ((SqlCeDatabase)Db).Manager.Update(new[] { intervention });
                }
            }
        }

        /// <summary>
        /// Refuses while an added row is still unchanged, or when there is no current row. The
        /// database delete runs first; if it throws, the row stays in the list and the flags are
        /// untouched.
        /// </summary>
        internal bool RemoveCurrent()
        {
            if (_isCreating && !_isEditing)
                return false;

            if (_approsSource.Current == null)
                return false;

            if (!_approsSource.AllowRemove)
                throw new InvalidOperationException("La suppression d'appro est refusée dans ce contexte.");

            RaiseApproChanged(false);
            try
            {
                RemoveAppro();

                _approsSource.RemoveCurrent();

                _isCreating = false;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        private void RemoveAppro()
        {
            // A row still being created was never inserted, so there is nothing to delete in the
            // database.
            if (_isCreating)
                return;

            DbManager manager = ((SqlCeDatabase)Db).Manager;
            using (manager.GetOpenedConnection())
            {
                manager.BeginTransaction();
                try
                {
                    manager.Delete(new[] { Appro });

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Leaves the listeners detached and clears the sort and the data source. The object cannot
        /// be used afterwards because _approsSource is null.
        /// </summary>
        internal void Close()
        {
            RaiseApproChanged(false);
            _approsSource.CurrentChanged -= new EventHandler(_approsBindingSource_CurrentChanged);

            _approsSource.Sort = null;
            _approsSource.DataSource = null;
            _approsSource = null;
        }

        /// <summary>
        /// Raises a warning built from the message key, its format arguments and the dialog's
        /// validation caption key.
        /// </summary>
        private void ThrowWarning(string idMessage, params object[] args)
        {
            Warning.Throw(idMessage, "CreateIntrantDialog.sValidationCaption", args);
        }

        /// <summary>
        /// Checks, in this order: a current appro exists, a name is given, no other appro has that
        /// name, a family is chosen, a unit is chosen, and, for seeds, a culture when EDI species
        /// are supported. A missing appro or seed record raises a plain Exception carrying a
        /// message key instead of a warning.
        /// </summary>
        private void Validate()
        {
            Appro appro = Appro;
            if (appro == null)
                throw new Exception("CreateIntrantDialog.sNoIntrant");

            // A name made only of spaces passes this check, and IsExistName ignores it too, since
            // it trims first.
            if (string.IsNullOrEmpty(appro.Nom))
                ThrowWarning("CreateIntrantDialog.sValidationApproNameRequired");

            if (IsExistName)
                Warning.Throw("CreateIntrantDialog.sExistNameMessage", "CreateIntrantDialog.sExistNameCaption", Appro.Nom);

            if (string.IsNullOrEmpty(appro.IDFamille))
                ThrowWarning("CreateIntrantDialog.sValidationApproFamillyRequired");

            if (string.IsNullOrEmpty(appro.IDUnite))
                ThrowWarning("CreateIntrantDialog.sValidationApproUnitRequired");

            if (IsSemence)
            {
                ApproSemence semence = ApproSemence;
                if (semence == null)
                    throw new Exception("CreateIntrantDialog.sNoIntrant");

                if (_appProperties.SupportApproEspeceEDI && string.IsNullOrEmpty(semence.IDCulture))
                    ThrowWarning("CreateIntrantDialog.sValidationApproCultureEDIRequired");
            }
        }

        /// <summary>
        /// Blocked while the current row has unsaved edits, or when no row follows. With an empty
        /// list, Position -1 &gt;= Count-1 = -1, so it returns false.
        /// </summary>
        internal bool MoveNext()
        {
            if (_isEditing)
                return false;

            if (_approsSource.Position >= (_approsSource.Count - 1))
                return false;

            RaiseApproChanged(false);
            try
            {
                // An unmodified new product is discarded instead of being kept while moving on.
                // Removing it leaves the binding source on the row that followed it.
                if (_isCreating)
                    _approsSource.RemoveCurrent();
                else
                    _approsSource.MoveNext();

                _isCreating = false;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// Like MoveNext, but blocked on the first row or an empty list, where Position is 0 or -1.
        /// An unchanged new row is removed instead of being stepped back from.
        /// </summary>
        internal bool MovePrevious()
        {
            if (_isEditing)
                return false;

            if (_approsSource.Position <= 0)
                return false;

            RaiseApproChanged(false);
            try
            {
                if (_isCreating)
                    _approsSource.RemoveCurrent();
                else
                    _approsSource.MovePrevious();

                _isCreating = false;
                _isEditing = false;
                return true;
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// With true, subscribes to the binding source's CurrentItemChanged and to PropertyChanged
        /// on the current appro and its two detail records; with false, unsubscribes them. Calls
        /// are paired, false then true, around every change of current row, so the handlers follow
        /// the row. Reading ApproFertilisant and ApproSemence here loads them, or creates blank
        /// ones, when they are not cached.
        /// </summary>
        private void RaiseApproChanged(bool raise)
        {
            // Fresh delegate instances can remove earlier subscriptions because delegates compare
            // equal by target and method.
            EventHandler approHandler = new EventHandler(CurrentApproPropertyChanged);
            PropertyChangedEventHandler approListHandler = new PropertyChangedEventHandler(Appro_PropertyChanged);

            if (raise)
            {
                _approsSource.CurrentItemChanged += approHandler;
                // The count check guards the Appro dereference: with an empty list, Current is
                // null.
                if (_approsSource.Count > 0)
                {
                    // Mono's BindingSource raises no CurrentItemChanged when a property of the
                    // current item changes, so the current product is also listened to itself.
                    Appro.PropertyChanged += approListHandler;

                    if (ApproFertilisant != null)
                        ApproFertilisant.PropertyChanged += approListHandler;

                    if (ApproSemence != null)
                        ApproSemence.PropertyChanged += approListHandler;
                }
            }
            else
            {
                _approsSource.CurrentItemChanged -= approHandler;
                if (_approsSource.Count > 0)
                {
                    Appro.PropertyChanged -= approListHandler;

                    if (ApproFertilisant != null)
                        ApproFertilisant.PropertyChanged -= approListHandler;

                    if (ApproSemence != null)
                        ApproSemence.PropertyChanged -= approListHandler;
                }
            }
        }

        /// <summary>
        /// Runs whenever the current row changes, whatever caused the move. Detaching before the
        /// caches are cleared removes the handler from the old detail records, and reattaching
        /// loads and listens to those of the new row.
        /// </summary>
        private void _approsBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            RaiseApproChanged(false);
            try
            {
                SynchronizeLists();
            }
            finally
            {
                RaiseApproChanged(true);
            }
        }

        /// <summary>
        /// A change notification from either the binding source or the row's objects marks the row
        /// as edited.
        /// </summary>
        private void CurrentApproPropertyChanged(object sender, EventArgs e)
        {
            _isEditing = true;
        }

        private void Appro_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _isEditing = true;
        }

        #region ACCESS PROPERTIES

        /// <summary>
        /// Null when the list is empty or the current item is not an Appro.
        /// </summary>
        internal Appro Appro
        {
            get { return _approsSource.Current as Appro; }
        }

        /// <summary>
        /// Loads the current appro's fertiliser details once and caches them. When the database has
        /// none, returns an unsaved blank record keyed to the appro, so it never returns null.
        /// Requires a current appro.
        /// </summary>
        internal ApproFertilisant ApproFertilisant
        {
            get
            {
                if (_approFertilisant == null)
                {
                    _approFertilisant = Db.GetApproFertilisant(Appro.ID);
                    if (_approFertilisant == null)
                        _approFertilisant = new ApproFertilisant() { IDAppro = Appro.ID };
                }

                return _approFertilisant;
            }
        }

        /// <summary>
        /// Same caching as ApproFertilisant, but for seed details; a blank record starts with no
        /// culture.
        /// </summary>
        internal ApproSemence ApproSemence
        {
            get
            {
                if (_approSemence == null)
                {
                    _approSemence = Db.GetApproSemence(Appro.ID);
                    if (_approSemence == null)
                        _approSemence = new ApproSemence() { IDAppro = Appro.ID, IDCulture = null };
                }

                return _approSemence;
            }
        }

        internal int Count
        {
            get { return _approsSource.Count; }
        }

        internal int Position
        {
            get { return _approsSource.Position; }
        }

        internal FamilleAppro GetFamilleAppro()
        {
            Appro appro = Appro;
            if (appro != null)
                return Db.GetFamilleAppro(appro.IDFamille);

            return null;
        }

        internal TypeFamilleAppro GetTypeFamilleAppro()
        {
            FamilleAppro appro = GetFamilleAppro();
            if (appro != null)
                return Db.GetTypeFamilleAppro(appro.IDTypeFamille);

            return null;
        }

        internal Unite GetUnite()
        {
            Appro appro = Appro;
            if (appro != null)
                return Db.GetUnite(appro.IDUnite);

            return null;
        }

        internal Culture GetCulture()
        {
            return Db.GetCulture(ApproSemence.IDCulture);
        }

        /// <summary>
        /// Looked up with the same seed IDCulture as GetCulture.
        /// </summary>
        internal EspeceEDI GetEspeceEDI()
        {
            return Db.GetEspeceEDI(ApproSemence.IDCulture);
        }

        internal Variete GetVariete()
        {
            return Db.GetVariete(ApproSemence.IDVariete);
        }

        internal TypeProduit GetTypeProduit()
        {
            return Db.GetTypeProduit(ApproFertilisant.IDTypeProduit);
        }

        internal IList<InterventionAppro> InterventionAppros
        {
            get { return _interventionAppros; }
        }

        internal bool IsCreating
        {
            get { return _isCreating; }
        }

        internal bool IsEditing
        {
            get { return _isEditing; }
        }

        internal Database Db
        {
            get { return _db; }
        }

        /// <summary>
        /// False when there is no current appro or its family is not found. Otherwise the family's
        /// type, as mapped by the app properties, must be Fertilisant.
        /// </summary>
        internal bool IsFertilisant
        {
            get
            {
                FamilleAppro famille = GetFamilleAppro();
                return (famille != null)
                    && (_appProperties.GetTypeFamilleAppro(famille.IDTypeFamille) == TypeFamilleApproEnum.Fertilisant);
            }
        }

        internal bool IsSemence
        {
            get
            {
                FamilleAppro famille = GetFamilleAppro();
                return (famille != null)
                    && (_appProperties.GetTypeFamilleAppro(famille.IDTypeFamille) == TypeFamilleApproEnum.Semence);
            }
        }

        internal bool IsTypeProduit
        {
            get
            {
                FamilleApproEnum famille = _appProperties.GetFamilleAppro(Appro.IDFamille);
                // Only organic matters and sludges carry a product type.
                return (famille == FamilleApproEnum.MatieresOrganiques) || (famille == FamilleApproEnum.Boues);
            }
        }

        internal bool IsDoseSemence
        {
            get
            {
                TypeUniteEnum type = _appProperties.GetTypeUnite(Appro.IDUnite);
                // True when the unit is the seed dose.
                return (type == TypeUniteEnum.DoseSemence);
            }
        }

        /// <summary>
        /// False when no EDI species matches the seed's culture; otherwise returns the species' PMG
        /// flag.
        /// </summary>
        internal bool IsPMG
        {
            get
            {
                EspeceEDI espece = GetEspeceEDI();
                if (espece == null)
                    return false;
                return espece.PMG;
            }
        }

        internal bool IsCurrentCulture
        {
            get
            {
                Culture culture = GetCulture();
                return (culture != null);
            }
        }

        internal bool IsCurrentFamille
        {
            // Requires a current appro.
            get { return (Appro.IDFamille != null); }
        }

        internal bool IsCurrentFamilleUnite
        {
            get { return (Appro.IDFamille != null && Appro.IDUnite != null); }
        }

        /// <summary>
        /// Looks up the trimmed name in upper case with the GetByNomInvariant query, so "  ble  "
        /// is searched as "BLE". A match counts only when it belongs to a different appro, so a
        /// saved appro never clashes with itself.
        /// </summary>
        internal bool IsExistName
        {
            get
            {
                Appro appro = Appro;
                if (appro == null)
                    return false;

                string nom = appro.Nom;
                if (nom == null)
                    return false;

                nom = nom.Trim();
                if (nom.Length == 0)
                    return false;

                string findSql = ApproQuery.GetByNomInvariant();
                Appro approExist = ((SqlCeDatabase)_db).Manager.GetObject<Appro>(findSql, nom.ToUpper());
                if (approExist == null)
                    return false;

                return !approExist.ID.Equals(appro.ID);
            }
        }

        /// <summary>
        /// True when the appro is used by a saved intervention, or by the appros of the
        /// intervention being edited.
        /// </summary>
        internal bool IsInIntervention
        {
            get
            {
                return Db.ContainsInterventionAppro(Appro.ID) || IsInInterventionEnCours;
            }
        }

        internal bool IsInInterventionEnCours
        {
            get
            {
                return InterventionAppros != null && InterventionAppros.Exists(ia => ia.IDAppro.Equals(Appro.ID));
            }
        }

        /// <summary>
        /// Only for appros in use: compares the unit stored in the database with the unit being
        /// edited.
        /// </summary>
        internal bool IsOldUniteChanged
        {
            get
            {
                if (IsInIntervention)
                {
                    Appro oldAppro = Db.GetAppro(Appro.ID);
                    return oldAppro.IDUnite != Appro.IDUnite;
                }
                return false;
            }
        }

        /// <summary>
        /// True only when the stored family is an organic fertiliser and the edited family is not.
        /// The reverse change, or any appro not in use, gives false.
        /// </summary>
        internal bool IsOldEngraisOrganiqueChanged
        {
            get
            {
                if (IsInIntervention)
                {
                    Appro oldAppro = Db.GetAppro(Appro.ID);
                    bool oldIsApproEO = _appProperties.EngraisOrganique(oldAppro.IDFamille);

                    if (oldIsApproEO)
                        return !_appProperties.EngraisOrganique(Appro.IDFamille);
                }
                return false;
            }
        }


        #endregion
    }
}
