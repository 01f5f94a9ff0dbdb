/*
 * Drives the editing of agricultural interventions shown through a WinForms BindingSource. It
 * loads the intervention list and sorts it, loads the parcel and supply rows of the current
 * intervention only when first asked, and keeps a per-intervention cache used for targets,
 * registered doses and alerts. Two flags record whether the current row is a new unsaved one and
 * whether anything was changed. Change handlers set the second flag, and navigation, creation,
 * cancel, save, delete and reset wrap their work between RaiseInterventionChanged(false) and
 * RaiseInterventionChanged(true), so their own changes do not count as user edits. Navigation
 * refuses to move while edits are pending, so callers must run SaveChanges or CancelChanges first.
 * Supply quantities are kept equal to dose times total worked surface whenever parcels, surfaces
 * or doses change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivimex.ComponentModel;
using Mivimex.Data;
using Obmevo.Data;

namespace Obmevo.Forms
{
	internal class fInterventionData
	{
		private Database _db;
		private AppProperties _appProperties;
		/// <summary>
		/// Binding source supplied by the caller. This class replaces its DataSource and Sort, and
		/// Close clears them again.
		/// </summary>
		private BindingSource _interventionsSource;
		/// <summary>
		/// Child rows of the current intervention. Null means not loaded yet, and the
		/// InterventionParcelles property loads them on first access. SynchronizeLists resets this
		/// field to null whenever the current intervention changes.
		/// </summary>
		private BindingList<InterventionParcelle> _parcellesSource;
		/// <summary>
		/// Same lifecycle as _parcellesSource; LoadParcellesAppros always loads both lists
		/// together.
		/// </summary>
		private BindingList<InterventionAppro> _approsSource;
		/// <summary>
		/// Caches keyed by intervention ID. The CacheIntervention property fills them on demand,
		/// RemoveCacheIntervention drops one, and UpdateIntervention replaces them all.
		/// </summary>
		private Dictionary<string, CacheIntervention> _caches;
		/// <summary>
		/// True while the current row is the one added by AddNew and not yet saved. Cancel, delete,
		/// MoveFirst and MovePrevious then remove that row instead of reverting it.
		/// </summary>
		private	bool _isCreating;
		/// <summary>
		/// Set by the change handlers and by the Add/Remove methods. Cleared after save, cancel,
		/// navigation or creation.
		/// </summary>
		private bool _isEditing;

		#region Constructors

		/// <summary>
		/// Steps run in this order: load the list and sort it by date then order, reset the child
		/// lists, attach the edit detectors, and only then hook CurrentChanged. As a result the
		/// initial load does not run the current-change handler.
		/// </summary>
		internal fInterventionData(Database db, BindingSource interventionsSource)
		{
			_db = db;
			_appProperties = AppProperties.Get(db);
			_caches = new Dictionary<string, CacheIntervention>();

			_interventionsSource = interventionsSource;

			_interventionsSource.DataSource = _db.GetInterventions();
			_interventionsSource.Sort = "Date, Ordre";

			SynchronizeLists();

			RaiseInterventionChanged(true);

			// Evenement déclenché à la fin de tous les autres évenements (MoveNext, etc.)
			_interventionsSource.CurrentChanged += _interventionsBindingSource_CurrentChanged;
		}

		#endregion

		#region Events

		/// <summary>
		/// Detaches the listeners first, so that reloading the child lists and filling the burial
		/// mode and delay are not counted as edits. The finally block reattaches them to the new
		/// current intervention even if the update throws.
		/// </summary>
		private void _interventionsBindingSource_CurrentChanged(object sender, EventArgs e)
		{
			RaiseInterventionChanged(false);

			try
			{
				// Resynchronisation des listes associées à l'intervention courante, InterventionParcelle et InterventionAppro
				SynchronizeLists();

				// Mode et délai d'enfouissement
				if (Intervention != null)
					UpdateModeDelaiEnfouis();
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}
		
		/// <summary>
		/// Shared handler for the binding source's CurrentItemChanged and the current
		/// intervention's PropertyChanged. Any firing while it is attached marks the intervention
		/// as edited.
		/// </summary>
		private void _interventionPropertyChanged(object sender, EventArgs e)
		{
			_isEditing = true;
		}
		
		/// <summary>
		/// Fires for any add, remove or item change in the parcel or supply list of the current
		/// intervention.
		/// </summary>
		private void _interventionDatas_ListChanged(object sender, ListChangedEventArgs e)
		{
			_isEditing = true;
		}
		
		#endregion

		#region Properties

		/// <summary>
		/// Creates the cache for the current intervention on first use, seeded with its parcel rows
		/// (which loads them if needed). Later calls reuse it until it is removed. A current
		/// intervention is required, since the property reads Intervention.ID.
		/// </summary>
		internal CacheIntervention CacheIntervention
		{
			get
			{
				string idIntervention = Intervention.ID;
				
				if (!_caches.ContainsKey(idIntervention))
					_caches[idIntervention] = new CacheIntervention(_db, InterventionParcelles);

				return _caches[idIntervention];
			}
		}
		
		internal AppProperties AppProperties
		{
			get { return _appProperties; }
		}
		
		internal int Count
		{
			get { return _interventionsSource.Count; }
		}
		
		internal Database Db
		{
			get { return _db; }
		}

		internal bool HasSupply
		{
			get { return InterventionAppros.Count != 0; }
		}
		
		/// <summary>
		/// True as soon as one supply row belongs to a family that the application properties
		/// classify as organic fertiliser. False for an empty supply list.
		/// </summary>
		internal bool HasOrganicFertilizer
		{
			get
			{
				foreach (InterventionAppro appro in InterventionAppros)
				{
					if (_appProperties.EngraisOrganique(appro.IDFamilleAppro))
						return true;
				}

				return false;
			}
		}
		
		/// <summary>
		/// Null when the binding source has no current item or the current item is not an
		/// Intervention.
		/// </summary>
		internal Intervention Intervention
		{
			get { return _interventionsSource.Current as Intervention; }
		}
		
		/// <summary>
		/// Loads both child lists together on first access. The returned BindingList is the field
		/// itself, so adding or removing through it raises ListChanged.
		/// </summary>
		internal IList<InterventionAppro> InterventionAppros
		{
			get
			{
				if (_approsSource == null)
					LoadParcellesAppros();

				return _approsSource;
			}
		}
		
		internal IList<InterventionParcelle> InterventionParcelles
		{
			get
			{
				if (_parcellesSource == null)
					LoadParcellesAppros();

				return _parcellesSource;
			}
		}
		
		internal bool IsCreating
		{
			get { return _isCreating; }
		}
		
		internal bool IsEditing
		{
			get { return _isEditing; }
		}

		internal int Position
		{
			get { return _interventionsSource.Position; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Appends a new intervention and makes it current, with a fresh ID, the database's default
		/// operation, today's date, zero duration and status "R". Returns false without adding when
		/// an untouched new intervention is already pending. Throws when the binding source forbids
		/// adding.
		/// </summary>
		internal bool AddNew()
		{
			if (_isCreating && !_isEditing)
				return false;

			if (!_interventionsSource.AllowNew)
				throw new InvalidOperationException("L'ajout d'intervention est refusé dans ce contexte.");
	
			RaiseInterventionChanged(false);

			try
			{
				Intervention intervention = new Intervention();
				intervention.ID = NewInterventionID();
				intervention.IDOperation = _db.GetDefaultIDOperation();
				intervention.Date = DateTime.Today;
				intervention.DureeHeures = 0;
				intervention.DureeMinutes = 0;
				intervention.Status = "R";
				
				// Add returns the index of the new row, and setting Position makes that row
				// current.
				int position = _interventionsSource.Add(intervention);
				_interventionsSource.Position = position;
				
				// Resetting the flags after the add and the move clears any edit flag raised while
				// they ran. The new row then counts as created but unedited.
				_isCreating = true;
				_isEditing = false;

				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}
		
		/// <summary>
		/// Adds one supply row for each appro not already present, matched by appro ID, so
		/// duplicates in the input are skipped too. Each row gets its fixed fields from the appro,
		/// a default target, a dose equal to the registered minimum (for the appro and its target
		/// when one was chosen), and a quantity from the total worked surface. Burial mode and
		/// delay are refreshed when the intervention counts as edited. Alerts are rechecked for all
		/// rows in every case. Needs a current intervention.
		/// </summary>
		internal void AddAppros(IList<Appro> appros)
		{
			if (appros == null || appros.Count == 0)
				return;

			string idIntervention = Intervention.ID;
			IList<InterventionAppro> interventionAppros = this.InterventionAppros;
			
			foreach (Appro appro in appros)
			{
				int count = interventionAppros.Count(delegate(InterventionAppro ia) { return ia.IDAppro.Equals(appro.ID); });

				if (count == 0)
				{
					InterventionAppro interventionAppro = new InterventionAppro();
					interventionAppro.IDIntervention = idIntervention;
					interventionAppro.IDAppro = appro.ID;
					
					// Champs non NULLables
					UpdateInterventionAppro(interventionAppro, appro);

					// Cibles correspondantes à l'appro
					List<Cible> cibles = GetCibles(interventionAppro);

					if (cibles != null && cibles.Count != 0)
					{
						// Nombre de cible = 1 : on prend forcément la seule disponible
						// Nombre de cible > 2 : On ne prend aucune cible pour laisser l'utilisateur réellement choisir l'unique cible
						// Nombre de cible = 2 : On prend forcément la cible non Aucune disponible car valeur par défaut correspondant à l'Aucune cible
						Cible cible = null;

						// With one target or more than two, the first entry is taken. With exactly
						// two, the second is taken only when the first is the database's default
						// target. A taken entry equal to Cible.Vide leaves IDCible null. Example:
						// [Vide, T1, T2] picks Vide, so no target is set.
						if (cibles.Count == 1 || cibles.Count > 2)
						{
							cible = cibles[0];
						}
						else
						{
							// Prendre la seule cible disponible, la non vide
							string idDefaut = _db.GetDefaultIDCible();

							if (idDefaut != null && idDefaut == cibles[0].ID)
								cible = cibles[1];
						}

						if (cible != null && !cible.Equals(Cible.Vide))
							interventionAppro.IDCible = cible.ID;
					}

					// Dose par défaut en fonction de l'appro et de la cible
					if (interventionAppro.IDCible == null)
						interventionAppro.Dose = CacheIntervention.GetDoseHomologueeMin(interventionAppro.IDAppro);
					else
						interventionAppro.Dose = CacheIntervention.GetDoseHomologueeMin(interventionAppro.IDAppro, interventionAppro.IDCible);

					// Quantité par appro
					UpdateQuantiteAppro(interventionAppro);

					interventionAppros.Add(interventionAppro);					
					_isEditing = true;
				}
			}

			// Mode et délai d'enfouissement
			if (_isEditing)
				UpdateModeDelaiEnfouis();

			CheckAlertesAppros();
		}
		
		/// <summary>
		/// An existing row (matched by parcel ID) only has its worked surface reset to the full
		/// parcel surface. A missing row is built with a new ID, the default surface type, the
		/// parcel's fixed fields, and the last vegetative stage already used for the same crop in
		/// this intervention. Either way the intervention counts as edited. Crops of the new rows
		/// go to the cache, and all supply quantities are recomputed because the total surface
		/// changed.
		/// </summary>
		internal void AddParcelles(IList<Parcelle> parcelles)
		{
			if (parcelles == null || parcelles.Count == 0)
				return;

			string idIntervention = Intervention.ID;
			IList<InterventionParcelle> interventionParcelles = this.InterventionParcelles;
			List<string> idCultures = new List<string>();
			
			foreach (Parcelle parcelle in parcelles)
			{
				InterventionParcelle interventionParcelle = interventionParcelles.FirstOrDefault(delegate(InterventionParcelle ip) { return ip.IDParcelle.Equals(parcelle.ID); });

				if (interventionParcelle != null)
				{
					interventionParcelle.SurfaceTravaillee = parcelle.Surface;
				}
				else
				{
					interventionParcelle = new InterventionParcelle();
					interventionParcelle.ID = NewInterventionParcelleID();
					interventionParcelle.IDIntervention = idIntervention;
					interventionParcelle.IDParcelle = parcelle.ID;
					interventionParcelle.IDStadeVegetatif = GetLastIDStadeVegetatif(parcelle.IDCulture);
					interventionParcelle.IDTypeSurface = _db.GetDefaultIDTypeSurface();
					interventionParcelle.SurfaceTravaillee = parcelle.Surface;
					// Champs non NULLables
					interventionParcelle.IDExploitation = parcelle.IDExploitation;
					interventionParcelle.IDCampagne = parcelle.IDCampagne;
					interventionParcelle.IDCulture = parcelle.IDCulture;
					interventionParcelle.NomCulture = parcelle.NomCulture;
					interventionParcelle.NomParcelle = parcelle.Nom;
					interventionParcelle.DateDebut = parcelle.DateDebut;
					interventionParcelle.DateFin = parcelle.DateFin;
					interventionParcelle.NomUnite = _db.Dossier.NomUniteSurface;
	
					interventionParcelles.Add(interventionParcelle);
					idCultures.Add(interventionParcelle.IDCulture);
				}

				_isEditing = true;
			}

			if (idCultures.Count != 0)
				CacheIntervention.AddCultures(idCultures);

			UpdateQuantiteAppros();
		}
		
		/// <summary>
		/// Returns false when there is nothing to undo. The cache is dropped first, while its
		/// intervention is still current. A new row is then removed from the binding source. An
		/// existing row has its pending edits cancelled, and its child lists are dropped so they
		/// are reloaded from the database on next access.
		/// </summary>
		internal bool CancelChanges()
		{
			if (!_isCreating && !_isEditing)
				return false;

			RaiseInterventionChanged(false);
			
			try
			{
				RemoveCacheIntervention();

				if (_isCreating)
				{
					if (!_interventionsSource.AllowRemove)
						throw new InvalidOperationException("La suppression d'intervention est refusée dans ce contexte.");

					_interventionsSource.RemoveCurrent();
				}
				else
				{
					_interventionsSource.CancelEdit();
					SynchronizeLists();
				}
				
				_isCreating = false;
				_isEditing = false;

				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}		
		}

		/// <summary>
		/// Rechecks homologation and dose for one supply row, plus the mixture check over all
		/// supply rows, since one row can change how the mix is judged.
		/// </summary>
		internal void CheckAlertesAppro(InterventionAppro interventionAppro)
		{
			CheckAlertesHomologation(interventionAppro);
			CheckAlertesMelange();
			CheckAlertesDoseHomologuee(interventionAppro);
		}

		/// <summary>
		/// This wrapper and the ones below pass the current intervention and its lists to the
		/// cache's checks; each builds the cache on first use.
		/// </summary>
		internal void CheckAlertesAppros()
		{
			CacheIntervention.CheckAlertesAppros(Intervention, InterventionParcelles, InterventionAppros);
		}

		internal void CheckAlertesDoseHomologuee()
		{
			CacheIntervention.CheckDoseHomologuee(InterventionAppros);
		}
		
		internal void CheckAlertesDoseHomologuee(InterventionAppro interventionAppro)
		{
			CacheIntervention.CheckDoseHomologuee(interventionAppro);
		}

		internal void CheckAlertesHomologation()
		{
			CacheIntervention.CheckHomologation(Intervention, InterventionParcelles, InterventionAppros);
		}

		internal void CheckAlertesHomologation(InterventionAppro interventionAppro)
		{
			CacheIntervention.CheckHomologation(Intervention, InterventionParcelles, interventionAppro);
		}

		internal void CheckAlertesMelange()
		{
			CacheIntervention.CheckMelange(InterventionAppros);
		}

		/// <summary>
		/// Detaches the edit listeners and the CurrentChanged handler, then clears sort and data
		/// source. Nothing is reattached, and _interventionsSource is null afterwards, so members
		/// that read it cannot be called after Close.
		/// </summary>
		internal void Close()
		{
			RaiseInterventionChanged(false);
			
			_interventionsSource.CurrentChanged -= _interventionsBindingSource_CurrentChanged;

			_interventionsSource.Sort = null;
			_interventionsSource.DataSource = null;
			_interventionsSource = null;
		}
		
		/// <summary>
		/// Returns the targets offered for a supply row. When SupportFiltreCiblePhyto is set, every
		/// family other than plant protection gets an empty list; an unknown family counts as
		/// Divers.
		/// </summary>
		internal List<Cible> GetCibles(InterventionAppro interventionAppro)
		{
			if (_db.SupportFiltreCiblePhyto)
			{
				// Sur Géofolia, les cible ne sont disponibles que pour les appro de type Phyto
				FamilleAppro familleAppro = _db.GetFamilleAppro(interventionAppro.IDFamilleAppro);
				TypeFamilleApproEnum typeFamilleAppro = familleAppro != null ? _appProperties.GetTypeFamilleAppro(familleAppro.IDTypeFamille) : TypeFamilleApproEnum.Divers;
				
				// Si on a pas un appro qui ne soit pas phyto
				if (typeFamilleAppro != TypeFamilleApproEnum.Phytosanitaire)
					return new List<Cible>();
			}
			
			List<Cible> cibles;
			
			// Plusieurs cas :
			// 1- Pas d'usages de la famille appro, on prend toutes les cibles (Vide ou Géofolia)
			// 2- Usages de la famille appro et Vide = Isamarge : on effectue l'intersection des cibles entre appro et parcelles et si aucune on prend tout (Vide et usages)
			// 3- Usages de la famille appro et Vide = Géofolia : on effectue l'intersection des cibles entre appro et parcelles
			if (!_db.ContainsUsages)
				cibles = _db.Cibles.ToList();
			else
			{
				cibles = CacheIntervention.GetCiblesCommunes(interventionAppro, true);

				if (_appProperties is IsamargeProperties)
				{
					// With Isamarge properties, an intersection that is empty or holds only the
					// default target falls back to every target of the database.
					if (cibles.Count == 0 || (cibles.Count == 1 && cibles[0].ID == _appProperties.DefaultIDCible))
						cibles = _db.Cibles.ToList();
				}
			}
			
			// A non-empty result gets Cible.Vide at index 0 unless the application's default
			// target ID is already in it, so the user can choose no target. An empty list stays
			// empty.
			if (cibles.Count != 0)
			{	
				// On s'assure que la Cible par défaut fasse partie de la liste retenue
				string idDefaut = _appProperties.DefaultIDCible;
				if (idDefaut == null || !cibles.Exists(delegate(Cible c) { return c.ID.Equals(idDefaut); }))
					cibles.Insert(0, Cible.Vide);
			}

			return cibles;
		}

		/// <summary>
		/// Uses the intervention's own delay, otherwise the database default, and Vide when neither
		/// exists.
		/// </summary>
		internal DelaiEnfouissement GetDelaiEnfouissement()
		{
			string idDelaiEnfouis = Intervention.IDDelaiEnfouis ?? _db.GetDefaultIDDelaiEnfouis();

			if (idDelaiEnfouis == null)
				return DelaiEnfouissement.Vide;

			return _db.GetDelaiEnfouissement(idDelaiEnfouis);
		}

		/// <summary>
		/// Puts Vide at the top when the application has no default delay or the database does not
		/// know that default. ToList copies the list before the insert, so the list returned by the
		/// database is not modified.
		/// </summary>
		internal IList<DelaiEnfouissement> GetDelaisEnfouissement()
		{
			IList<DelaiEnfouissement> delaisEnfouissement = _db.DelaisEnfouissement;

			// L'élément doit être vide sauf si il n'est pas nullable et que les informations n'ont pas encore été saisies
			if (delaisEnfouissement.Count != 0)
			{
				string idDelaiEnfouis = _appProperties.DefaultIDDelaiEnfouis;
				
				if (idDelaiEnfouis == null || _db.GetDelaiEnfouissement(idDelaiEnfouis) == null)
				{
					delaisEnfouissement = delaisEnfouissement.ToList();
					delaisEnfouissement.Insert(0, DelaiEnfouissement.Vide);
				}
			}

			return delaisEnfouissement;
		}
		
		/// <summary>
		/// Returns the campaign shared by all loaded parcel rows. Returns null when the rows are
		/// not loaded, are empty, or span different campaigns. It reads the field rather than the
		/// property, so it never triggers a load. Example: campaigns A, A, B give null; A, A give
		/// A.
		/// </summary>
		internal string GetIDCampagneParcelles()
		{
			if (_parcellesSource == null)
				return null;
			
			if (_parcellesSource.Count == 0)
				return null;

			string idCampagne = null;
				
			foreach (InterventionParcelle parcelle in _parcellesSource)
			{
				if (String.IsNullOrEmpty(idCampagne))
					idCampagne = parcelle.IDCampagne;
				else if (!parcelle.IDCampagne.Equals(idCampagne))
					return null;
			}

			return idCampagne;
		}

		// Stade végétatif de la dernière parcelle avec le même couple exploitation/culture
		private string GetLastIDStadeVegetatif(string idCulture)
		{
			if (String.IsNullOrEmpty(idCulture))
				return null;
			
			// subterfuge sinon rien ne va !!
			IEnumerable<InterventionParcelle> reverse = InterventionParcelles.Reverse();
			
			// Walks the rows from last to first through Enumerable.Reverse, which leaves the list
			// order unchanged. Returns the first stage found for the crop, skipping rows without a
			// stage, and null when none matches.
			foreach (InterventionParcelle parcelle in reverse)
			{
				if (idCulture.Equals(parcelle.IDCulture) && parcelle.IDStadeVegetatif != null)
					return parcelle.IDStadeVegetatif;
			}

			return null;
		}
		
		/// <summary>
		/// Uses the intervention's own mode, otherwise the database default, and Vide when neither
		/// exists.
		/// </summary>
		internal ModeEnfouissement GetModeEnfouissement()
		{
			string idModeEnfouis = Intervention.IDModeEnfouis ?? _db.GetDefaultIDModeEnfouis();

			if (idModeEnfouis == null)
				return ModeEnfouissement.Vide;

			return _db.GetModeEnfouissement(idModeEnfouis);
		}

		/// <summary>
		/// Same Vide rule and copy-before-insert as GetDelaisEnfouissement, applied to burial
		/// modes.
		/// </summary>
		internal IList<ModeEnfouissement> GetModesEnfouissement()
		{
			IList<ModeEnfouissement> modesEnfouissement = _db.ModesEnfouissement;

			// L'élément doit être vide sauf si il n'est pas nullable et que les informations n'ont pas encore été saisies
			if (modesEnfouissement.Count != 0)
			{
				string idModeEnfouis = _appProperties.DefaultIDModeEnfouis;
				
				if (idModeEnfouis == null || _db.GetModeEnfouissement(idModeEnfouis) == null)
				{
					modesEnfouissement = modesEnfouissement.ToList();
					modesEnfouissement.Insert(0, ModeEnfouissement.Vide);
				}
			}

			return modesEnfouissement;
		}

		/// <summary>
		/// Falls back to the default operation when the current intervention has none.
		/// </summary>
		internal Operation GetOperation()
		{
			return _db.GetOperation(Intervention.IDOperation ?? _db.GetDefaultIDOperation());
		}

		private int GetOrdreMax(DateTime date)
		{
			// Highest Ordre among loaded interventions on the given date. When a new intervention
			// is saved, the new row itself is in the list with that date, so the sequence is not
			// empty there. Example: orders 1 and 3 on that date give 3, so the new row gets 4.
			IList<Intervention> interventions = _interventionsSource.List as IList<Intervention>;
			return interventions.Where(delegate(Intervention i) { return i.Date == date; }).Max(delegate(Intervention i) { return i.Ordre; });
		}
		
		/// <summary>
		/// Total worked surface of all parcel rows, 0 when there are none.
		/// </summary>
		internal float GetSurfacesTravaillees()
		{
			return InterventionParcelles.Sum(delegate(InterventionParcelle ip) { return ip.SurfaceTravaillee; });
		}

		internal float GetSurfacesTravaillees(int decimals)
		{
			// Rounds each row before summing, using the double overload of Math.Round, then
			// converts back to float. Example: 1.234 and 2.346 at 2 decimals sum as 1.23 + 2.35 =
			// 3.58.
			double result = InterventionParcelles.Sum(delegate(InterventionParcelle ip) { return Math.Round(ip.SurfaceTravaillee, decimals); });
			return Convert.ToSingle(result);
		}

		/// <summary>
		/// Stages of the parcel's crop, with Vide in front whenever at least one exists, so a stage
		/// can be cleared.
		/// </summary>
		internal List<StadeVegetatif> GetStadesVegetatif(InterventionParcelle interventionParcelle)
		{
			List<StadeVegetatif> stadesVegetatif = _db.GetStadesVegetatif(interventionParcelle.IDCulture);

			if (stadesVegetatif.Count != 0)
				stadesVegetatif.Insert(0, StadeVegetatif.Vide);

			return stadesVegetatif;
		}
		
		/// <summary>
		/// Surface types offered for a parcel row: all types when the parcel is unknown, otherwise
		/// only types for which the parcel has a non-zero surface, sorted by Ordre. Other
		/// properties offer ST only for a non-zero parcel surface and always add Autre. Example
		/// with Geofolia properties, a fertilisation operation, SPEFumier 2 and SPELisier 0: ST,
		/// SPEFumier and the combined SPELiserFumier type.
		/// </summary>
		internal List<TypeSurface> GetTypesSurface(InterventionParcelle interventionParcelle)
		{
			IList<TypeSurface> typesSurface = _db.TypesSurface;
			Parcelle parcelle = _db.GetParcelle(interventionParcelle.IDParcelle);

			if (parcelle == null)
				return typesSurface.ToList();
			
			List<TypeSurface> result = new List<TypeSurface>();

			if (_appProperties is GeofoliaProperties)
			{
				// Toujours présent pour surface parcellaire	
				result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ST));
				
				// In the Geofolia branch the operation type decides which special surfaces apply;
				// any other operation type keeps only ST.
				Operation operation = _db.GetOperation(Intervention.IDOperation);
				TypeOperationEnum type = _appProperties.GetTypeOperation(operation);

				switch (type)
				{
					case TypeOperationEnum.Fertilisation:
						if (parcelle.SPEFumier != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPEFumier));

						if (parcelle.SPELisier != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPELiser));

						if (parcelle.SPEFumier != 0 || parcelle.SPELisier != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPELiserFumier));

						if (parcelle.SPEAutre != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPEAutre));

						if (parcelle.SNE != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SNE));

						break;
					
					case TypeOperationEnum.Phytosanitaire:
						if (parcelle.SZNT5 != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ZNT5));

						if (parcelle.SZNT20 != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ZNT20));

						if (parcelle.SZNT50 != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ZNT50));

						if (parcelle.SZNT100 != 0)
							result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ZNT100));
						
						break;
				}
			}
			else
			{
				// SurfacePac parcel
				if (parcelle.Surface != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ST));
					
				// SAU de la parcelle
				if (parcelle.SPEFumier != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPEFumier));
					
				if (parcelle.SPELisier != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPELiser));
					
				if (parcelle.SPEFumier != 0 || parcelle.SPELisier != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPELiserFumier));

				if (parcelle.SPEFiente != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SPEFiente));

				if (parcelle.SNE != 0)
					result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.SNE));

				// Toujours présent pour SAU	
				result.AddRange(typesSurface.Where(ts => _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.Autre));
			}
			
			if (result.Count > 1)
				return result.OrderBy(delegate(TypeSurface ts) { return ts.Ordre; }).ToList();
		
			return result;
		}
		
		/// <summary>
		/// Loads both child lists for the current intervention and hooks their ListChanged here.
		/// They then mark edits even when RaiseInterventionChanged(true) ran while the lists were
		/// still null and skipped them.
		/// </summary>
		private void LoadParcellesAppros()
		{
			Intervention intervention = Intervention;
			
			_parcellesSource = _db.GetInterventionParcelles(intervention);
			_approsSource = _db.GetInterventionAppros(intervention);
			
			// Evenement déclenché pour des mofications non prises en compte par l'évenement ListChanged
			// Par exemple une mofication de SurfaceTravaillee n'est pas remontée
			ListChangedEventHandler listChangedEvent = _interventionDatas_ListChanged;
			_parcellesSource.ListChanged += listChangedEvent;
			_approsSource.ListChanged += listChangedEvent;
		}
		
		private string NewInterventionID()
		{
			// Braced upper-case GUID text, the same format NewInterventionParcelleID produces.
			return Guid.NewGuid().ToString("B").ToUpper();
		}

		private string NewInterventionParcelleID()
		{
			return Guid.NewGuid().ToString("B").ToUpper();
		}
		
		/// <summary>
		/// Refuses while edits are pending or when already on the first row. A pending new row is
		/// removed together with its cache before moving, so it does not stay in the list.
		/// </summary>
		internal bool MoveFirst()
		{
			if (_isEditing)
				return false;
			
			if (_interventionsSource.Position <= 0)
				return false;

			RaiseInterventionChanged(false);
			
			try
			{
				if (_isCreating)
				{
					// Removing cache associated to this intervention
					RemoveCacheIntervention();
					
					// Remove new item
					_interventionsSource.RemoveCurrent();
				}

				_interventionsSource.MoveFirst();
				
				_isCreating = false;
				_isEditing = false;
				
				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}
		
		/// <summary>
		/// Refuses while edits are pending or on the last row. Unlike MoveFirst and MovePrevious,
		/// it does not remove a pending new row before moving; the creating flag is simply cleared.
		/// </summary>
		internal bool MoveLast()
		{
			if (_isEditing)
				return false;
			
			if (_interventionsSource.Position >= (_interventionsSource.Count - 1))
				return false;

			RaiseInterventionChanged(false);
			
			try
			{
				_interventionsSource.MoveLast();
				
				_isCreating = false;
				_isEditing = false;
				
				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}

		/// <summary>
		/// Same guards and flag handling as MoveLast, moving one row forward.
		/// </summary>
		internal bool MoveNext()
		{
			if (_isEditing)
				return false;
			
			if (_interventionsSource.Position >= (_interventionsSource.Count - 1))
				return false;

			RaiseInterventionChanged(false);
			
			try
			{
				_interventionsSource.MoveNext();
				
				_isCreating = false;
				_isEditing = false;

				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}

		/// <summary>
		/// When a new row is pending, removing it is the whole move. The binding source then makes
		/// another row current, and MovePrevious is not called as well.
		/// </summary>
		internal bool MovePrevious()
		{
			if (_isEditing)
				return false;
			
			if (_interventionsSource.Position <= 0)
				return false;

			RaiseInterventionChanged(false);
			
			try
			{
				if (_isCreating)
				{
					// Removing cache associated to this intervention
					RemoveCacheIntervention();

					// Remove new item
					_interventionsSource.RemoveCurrent();
				}
				else
					_interventionsSource.MovePrevious();
				
				_isCreating = false;
				_isEditing = false;
				
				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}
		
		/// <summary>
		/// When raise is true, attaches the edit detectors to the binding source, the current
		/// intervention and whichever child lists are loaded; when false, detaches them. The
		/// delegates are built afresh on each call, and removal still works because delegates to
		/// the same method on the same instance compare equal. Callers call it with false before
		/// programmatic changes and with true in a finally afterwards.
		/// </summary>
		private void RaiseInterventionChanged(bool raise)
		{
			EventHandler interventionPropertyChanged = _interventionPropertyChanged;
			ListChangedEventHandler interventionDatasListChanged = _interventionDatas_ListChanged;
			// Mono's BindingSource raises no CurrentItemChanged when a property of the current
			// item changes, so the current intervention is also listened to itself.
			PropertyChangedEventHandler currentPropertyChanged = _interventionPropertyChanged;
			
			if (raise)
			{
				_interventionsSource.CurrentItemChanged += interventionPropertyChanged;
				if (Intervention != null)
					Intervention.PropertyChanged += currentPropertyChanged;

				if (_parcellesSource != null)
					_parcellesSource.ListChanged += interventionDatasListChanged;
				
				if (_approsSource != null)
					_approsSource.ListChanged += interventionDatasListChanged;
			}
			else
			{
				_interventionsSource.CurrentItemChanged -= interventionPropertyChanged;
				if (Intervention != null)
					Intervention.PropertyChanged -= currentPropertyChanged;
				
				if (_parcellesSource != null)
					_parcellesSource.ListChanged -= interventionDatasListChanged;
				
				if (_approsSource != null)
					_approsSource.ListChanged -= interventionDatasListChanged;
			}
		}
		
		/// <summary>
		/// Drops the cache of the current intervention by reading Intervention.ID, so callers run
		/// it before the current row changes.
		/// </summary>
		private void RemoveCacheIntervention()
		{
			string idIntervention = Intervention.ID;
			
			if (_caches.ContainsKey(idIntervention))
				_caches.Remove(idIntervention);
		}
		
		/// <summary>
		/// Returns false for an untouched new row or when there is no current row. The cache is
		/// dropped and the database row deleted while the intervention is still current, since both
		/// read Intervention. Only then is the row removed from the binding source.
		/// </summary>
		internal bool RemoveCurrent()
		{
			if (_isCreating && !_isEditing)
				return false;

			if (_interventionsSource.Current == null)
				return false;

			if (!_interventionsSource.AllowRemove)
				throw new InvalidOperationException("La suppression d'intervention est refusée dans ce contexte.");

			RaiseInterventionChanged(false);
			
			try
			{
				// Removing cache associated to this intervention
				RemoveCacheIntervention();

				RemoveIntervention();

				_interventionsSource.RemoveCurrent();
				
				_isCreating = false;
				_isEditing = false;

				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}
		
		/// <summary>
		/// A new row was never saved, so only existing interventions are deleted. The delete runs
		/// in a transaction that is rolled back and rethrown on failure.
		/// </summary>
		private void RemoveIntervention()
		{
			if (_isCreating)
				return;

			DbManager dbManager = _db.Manager;
			
			using (dbManager.GetOpenedConnection())
			{
				dbManager.BeginTransaction();

				try
				{
					dbManager.Delete<Intervention>(Intervention);
					dbManager.CommitTransaction();
				}
				catch
				{
					dbManager.RollbackTransaction();
					throw;
				}
			}
		}
		
		/// <summary>
		/// Removes the given rows that are present. When the intervention counts as edited, burial
		/// mode and delay are refreshed, since organic fertiliser may be gone. Cache alerts are
		/// cleared for every passed row, and the mix is rechecked.
		/// </summary>
		internal void RemoveAppros(IList<InterventionAppro> interventionAppros)
		{
			if (interventionAppros == null || interventionAppros.Count == 0)
				return;

			foreach (InterventionAppro interventionAppro in interventionAppros)
			{
				if (InterventionAppros.Contains(interventionAppro))
				{
					InterventionAppros.Remove(interventionAppro);
					_isEditing = true;
				}
			}

			// Mode et délai d'enfouissement
			if (_isEditing)
				UpdateModeDelaiEnfouis();

			CacheIntervention.RemoveAlertesAppros(interventionAppros);
			CheckAlertesMelange();
		}
		
		/// <summary>
		/// Crops of the removed rows go to the cache, and all quantities are recomputed from the
		/// smaller total surface.
		/// </summary>
		internal void RemoveParcelles(IList<InterventionParcelle> interventionParcelles)
		{
			if (interventionParcelles == null || interventionParcelles.Count == 0)
				return;

			List<string> idCultures = new List<string>();

			foreach (InterventionParcelle interventionParcelle in interventionParcelles)
			{
				if (InterventionParcelles.Contains(interventionParcelle))	
				{
					InterventionParcelles.Remove(interventionParcelle);
					idCultures.Add(interventionParcelle.IDCulture);
					_isEditing = true;
				}
			}
			
			if (idCultures.Count != 0)
				CacheIntervention.RemoveCultures(idCultures);

			UpdateQuantiteAppros();
		}

		/// <summary>
		/// Discards the cache and has the binding source refresh the current item, without touching
		/// the flags.
		/// </summary>
		internal void ResetCurrent()
		{
			RaiseInterventionChanged(false);
			
			try
			{
				// Removing cache associated to this intervention
				RemoveCacheIntervention();

				_interventionsSource.ResetCurrentItem();
			}
			finally
			{
				RaiseInterventionChanged(true);
			}
		}

		/// <summary>
		/// Acts only with Geofolia properties and when the operation type changed. Every parcel row
		/// with a surface type set goes back to the ST type, its surface is recomputed, and
		/// quantities follow. Rows without a type are left alone, and nothing happens when no ST
		/// type exists.
		/// </summary>
		internal void ResetTypesSurface(TypeOperationEnum oldTypeOperation)
		{
			TypeOperationEnum typeOperation = _appProperties.GetTypeOperation(_db.GetOperation(Intervention.IDOperation));

			// Ne concerne que Géofolia à ce jour
			if (_appProperties is GeofoliaProperties && typeOperation != oldTypeOperation)
			{
				TypeSurface typeSurfaceParcellaire = _db.TypesSurface.FirstOrDefault(delegate(TypeSurface ts) { return _appProperties.GetTypeSurface(ts) == TypeSurfaceEnum.ST; });

				if (typeSurfaceParcellaire == null)
					return;

				foreach (InterventionParcelle parcelle in InterventionParcelles)
				{
					if (!String.IsNullOrEmpty(parcelle.IDTypeSurface))
					{
						parcelle.IDTypeSurface = typeSurfaceParcellaire.ID;
						UpdateSurfaceTravaillee(parcelle);
					}
				}

				UpdateQuantiteAppros();
			}
		}

		/// <summary>
		/// Returns false when nothing changed. Validation runs before listeners are detached and
		/// throws on the first failing check, leaving the flags as they were. After writing, a
		/// BindingListView source is re-sorted, because the date or order may have moved the row,
		/// and Position is set back to the same intervention.
		/// </summary>
		internal bool SaveChanges()
		{
			if (!_isEditing)
				return false;

			Validate();
			
			RaiseInterventionChanged(false);
			
			try
			{
				SaveIntervention();
				
				_interventionsSource.EndEdit();

				BindingListView<Intervention> source = _interventionsSource.DataSource as BindingListView<Intervention>;

				if (source != null)
				{
					Intervention intervention = Intervention;
					source.ApplySort();
					_interventionsSource.CurrencyManager.Refresh();
					_interventionsSource.Position = _interventionsSource.IndexOf(intervention);
				}

				_isCreating = false;
				_isEditing = false;

				return true;
			}
			finally
			{
				RaiseInterventionChanged(true);
			}		
		}
		
		/// <summary>
		/// Writes in one transaction. A new intervention gets an order one past the highest on its
		/// date; an existing one is deleted and reinserted. Child rows are inserted only when
		/// present. On failure the transaction is rolled back, a new intervention's earlier order
		/// is put back, and the exception propagates.
		/// </summary>
		private void SaveIntervention()
		{
			Intervention intervention = Intervention;

			// Tampon de sauvegarde en cas de plantage pendant la sauvegarde en base
			int ordreBak = intervention.Ordre;
		
			DbManager dbManager = _db.Manager;
			
			using (dbManager.GetOpenedConnection())
			{
				dbManager.BeginTransaction();

				try
				{
					if (_isCreating)
					{
						// Nouvel ordre (à la fin des interventions existantes à cette date) + 1ère modification de l'ordre de la parcelle courante
						intervention.Ordre = GetOrdreMax(intervention.Date) + 1;
					}
					else
					{
						// Suppression de l'intervention, il est plus facile de supprimer et de réinsérer dans cet ordre plutôt que de modifier
						dbManager.Delete<Intervention>(intervention);
					}
					
					// Insertion de l'intervention
					dbManager.Insert<Intervention>(intervention);

					// Insertion des parcelles travaillées si l'intervention en contient
					if (InterventionParcelles.Count != 0)
						dbManager.Insert<InterventionParcelle>(InterventionParcelles);

					// Insertion des produits si l'intervention en contient
					if (InterventionAppros.Count != 0)
						dbManager.Insert<InterventionAppro>(InterventionAppros);

					dbManager.CommitTransaction();
				}
				catch
				{
					dbManager.RollbackTransaction();

					if (_isCreating)
						intervention.Ordre = ordreBak;
					
					throw;
				}
			}
		}
		
		private void SynchronizeLists()
		{
			// Synchronisation de2 listes associées à l'intervention courante, InterventionParcelle et InterventionAppro
			// en les supprimant
			_parcellesSource = null;
			_approsSource = null;
		}
		
		private void ThrowWarning(string idMessage, params object[] args)
		{
			// These wrappers raise the matching warning kind with the intervention validation
			// caption key.
			Utils.Warning.Throw(idMessage, "Intervention.sValidationCaption", args);
		}

		private void ThrowPlotWarning(string idMessage, params object[] args)
		{
			Utils.Warning.ThrowPlot(idMessage, "Intervention.sValidationCaption", args);
		}

		private void ThrowSupplyWarning(string idMessage, params object[] args)
		{
			Utils.Warning.ThrowSupply(idMessage, "Intervention.sValidationCaption", args);
		}

		/// <summary>
		/// With organic fertiliser, a missing mode or delay takes the application default and
		/// values already set are kept; otherwise both are cleared.
		/// </summary>
		private void UpdateModeDelaiEnfouis()
		{
			Intervention intervention = Intervention;
			
			if (HasOrganicFertilizer)
			{
				if (intervention.IDModeEnfouis == null)
					intervention.IDModeEnfouis = _appProperties.DefaultIDModeEnfouis;

				if (intervention.IDDelaiEnfouis == null)
					intervention.IDDelaiEnfouis = _appProperties.DefaultIDDelaiEnfouis;
			}
			else
			{
				intervention.IDModeEnfouis = null;
				intervention.IDDelaiEnfouis = null;
			}
		}

		/// <summary>
		/// Clears the row's target when it is not among the offered targets. A null row or a null
		/// target is left as is.
		/// </summary>
		internal void UpdateCibleAppro(InterventionAppro interventionAppro, List<Cible> cibles)
		{
			if (interventionAppro == null)
				return;

			if (interventionAppro.IDCible == null)
				return;

			if (cibles.FirstOrDefault(delegate(Cible c) { return c.ID == interventionAppro.IDCible; }) == null)
				interventionAppro.IDCible = null;
		}
		
		/// <summary>
		/// Inverse of UpdateQuantiteAppro: dose = quantity / total surface, rounded to
		/// EditionDecimals for Geofolia properties, and 0 when the total surface is 0. Example:
		/// quantity 25 on surfaces 4 and 6 gives 2.5.
		/// </summary>
		internal void UpdateDoseAppro(InterventionAppro interventionAppro)
		{
			float surfacesTravaillees = GetSurfacesTravaillees();
			
			if (surfacesTravaillees == 0)
			{
				interventionAppro.Dose = 0;
			}
			else
			{
				float dose = interventionAppro.Quantite / surfacesTravaillees;				

				if (_appProperties is GeofoliaProperties)
					dose = (float) Math.Round(dose, _appProperties.EditionDecimals);

				interventionAppro.Dose = dose;
			}
		}
		
		/// <summary>
		/// Replaces the dose with the new target's registered minimum only when there was no old
		/// target or the dose still equals the old target's minimum, then recomputes the quantity.
		/// Example: old minimum 1.5 with dose 1.5 takes the new minimum; a dose of 1.8 is kept.
		/// </summary>
		internal void UpdateDoseHomologuee(InterventionAppro interventionAppro, string oldIDCible)
		{
			string idAppro = interventionAppro.IDAppro;
			float doseHomologueeMinOldCible = CacheIntervention.GetDoseHomologueeMin(idAppro, oldIDCible);
			
			// Quelque soit l'état, si la cible change et la dose actuelle est égale à l'ancienne dose homologuée min ou l'ancien appel n'en a pas
			// ou si la cible change et l'ancienne cible n'y est pas affectée
			// alors on effectue un appel à partir de la nouvelle cible
			if (String.IsNullOrEmpty(oldIDCible) || interventionAppro.Dose == doseHomologueeMinOldCible)
			{
				interventionAppro.Dose = CacheIntervention.GetDoseHomologueeMin(idAppro, interventionAppro.IDCible);
				UpdateQuantiteAppro(interventionAppro);
			}
		}

		internal void UpdateQuantiteAppro(InterventionAppro interventionAppro)
		{
			UpdateQuantiteAppro(interventionAppro, GetSurfacesTravaillees());
		}

		/// <summary>
		/// quantity = dose × total surface, rounded to EditionDecimals for Geofolia properties.
		/// Example: dose 2.5 on surfaces 4 and 6 gives 25.
		/// </summary>
		private void UpdateQuantiteAppro(InterventionAppro interventionAppro, float surfacesTravaillees)
		{
			float quantite = interventionAppro.Dose * surfacesTravaillees;

			if (_appProperties is GeofoliaProperties)
				quantite = (float) Math.Round(quantite, _appProperties.EditionDecimals);

			interventionAppro.Quantite = quantite;
		}

		/// <summary>
		/// Computes the total surface once and applies it to every supply row.
		/// </summary>
		internal void UpdateQuantiteAppros()
		{
			float surfacesTravaillees = GetSurfacesTravaillees();

			foreach (InterventionAppro interventionAppro in InterventionAppros)
				UpdateQuantiteAppro(interventionAppro, surfacesTravaillees);
		}
		
		/// <summary>
		/// Copies the row's stage to other rows of the same crop that have none; stages already set
		/// are not overwritten.
		/// </summary>
		internal void UpdateStadesVegetatifs(InterventionParcelle interventionParcelle)
		{
			if (interventionParcelle == null)
				return;

			string idStadeVegetatif = interventionParcelle.IDStadeVegetatif;
			
			if (String.IsNullOrEmpty(idStadeVegetatif))
				return;

			string idCulture = interventionParcelle.IDCulture;
			
			if (String.IsNullOrEmpty(idCulture))
				return;
			
			foreach (InterventionParcelle parcelle in InterventionParcelles)
			{
				if (idCulture.Equals(parcelle.IDCulture) && parcelle.IDStadeVegetatif == null)
					parcelle.IDStadeVegetatif = idStadeVegetatif;
			}
		}

		/// <summary>
		/// Sets the worked surface from the parcel field that matches the row's surface type.
		/// SPELiserFumier uses the sum of the manure and slurry surfaces. Types without a case,
		/// such as Autre, leave the surface unchanged.
		/// </summary>
		internal void UpdateSurfaceTravaillee(InterventionParcelle interventionParcelle)
		{
			Parcelle parcelle = _db.GetParcelle(interventionParcelle.IDParcelle);
			
			switch (_appProperties.GetTypeSurface(interventionParcelle.IDTypeSurface))
			{
				case TypeSurfaceEnum.ST:
					interventionParcelle.SurfaceTravaillee = parcelle.Surface;
					break;
				
				case TypeSurfaceEnum.SPEFumier:
					interventionParcelle.SurfaceTravaillee = parcelle.SPEFumier;
					break;
				
				case TypeSurfaceEnum.SPELiser:
					interventionParcelle.SurfaceTravaillee = parcelle.SPELisier;
					break;
				
				case TypeSurfaceEnum.SPELiserFumier:
					interventionParcelle.SurfaceTravaillee = parcelle.SPEFumier + parcelle.SPELisier;
					break;
					
				case TypeSurfaceEnum.SPEFiente:
					interventionParcelle.SurfaceTravaillee = parcelle.SPEFiente;
					break;
					
				case TypeSurfaceEnum.SPEAutre:
					interventionParcelle.SurfaceTravaillee = parcelle.SPEAutre;
					break;
					
				case TypeSurfaceEnum.ZNT5:
					interventionParcelle.SurfaceTravaillee = parcelle.SZNT5;
					break;
					
				case TypeSurfaceEnum.ZNT20:
					interventionParcelle.SurfaceTravaillee = parcelle.SZNT20;
					break;
					
				case TypeSurfaceEnum.ZNT50:
					interventionParcelle.SurfaceTravaillee = parcelle.SZNT50;
					break;
					
				case TypeSurfaceEnum.ZNT100:
					interventionParcelle.SurfaceTravaillee = parcelle.SZNT100;
					break;
					
				case TypeSurfaceEnum.SNE:
					interventionParcelle.SurfaceTravaillee = parcelle.SNE;
					break;
			}
		}
		
		/// <summary>
		/// Reloads the intervention list. If edits are pending, a snapshot is taken first and
		/// reapplied to the row at the same position; if that position no longer exists, AddNew
		/// runs instead. All caches are replaced so they are rebuilt from the reloaded data.
		/// </summary>
		internal void UpdateIntervention()
		{
			int position = _interventionsSource.IndexOf(Intervention);
			
			CloneIntervention clone = null;

			if (_isEditing)
				clone = new CloneIntervention(Intervention, InterventionParcelles, InterventionAppros);
			
			_interventionsSource.DataSource = _db.GetInterventions();
			
			if (position >= _interventionsSource.Count)
				AddNew();
			else
				_interventionsSource.Position = position;
			
			if (clone != null)
				RestoreIntervention(clone);

			_caches = new Dictionary<string, CacheIntervention>();
		}

		/// <summary>
		/// Copies the snapshot's fields onto the current intervention and replaces both child lists
		/// with the snapshot rows, refreshing each supply row's fixed fields from its appro. Burial
		/// mode and delay are restored only when organic fertiliser is present.
		/// </summary>
		private void RestoreIntervention(CloneIntervention clone)
		{
			// Case 1 : restauration de l'état initial en cas d'annulation
			// Case 2 : restauration de l'état précédant l'ajout d'une nouvelle base en dehors du cycle normal d'enregistrement
			//          l'utilisateur a été interrompu en checakant "Nouveau", il avant déjà modifié l'intervention courante
			
			Intervention.Commentaire = clone.Intervention.Commentaire;
			Intervention.Date = clone.Intervention.Date;
			Intervention.DureeHeures = clone.Intervention.DureeHeures;
			Intervention.DureeMinutes = clone.Intervention.DureeMinutes;
			Intervention.ID = clone.Intervention.ID;
			Intervention.Ordre = clone.Intervention.Ordre;
			Intervention.Status = clone.Intervention.Status;
			Intervention.IDOperation = clone.Intervention.IDOperation;

			InterventionParcelles.Clear();

			// Restauration des parcelles traitées
			foreach (InterventionParcelle interventionParcelle in clone.InterventionParcelles)
				InterventionParcelles.Add(interventionParcelle);
			
			InterventionAppros.Clear();

			// Restauration des produits utilisés
			foreach (InterventionAppro interventionAppro in clone.InterventionAppros)
			{
				Appro appro = _db.GetAppro(interventionAppro.IDAppro);

				UpdateInterventionAppro(interventionAppro, appro);
				InterventionAppros.Add(interventionAppro);
			}

			// Restauration du mode et du délai d'enfouissement s'il y a de l'engrais organique
			if (HasOrganicFertilizer)
			{
				Intervention.IDModeEnfouis = clone.Intervention.IDModeEnfouis;
				Intervention.IDDelaiEnfouis = clone.Intervention.IDDelaiEnfouis;
			}
		}

		/// <summary>
		/// Copies onto the row the fields that may not be null, taken from the appro.
		/// </summary>
		private void UpdateInterventionAppro(InterventionAppro interventionAppro, Appro appro)
		{
			// Champs non NULLables
			interventionAppro.IDFamilleAppro = appro.IDFamille;
			interventionAppro.IDUnite = appro.IDUnite;
			interventionAppro.NomAppro = appro.Nom;
			interventionAppro.NomUnite = appro.NomUnite;
			interventionAppro.OrigineAppro = appro.Origine;
			interventionAppro.DateFinUtilisation = appro.DateFinUtilisation;
			interventionAppro.Toxique = appro.Toxique;
		}
		
		/// <summary>
		/// Checks the intervention, then its parcels, then its supplies. The first alert stops the
		/// save with the warning type of its area.
		/// </summary>
		private void Validate()
		{
			// Intervention
			AlerteSaisie alerte = AlerteSaisieIntervention.Controler(_db, Intervention, _db.Operations);

			if (alerte != null)
				throw new Utils.Warning(alerte.Message, alerte.Titre);

			// Parcelles
			alerte = AlerteSaisieIntervention.ControlerParcelles(_db, Intervention, InterventionParcelles);

			if (alerte != null)
				throw new Utils.PlotWarning(alerte.Message, alerte.Titre);

			// Produits
			alerte = AlerteSaisieIntervention.ControlerAppros(_db, Intervention, InterventionAppros);

			if (alerte != null)
				throw new Utils.SupplyWarning(alerte.Message, alerte.Titre);
		}

		#endregion

		#region Nested classe(s)

		/// <summary>
		/// Snapshot made of Clone results stored in new lists, so clearing and refilling the live
		/// lists in RestoreIntervention does not empty it.
		/// </summary>
		private class CloneIntervention
		{
			public CloneIntervention(Intervention intervention, IList<InterventionParcelle> interventionParcelles, IList<InterventionAppro> interventionAppros)
			{
 				Intervention = intervention.Clone() as Intervention;
 				InterventionParcelles = interventionParcelles.Select(delegate(InterventionParcelle ip) { return ip.Clone() as InterventionParcelle; }).ToList();
 				InterventionAppros = interventionAppros.Select(delegate(InterventionAppro ia) { return ia.Clone() as InterventionAppro; }).ToList();
			}

			public Intervention Intervention
			{
				get;
				private set;
			}

			public IList<InterventionParcelle> InterventionParcelles
			{
				get;
				private set;
			}
			
			public IList<InterventionAppro> InterventionAppros
			{
				get;
				private set;
			}
		}
		#endregion
	}
}
