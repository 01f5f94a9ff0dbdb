/*
 * Gives one SQL Server Compact database typed access to its reference data and records: lookup
 * lists, appros, parcels, risk phrases and interventions. Most lists are read through Manager on
 * first access and kept for the life of the instance, and the Get…(id) helpers search those kept
 * lists in memory. Other methods query Manager on every call, with SQL text built by the various
 * *Query helpers. The static Initialize recomputes derived flags and tables after data is loaded,
 * in a fixed order. Nothing in this class clears the kept lists or flags, so later database
 * changes stay unseen by an existing instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Collections.ObjectModel;

using Mivimex;
using Mivimex.ComponentModel;
using Mivimex.Linq;
using Mivimex.Data;

namespace Obmevo.Data
{
	/// <summary>
	/// Each list property loads its rows once and wraps them read-only; lookups by id then compare
	/// with String.Equals, which is case-sensitive, and a null id matches nothing.
	/// </summary>
	public class Database : SqlCeDatabase
	{
		#region Fields

		/// <summary>
		/// Set on first read of Dossier; the version checks and the parcel unit name both read from
		/// it.
		/// </summary>
		private Dossier _dossier;
		private Preference _preference;

		// Collections.
		private ReadOnlyCollection<Campagne> _campagnes;
		/// <summary>
		/// Like _campagnes, each collection field stays null until its property is first read and
		/// is never reloaded afterwards.
		/// </summary>
		private ReadOnlyCollection<Cible> _cibles;
		private ReadOnlyCollection<Culture> _cultures;
		private ReadOnlyCollection<DelaiEnfouissement> _delaisEnfouis;
		private ReadOnlyCollection<EspeceEDI> _especesEDI;
		private ReadOnlyCollection<Exploitation> _exploitations;
		private ReadOnlyCollection<FamilleAppro> _famillesAppro;
		private ReadOnlyCollection<ModeEnfouissement> _modesEnfouis;
		private ReadOnlyCollection<Operation> _operations;
		private ReadOnlyCollection<Parcelle> _parcelles;
		private ReadOnlyCollection<PhraseRisque> _phrasesRisque;
		private ReadOnlyCollection<ReglePhraseRisque> _reglesPhraseRisque;
		private ReadOnlyCollection<ToxiciteAppro> _toxicitesInterditesAppro;
		private ReadOnlyCollection<TypeFamilleAppro> _typesFamilleAppro;
		private ReadOnlyCollection<TypeProduit> _typesProduit;
		private ReadOnlyCollection<TypeSurface> _typesSurface;
		private ReadOnlyCollection<Unite> _unites;
		private ReadOnlyCollection<Variete> _varietes;

		// Flags.
		private bool? _containsToxicitesInterdites = null;
		/// <summary>
		/// Nullable so that "not yet counted" differs from false; each flag is computed by one
		/// count query and then reused.
		/// </summary>
		private bool? _containsUsages = null;
		private bool? _containsZntsInterdites = null;

		#endregion

		#region Ctors

		public Database()
        {
		}

		#endregion

		#region DbProvider

		protected override DbSchema GetSchema()
		{
			return new Schema();
		}

		#endregion

		#region Properties

		public bool SupportCreationIntrant
		{
			get
			{
				// System.Version throws if VersionFProd is null or not a dotted number, so a
				// malformed value in the dossier makes this getter throw.
				Version version = new Version(Dossier.VersionFProd);
				// Undefined parts compare as lower, so "1.99.999" gives false, "2.01.000" gives
				// true, and "2.0" gives false because its missing build ranks below 0.
				return version >= new Version("2.00.000");
			}
		}

		/// <since>ISA-224</since>
		public bool SupportFiltreCiblePhyto
		{
			get
			{
				Version version = new Version(Dossier.VersionFProd);
				return version >= new Version("2.00.000");
			}
		}

		public Campagne CampagneCourante
		{
			get
			{
				// Returns null when no campaign is flagged as current; if several are, the first
				// in load order wins.
				return this.Campagnes.FirstOrDefault(delegate(Campagne c) { return c.Courante; });
			}
		}

		public IList<Campagne> Campagnes
		{
			get
			{
				if (_campagnes == null)
				{
					// Loaded without an ORDER BY, unlike most lists here, so order is whatever the
					// query returns.
					_campagnes = Manager.GetList<Campagne>().ToReadOnlyCollection();
				}
				return _campagnes;
			}
		}

		public IList<Cible> Cibles
		{
			get
			{
				if (_cibles == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<Cible>("Ordre");
					_cibles = Manager.GetList<Cible>(squery).ToReadOnlyCollection();
				}
				return _cibles;
			}
		}

		/// <summary>
		/// Indique si la base contient des affectations de toxicités interdites à des appros.
		/// </summary>
		public bool ContainsToxicitesInterdites
		{
			get
			{
				if (!_containsToxicitesInterdites.HasValue)
				{
					// Only whether any row exists is kept, not the count itself.
					_containsToxicitesInterdites = (Manager.GetCount<ToxiciteInterdite>() != 0);
				}
				return _containsToxicitesInterdites.Value;
			}
		}

		/// <summary>
		/// Indique si la base contient des usages.
		/// </summary>
		public bool ContainsUsages
		{
			get
			{
				if (!_containsUsages.HasValue)
				{
					_containsUsages = (Manager.GetCount<Usage>() != 0);
				}
				return _containsUsages.Value;
			}
		}

		/// <summary>
		/// Indique si la base contient des affectations de ZNTs interdites à des appros.
		/// </summary>
		public bool ContainsZntsInterdites
		{
			get
			{
				if (!_containsZntsInterdites.HasValue)
				{
					_containsZntsInterdites = (Manager.GetCount<ZntInterdite>() != 0);
				}
				return _containsZntsInterdites.Value;
			}
		}

		public IList<Culture> Cultures
		{
			get
			{
				if (_cultures == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<Culture>("Ordre");
					_cultures = Manager.GetList<Culture>(squery).ToReadOnlyCollection();
				}
				return _cultures;
			}
		}

		public IList<DelaiEnfouissement> DelaisEnfouissement
		{
			get
			{
				if (_delaisEnfouis == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<DelaiEnfouissement>("Ordre");
					_delaisEnfouis = Manager.GetList<DelaiEnfouissement>(squery).ToReadOnlyCollection();
				}
				return _delaisEnfouis;
			}
		}

		public Dossier Dossier
		{
			get
			{
				// A null result is not stored, so each access queries again until a Dossier row
				// exists.
				return _dossier ?? (_dossier = Manager.GetObject<Dossier>());
			}
		}

		public Exploitation ExploitationDefaut
		{
			get
			{
				// Null when no exploitation is flagged as default; otherwise the first flagged one
				// in "Ordre" order.
				return Exploitations.FirstOrDefault(delegate(Exploitation e) { return e.Defaut; });
			}
		}

		public IList<Exploitation> Exploitations 
		{
			get
			{
				if (_exploitations == null)
				{
					String s = SqlTextHelper.SelectOrderBy<Exploitation>("Ordre");
					_exploitations = Manager.GetList<Exploitation>(s).ToReadOnlyCollection();
				}
				return _exploitations;
			}
		}

		public IList<EspeceEDI> EspecesEDI
		{
			get
			{
				if (_especesEDI == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<EspeceEDI>("Ordre");
					_especesEDI = Manager.GetList<EspeceEDI>(squery).ToReadOnlyCollection();
				}
				return _especesEDI;
			}
		}

		public IList<FamilleAppro> FamillesAppro
		{
			get
			{
				if (_famillesAppro == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<FamilleAppro>("Ordre");
					_famillesAppro = Manager.GetList<FamilleAppro>(squery).ToReadOnlyCollection();
				}
				return _famillesAppro;
			}
		}

		public IList<ModeEnfouissement> ModesEnfouissement
		{
			get
			{
				if (_modesEnfouis == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<ModeEnfouissement>("Ordre");
					_modesEnfouis = Manager.GetList<ModeEnfouissement>(squery).ToReadOnlyCollection();
				}
				return _modesEnfouis;
			}
		}

		public IList<Operation> Operations
		{
			get
			{
				if (_operations == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<Operation>("Ordre");
					_operations = Manager.GetList<Operation>(squery).ToReadOnlyCollection();
				}
				return _operations;
			}
		}

		public IList<Parcelle> Parcelles
		{
			get
			{
				if (_parcelles == null)
				{
					// Construit une requête dynamique afin d'obtenir les parcelles.
					String squery = ParcelleQuery.Get();
					_parcelles = Manager.GetList<Parcelle>(squery).ToReadOnlyCollection();
					// Reading Dossier here also loads and caches it if it was not yet read.
					String nomUnite = Dossier.NomUniteSurface;
					// Every cached parcel gets the dossier's surface unit name once at load time;
					// a later change to the dossier is not reflected.
					_parcelles.ForEach(delegate(Parcelle p) { p.NomUnite = nomUnite; });
				}
				return _parcelles;
			}
		}

		public IList<PhraseRisque> PhrasesRisque
		{
			get
			{
				if (_phrasesRisque == null)
				{
					_phrasesRisque = Manager.GetList<PhraseRisque>().ToReadOnlyCollection();
				}
				return _phrasesRisque;
			}
		}

		public Preference Preference
		{
			get
			{
				if (_preference == null)
				{
					_preference = Manager.GetObject<Preference>();
					if (_preference == null)
					{
						// When no stored preference exists, the default is cached, so a preference
						// saved later is not seen by this instance.
						_preference = Preference.Defaut;
					}
				}
				return _preference;
			}
		}

		public IList<ReglePhraseRisque> ReglesPhraseRisque
		{
			get
			{
				if (_reglesPhraseRisque == null)
				{
					// Construit une requête dynamique afin d'obtenir les règles de phrases de risque.
					String squery = ReglePhraseRisqueQuery.Get();
					_reglesPhraseRisque = Manager.GetList<ReglePhraseRisque>(squery).ToReadOnlyCollection();
				}
				return _reglesPhraseRisque;
			}
		}

		public IList<TypeFamilleAppro> TypesFamilleAppro
		{
			get
			{
				if (_typesFamilleAppro == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<TypeFamilleAppro>("Ordre");
					_typesFamilleAppro = Manager.GetList<TypeFamilleAppro>(squery).ToReadOnlyCollection();
				}
				return _typesFamilleAppro;
			}
		}

		public IList<TypeProduit> TypesProduit
		{
			get
			{
				if (_typesProduit == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<TypeProduit>("Ordre");
					_typesProduit = Manager.GetList<TypeProduit>(squery).ToReadOnlyCollection();
				}
				return _typesProduit;
			}
		}

		public IList<TypeSurface> TypesSurface
		{
			get
			{
				if (_typesSurface == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<TypeSurface>("Ordre");
					_typesSurface = Manager.GetList<TypeSurface>(squery).ToReadOnlyCollection();
				}
				return _typesSurface;
			}
		}

		public IList<Unite> Unites
		{
			get
			{
				if (_unites == null)
				{
					String squery = SqlTextHelper.SelectOrderBy<Unite>("Ordre");
					_unites = Manager.GetList<Unite>(squery).ToReadOnlyCollection();
				}
				return _unites;
			}
		}

		public IList<Variete> Varietes
        {
            get 
            {
				if (_varietes == null)
				{
					_varietes = Manager.GetList<Variete>().ToReadOnlyCollection();
				}
				return _varietes;
			}
        }

		#endregion

		#region Methods

		public bool ContainsAppros(OrigineEnum origineEnum)
		{
			// Counts appros whose Origine column equals the enum's ID, passed as the @Origine
			// parameter.
			Int32 i = Manager.GetCount<Appro>("Origine = @Origine", new Object[] { origineEnum.ID });
			return i == 0 ? false : true;
		}

		public Appro GetAppro(String idAppro)
		{
			String squery = ApproQuery.GetByIDAppros();
			return Manager.GetObject<Appro>(squery, new Object[] { idAppro });
		}

		public Appro GetApproByNom(String nom)
		{
			String squery = ApproQuery.GetByNom();
			return Manager.GetObject<Appro>(squery, new Object[] { nom });
		}

		public ApproFertilisant GetApproFertilisant(String idAppro)
		{
			String squery = SqlTextHelper.SelectWhere<ApproFertilisant>("(IDAppro = @IDAppro)");
			return Manager.GetObject<ApproFertilisant>(squery, new Object[] { idAppro });
		}

		public ApproSemence GetApproSemence(String idAppro)
		{
			String squery = SqlTextHelper.SelectWhere<ApproSemence>("(IDAppro = @IDAppro)");
			return Manager.GetObject<ApproSemence>(squery, new Object[] { idAppro });
		}

		public List<Appro> GetAppros()
		{
			return Manager.GetList<Appro>(ApproQuery.Get());
		}

		public List<Appro> GetAppros(List<String> idAppros)
		{
			// Returns an empty list without querying when no ids are given.
			if (idAppros.Count == 0)
			{
				return new List<Appro>();
			}
			String squery = ApproQuery.GetByIDAppros();
			// The whole id list is passed as one parameter value.
			return Manager.GetList<Appro>(squery, new Object[] { idAppros });
		}

		public List<Appro> GetAppros(String idPhrase)
		{
			String squery = ApproQuery.GetByIDPhrase();
			return Manager.GetList<Appro>(squery, new Object[] { idPhrase });
		}

		public List<Appro> GetAppros(IEnumerable<FamilleAppro> familles)
		{
			// Loads every appro, then filters by family in memory.
			return GetAppros(GetAppros(), familles);
		}

		public List<Appro> GetAppros(List<Appro> appros, IEnumerable<FamilleAppro> familles)
		{
			if (familles != null)
			{
				// obtient la liste des IDFamille non vides
				familles = familles.Where(f => f != null && f.ID != null).ToList();
			}
			if (familles == null || familles.Count() == 0)
			{
				// With no usable family the input list itself is returned, not a copy.
				return appros;
			}
			// Keeps the order of appros; an appro appears once per family entry with its
			// IDFamille, so duplicate families repeat it.
			List<Appro> ap = appros.Join(familles, a => a.IDFamille, f => f.ID, (a, f) => a).ToList();
			return ap;
		}

		public List<Appro> GetApprosBox()
		{
			String q = ApproQuery.GetByOrigine();
			// Selects appros by a single fixed origin value rather than by a caller's choice.
			return Manager.GetList<Appro>(q, new Object[] { OrigineEnum.Isa360.ID });
		}

		public List<Appro> GetApprosNonHomologues(List<Appro> appros)
		{
			String q = SqlTextHelper.SelectWhere<ApproInfo>("NonHomologue = @NonHomologue");
			// Reads every ApproInfo row flagged NonHomologue, then intersects with the given
			// appros in memory.
			List<ApproInfo> infos = Manager.GetList<ApproInfo>(q, new Object[] { true });
			if (infos.Count == 0)
			{
				// Returns null, not an empty list, when no row is flagged; callers must check for
				// null.
				return null;
			}
			List<Appro> ap = appros.Join(infos, a => a.ID, i => i.IDAppro, (a, i) => a).ToList();
			return ap;
		}

		public List<Appro> GetApprosZntInterdites(List<Appro> appros)
		{
			String q = SqlTextHelper.SelectWhere<ApproInfo>("ZntInterdite = @ZntInterdite");
			List<ApproInfo> infos = Manager.GetList<ApproInfo>(q, new Object[] { true });
			if (infos.Count == 0)
			{
				// Same rule as GetApprosNonHomologues: null when nothing is flagged, otherwise the
				// given appros that have a flagged row, in their order.
				return null;
			}
			List<Appro> ap = appros.Join(infos, a => a.ID, i => i.IDAppro, (a, i) => a).ToList();
			return ap;
		}

		public List<Appro> GetApprosRisques(String idAppro)
		{
			String q = ApproQuery.GetApprosRisques();
			return Manager.GetList<Appro>(q, new Object[] { idAppro });
		}

		public List<ApproFertilisant> GetApprosFertilisant()
		{
			return Manager.GetList<ApproFertilisant>();
		}

		public List<ApproSemence> GetApprosSemence()
		{
			return Manager.GetList<ApproSemence>();
		}

		public Campagne GetCampagne(String idCampagne)
		{
			return Campagnes.FirstOrDefault(delegate(Campagne c) { return c.ID.Equals(idCampagne); });
		}

		public Cible GetCible(String idCible)
		{
			return Cibles.FirstOrDefault(delegate(Cible c) { return c.ID.Equals(idCible); });
		}

		public Culture GetCulture(String idCulture)
		{
			return Cultures.FirstOrDefault(delegate(Culture c) { return c.ID.Equals(idCulture); });
		}

		public String GetDefaultIDCible()
		{
			// The stored default is returned only if it names a target in the cached list; an
			// empty, stale or unknown id yields null. The four methods below follow the same rule.
			String s = AppProperties.Get(this).DefaultIDCible;
			if (!String.IsNullOrEmpty(s) && GetCible(s) != null)
			{
				return s;
			}
			return null;
		}

		public String GetDefaultIDDelaiEnfouis()
		{
			String s = AppProperties.Get(this).DefaultIDDelaiEnfouis;
			if (!String.IsNullOrEmpty(s) && GetDelaiEnfouissement(s) != null)
			{
				return s;
			}
			return null;
		}

		public String GetDefaultIDModeEnfouis()
		{
			String s = AppProperties.Get(this).DefaultIDModeEnfouis;
			if (!String.IsNullOrEmpty(s) && GetModeEnfouissement(s) != null)
			{
				return s;
			}
			return null;
		}

		public String GetDefaultIDOperation()
		{
			String s = AppProperties.Get(this).DefaultIDOperation;
			if (!String.IsNullOrEmpty(s) && GetOperation(s) != null)
			{
				return s;
			}
			return null;
		}

		public String GetDefaultIDTypeSurface()
		{
			String s = AppProperties.Get(this).DefaultIDTypeSurface;
			if (!String.IsNullOrEmpty(s) && GetTypeSurface(s) != null)
			{
				return s;
			}
			return null;
		}

		public DelaiEnfouissement GetDelaiEnfouissement(String idDelaiEnfouis)
		{
			return DelaisEnfouissement.FirstOrDefault(delegate(DelaiEnfouissement d) { return d.ID.Equals(idDelaiEnfouis); });
		}

		public EspeceEDI GetEspeceEDI(String idEspeceEDI)
		{
			return EspecesEDI.FirstOrDefault(delegate(EspeceEDI e) { return e.ID.Equals(idEspeceEDI); });
		}

		public FamilleAppro GetFamilleAppro(String idFamilleAppro)
		{
			return FamillesAppro.FirstOrDefault(delegate(FamilleAppro fa) { return fa.ID.Equals(idFamilleAppro); });
		}

		public List<FamilleAppro> GetFamillesAppro(Boolean visible)
		{
			AppProperties prop = AppProperties.Get(this);
			// With visible true this keeps families whose type is not masked; with false it keeps
			// only the masked ones.
			return FamillesAppro.Where(delegate(FamilleAppro f) { return prop.TypeFamilleApproMasque(f.IDTypeFamille) != visible; }).ToList();
		}

		/// <since>ISA-211</since>
		public List<FamilleAppro> GetFamillesApproEnCreation(Boolean visible)
		{
			AppProperties prop = AppProperties.Get(this);
			// Same as GetFamillesAppro but uses the masking rule for creation screens.
			return FamillesAppro.Where(delegate(FamilleAppro f) { return prop.TypeFamilleApproMasqueEnCreation(f.IDTypeFamille) != visible; }).ToList();
		}

		public ModeEnfouissement GetModeEnfouissement(String idModeEnfouis)
		{
			return ModesEnfouissement.FirstOrDefault(delegate(ModeEnfouissement me) { return me.ID.Equals(idModeEnfouis); });
		}

		public Operation GetOperation(String idOperation)
		{
			return Operations.FirstOrDefault(delegate(Operation o) { return o.ID.Equals(idOperation); });
		}

		public Parcelle GetParcelle(String idParcelle)
		{
			return Parcelles.FirstOrDefault(delegate(Parcelle p) { return p.ID.Equals(idParcelle); });
		}

		public List<Parcelle> GetParcelles(Campagne campagne, IEnumerable<Exploitation> exploitations, IEnumerable<Culture> cultures)
		{
			// Sécurité : vide les ID des cultures/exploitations qui seraient vides ou null.
			if (exploitations != null)
			{
				// Obtient la liste des IDExploitation non vides.
				exploitations = exploitations.Where(e => e != null && e.ID != null).ToList();
			}
			if (cultures != null)
			{
				// Obtient la liste des cultures non nulles.
				cultures = cultures.Where(c => c != null).ToList();
			}
			// Works on a copy of the cached list so filtering never changes the cache.
			List<Parcelle> ps = Parcelles.ToList();
			if (campagne != null)
			{
				// Conserve uniquement les parcelles de la campagne.
				ps = ps.Where(p => p.IDCampagne.Equals(campagne.ID)).ToList();
			}
			// An empty or null exploitation set means no filter on exploitation.
			if (exploitations != null && exploitations.Count() != 0)
			{
				// Conserve uniquement les parcelles des exploitations.
				ps = ps.Join(exploitations, p => p.IDExploitation, e => e.ID, (p, e) => p).ToList();
			}
			if (cultures != null && cultures.Count() != 0)
			{
				List<Parcelle> nonaffectees = null;

				// Parcelles prennent les cultures non affectées.
				if (cultures.Exists(delegate(Culture c) { return String.IsNullOrEmpty(c.ID); }))
				{
					nonaffectees = ps.Where(delegate(Parcelle p) { return String.IsNullOrEmpty(p.IDCulture); }).ToList();
				}

				// Conserve uniquement les parcelles des cultures.
				// Sécurité : tri les cultures sur la présence d'un ID.
				cultures = cultures.Where(delegate(Culture c) { return !String.IsNullOrEmpty(c.ID); }).ToList();
				List<Parcelle> ss = null;
				if (cultures.Count() > 0)
				{
					// Only cultures with a real ID are joined; parcels keep their order and repeat
					// if a culture ID is repeated.
					ss = ps.Join(cultures, p => p.IDCulture, c => c.ID, (p, c) => p).ToList();
				}

				// Effectue l'union des deux ensembles.
				if (nonaffectees != null)
				{
					// Unassigned parcels come first, then the matching ones. Example: cultures
					// {"", "C1"} with parcels P1 (no culture), P2 (C1), P3 (C2) gives [P1, P2].
					ps = nonaffectees;
					if (ss != null)
					{
						ps.AddRange(ss);
					}
				}
				else if (ss != null)
				{
					ps = ss;
				}
			}
			return ps;
		}

		public PhraseRisque GetPhraseRisque(String idPhrase)
		{
			return PhrasesRisque.FirstOrDefault(delegate(PhraseRisque pr) { return pr.ID.Equals(idPhrase); });
		}

		public IList<PhraseRisqueAppro> GetPhrasesRisqueApproInterdites(List<String> idAppros)
		{
			String squery = PhraseRisqueApproQuery.GetByInterditeIDAppros();
			// The query takes the interdiction flag set to true, then the id list.
			return Manager.GetList<PhraseRisqueAppro>(squery, new Object[] { true, idAppros });
		}

		public IList<PhraseRisqueAppro> GetPhrasesToxiqueAppro(List<String> idAppros)
		{
			String q = PhraseRisqueApproQuery.GetByFamilleIDAppros();
			// Filters on PhraseKindEnum.Kind1 and the given appro ids.
			return Manager.GetList<PhraseRisqueAppro>(q, new Object[] { PhraseKindEnum.Kind1, idAppros });
		}

		public PhraseRisqueAppro GetPhraseToxiqueAppro(String idAppro)
		{
			List<String> idAppros = new List<String>() { idAppro };
			IList<PhraseRisqueAppro> phrases = GetPhrasesToxiqueAppro(idAppros);
			// Null when the appro has no such phrase; with several, only the first returned is
			// kept.
			return phrases.FirstOrDefault();	// Une seule phrase trouvée.
		}

		public List<StadeVegetatif> GetStadesVegetatif(String idCulture)
		{
			String squery = StadeVegetatifQuery.GetByIDCulture();
			return Manager.GetList<StadeVegetatif>(squery, new Object[] { idCulture });
		}

        public ToxiciteAppro GetToxiciteInterditeAppro(String idAppro)
        {
			// Conserver en cache la liste des appros toxiques interdits.
			if (_toxicitesInterditesAppro == null)
			{
				String squery = ToxiciteApproQuery.GetInterdites();
				// Loaded once and reused for every later call, like the list properties.
				_toxicitesInterditesAppro = Manager.GetList<ToxiciteAppro>(squery).ToReadOnlyCollection();
			}
			// Null when the appro has no forbidden toxicity entry.
			return _toxicitesInterditesAppro.FirstOrDefault(delegate(ToxiciteAppro ta) { return ta.IDAppro.Equals(idAppro); });
        }

		public TypeFamilleAppro GetTypeFamilleAppro(String idTypeFamilleAppro)
		{
			return TypesFamilleAppro.FirstOrDefault(delegate(TypeFamilleAppro tfa) { return tfa.ID.Equals(idTypeFamilleAppro); });
		}

		public TypeProduit GetTypeProduit(String idTypeProduit)
		{
			return TypesProduit.FirstOrDefault(delegate(TypeProduit tp) { return tp.ID.Equals(idTypeProduit); });
		}

		public TypeSurface GetTypeSurface(String idTypeSurface)
		{
			return TypesSurface.FirstOrDefault(delegate(TypeSurface ts) { return ts.ID.Equals(idTypeSurface); });
		}

		public Unite GetUnite(String idUnite)
		{
			return Unites.FirstOrDefault(delegate(Unite u) { return u.ID.Equals(idUnite); });
		}

		public List<Usage> GetUsagesByCultures(List<String> idCultures)
		{
			String squery = UsageQuery.GetByIDCultures();
			// The id list is passed as one parameter value to the query.
			return Manager.GetList<Usage>(squery, new Object[] { idCultures });
		}

		public Variete GetVariete(String idVariete)
        {
			return Varietes.FirstOrDefault(delegate(Variete v) { return v.ID.Equals(idVariete); });
        }

		public List<Variete> GetVarietes(String idCulture)
        {
			String s = VarieteQuery.GetByIDCulture();
			// Queries the database each time, unlike GetVariete, which searches the cached list.
			return Manager.GetList<Variete>(s, new Object[] { idCulture });
        }

		/// <summary>
		/// Initialise le dossier.
		/// </summary>
		/// <remarks>
		/// Effectue les vérifications sur les données chargées depuis un dossier ISAMobile.
		/// </remarks>
		public static void Initialize(DbManager manager)
		{
			#region Toxicite

			// Réinitialise l'indicateur de toxicité de tous les appros.
			manager.SetValue("Toxique", "Appro", false);

			// Met à jour les appros en fonction des mentions de toxicité.
			manager.ExecuteNonQuery(InitApproQuery.GetByMentionToxicite());

			#endregion

			#region Risques

			// Réinitialise les phrases de risques « interdites ».
			manager.SetValue("Interdite", "PhraseRisque", false);

			// Les phrases de risques héritent de l'interdiction de leur type d'appro.
			manager.ExecuteNonQuery(InitPhraseRisqueQuery.GetByFamille());

			#endregion

			#region ZNTs

			// Réinitialise puis met à jour les ZNTs interdites.
			manager.SetValue("Interdite", "Znt", false);
			// As with toxicity and risk phrases, every flag is cleared first so that rows no
			// longer matching do not keep an old true value.
			manager.ExecuteNonQuery(InitZntQuery.Get());

			#endregion

			#region ApproInfo

			// Crée la vue à plat pour les appros.
			manager.Delete<ApproInfo>();
			// The flat ApproInfo table is emptied and refilled after the flag updates above, so it
			// is rebuilt from their current values.
			manager.ExecuteNonQuery(InitApproInfoQuery.GetInsert());

			#endregion

			#region Synonymes

			// Each imported rule (A, B) yields a reversed rule (B, A) tagged with a fixed origin,
			// so the risk step can match phrases in both directions.
			List<ReglePhraseRisque> reglesImportees = manager.GetList<ReglePhraseRisque>();
			List<ReglePhraseRisque> synonyme = reglesImportees
				.Select(rpr => new ReglePhraseRisque()
				{
					IDPhrase1 = rpr.IDPhrase2,
					IDPhrase2 = rpr.IDPhrase1,
					OrigineEnum = OrigineEnum.Isa360
				})
				.ToList();
			// Reversed rules already present are dropped. Example: imported (P1,P2), (P2,P1),
			// (P3,P4) leaves only (P4,P3) to insert.
			synonyme = synonyme
				.Where(rpr1 => !reglesImportees.Exists(delegate(ReglePhraseRisque rpr2) { return rpr1.IDPhrase1 == rpr2.IDPhrase1 && rpr1.IDPhrase2 == rpr2.IDPhrase2; }))
				.ToList();

			// The reversed rules are inserted only for the ApproRisque rebuild below and removed
			// right after it.
			if (synonyme != null && synonyme.Count != 0)
			{
				// Création des synonymes.
				manager.Insert<ReglePhraseRisque>(synonyme);
			}

			#endregion

			#region Phrases de risques

			manager.Delete<ApproRisque>();
			// ApproRisque is emptied and refilled while the temporary reversed rules are in the
			// table.
			manager.ExecuteNonQuery(InitApproRisqueQuery.Get());

			#endregion

			#region Phrases de risques et synonymes

			// Deletes exactly the rows inserted above, so the stored rules match the imported set
			// again.
			if (synonyme != null && synonyme.Count != 0)
			{
				// Supprimer les synonymes.
				manager.Delete<ReglePhraseRisque>(synonyme);
			}

			#endregion
		}

		/// <since>3.4.2.31344</since>
		public Boolean IsPhytosanitaire(String idFamilleAppro)
		{
			// An unknown family id gives false rather than an error.
			FamilleAppro f = GetFamilleAppro(idFamilleAppro);
			if (f != null)
			{
				TypeFamilleApproEnum ti = AppProperties.Get(this).GetTypeFamilleAppro(f.IDTypeFamille);
				return ti == TypeFamilleApproEnum.Phytosanitaire;
			}
			return false;
		}

		/// <since>4.0.6037.21282</since>
		public Boolean ContainsInterventions()
		{
			return Manager.GetCount<Intervention>() != 0;
		}

        /// <since>4.0.6063.13141</since>
		public Boolean ContainsInterventionAppro(String idAppro)
		{
			// Counts intervention lines that reference the appro; true when at least one does.
			return Manager.GetCount<InterventionAppro>("(IDAppro = @IDAppro)", idAppro) != 0;
		}

        /// <since>4.0.6052.29048</since>
		public void DeleteInterventions()
		{
			DbManager manager = Manager;
			using (manager.GetOpenedConnection())
			{
				// When a transaction is already open this call joins it and leaves commit or
				// rollback to its owner.
				Boolean inProgress = manager.Transaction != null;
				if (!inProgress)
				{
					manager.BeginTransaction();
				}
				try
				{
					// Deletes every Intervention row.
					manager.Delete<Intervention>();
					if (!inProgress)
					{
						manager.CommitTransaction();
					}
				}
				catch
				{
					if (!inProgress)
					{
						manager.RollbackTransaction();
					}
					// The exception is rethrown after rollback so callers still see the failure.
					throw;
				}
			}
		}

		/// <since>4.0.6052.24058</since>
		public Intervention GetIntervention(String idIntervention)
		{
			String squery = SqlTextHelper.SelectWhere<Intervention>("(ID = @IDIntervention)");
			return Manager.GetObject<Intervention>(squery, idIntervention);
		}

        /// <since>4.0.6044.37626</since>
		public BindingListView<Intervention> GetInterventions()
		{
			// Read fresh on each call; the result is wrapped in a binding view for display.
			List<Intervention> interventions = Manager.GetList<Intervention>();
			return new BindingListView<Intervention>(interventions);
		}

		public List<Intervention> GetInterventions(String idAppro)
		{
			String squery = InterventionQuery.GetByIDAppro();
			return Manager.GetList<Intervention>(squery, new Object[] { idAppro });
		}

		/// <since>4.0.6037.21282</since>
		public BindingList<InterventionAppro> GetInterventionAppros(Intervention intervention)
		{
			if (intervention == null)
			{
				// Checked up front because intervention.ID is read to build the query parameter.
				throw new ArgumentNullException("intervention");
			}
			String squery = InterventionApproQuery.GetByIDIntervention();
			IList<InterventionAppro> appros = Manager.GetList<InterventionAppro>(squery, new Object[] { intervention.ID });
			return new BindingList<InterventionAppro>(appros);
		}

		/// <since>4.0.6037.21282</since>
		public BindingList<InterventionParcelle> GetInterventionParcelles(Intervention intervention)
		{
			if (intervention == null)
			{
				throw new ArgumentNullException("intervention");
			}
			String squery = InterventionParcelleQuery.GetByIDIntervention();
			List<InterventionParcelle> parcelles = Manager.GetList<InterventionParcelle>(squery, new Object[] { intervention.ID });
			// Each line gets the dossier's surface unit name so amounts display in the same unit
			// as parcels.
			parcelles.ForEach(delegate(InterventionParcelle ip) { ip.NomUnite = Dossier.NomUniteSurface; });
			return new BindingList<InterventionParcelle>(parcelles);
		}

        #endregion
    }
}
