/*
 * Keeps usages loaded per culture for the cultures of an intervention's parcels, and answers
 * usage, dose and target queries about an appro from that in-memory set. Culture entries are the
 * source. The per-appro lists, the per-appro-and-target lists and the lists common to every cached
 * culture are all memoized from them, and are thrown away whenever the culture set changes. Alert
 * checks are delegated to a lazily created AlerteManager, each gated by its own preference flag,
 * and that manager is dropped too when cultures change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obmevo.Data
{
	public class CacheIntervention
	{
		/// <summary>
		/// Dictionary key pairing an appro id with a target id; with no overrides, default struct
		/// equality compares both string fields, so equal ids give equal keys.
		/// </summary>
		private struct ApproCibleKey
		{
			private string _idAppro;
			private string _idCible;

			public ApproCibleKey(string idAppro, string idCible)
			{
				this._idAppro = idAppro;
				this._idCible = idCible;
			}
		}

		/// <summary>
		/// Treats two usages as equal when the hash codes of their IDCible values match, ignoring
		/// appro and culture, so Intersect in GetUsagesCommunsCore matches usages by target; a null
		/// IDCible hashes to 0 and so matches another null one.
		/// </summary>
		private class UsageCommunComparer : IEqualityComparer<Usage>
		{
			public bool Equals(Usage usage1, Usage usage2)
			{
				return ((this.GetHashCode(usage1) == this.GetHashCode(usage2)) ? true : false);
			}

			public int GetHashCode(Usage usage)
			{
				// Intersect calls this for every element, so a null usage in a culture list throws
				// here.
				if (usage == null)
					throw new ArgumentNullException("usage");

				if (usage.IDCible != null)
					return usage.IDCible.GetHashCode();
				else
					return 0;
			}
		}

		private Database _db;
		/// <summary>
		/// Usages keyed by culture id, filled by AddCultures; every other cache below is derived
		/// from it.
		/// </summary>
		private Dictionary<string, List<Usage>> _cultureUsages;
		/// <summary>
		/// Usages per appro across all cached cultures; this and the three caches below are
		/// recreated empty by ClearCaches and refilled lazily on the first query.
		/// </summary>
		private Dictionary<string, List<Usage>> _approUsages;
		private Dictionary<ApproCibleKey, List<Usage>> _approCibleUsages;
		/// <summary>
		/// Usages of an appro whose target appears in every cached culture, built by
		/// GetUsagesCommunsCore.
		/// </summary>
		private Dictionary<string, List<Usage>> _approUsagesCommuns;
		private Dictionary<ApproCibleKey, List<Usage>> _approCibleUsagesCommuns;
		/// <summary>
		/// Created by the first check whose preference flag is on; null means no check has run
		/// since the last culture change.
		/// </summary>
		private AlerteManager _alerteManager;

		public CacheIntervention(Database db, IList<InterventionParcelle> interventionParcelles)
		{
			if (db == null)
				throw new ArgumentNullException("db");

			if (interventionParcelles == null)
				throw new ArgumentNullException("interventionParcelles");

			// _cultureUsages must exist before AddCultures runs; the two Clear calls set up the
			// derived caches and alerts, then the parcels' culture ids are loaded in one batch,
			// with nulls and duplicates dropped by AddCultures.
			_db = db;
			_cultureUsages = new Dictionary<string, List<Usage>>();
			ClearCaches();
			ClearAlertes();
			var idCultures = interventionParcelles.Select(ip => ip.IDCulture).ToList();
			AddCultures(idCultures);
		}

		#region Alerte

		public void CheckAlertesAppros(Intervention intervention, IList<InterventionParcelle> interventionParcelles, IList<InterventionAppro> interventionAppros)
		{
			// Does nothing when ControleAppro is off; otherwise passes this cache to the manager
			// so its checks can read usages from it.
			if (!_db.Preference.ControleAppro)
				return;

			if (_alerteManager == null)
				_alerteManager = new AlerteManager();

			_alerteManager.CheckAppros(_db, this, intervention, interventionParcelles, interventionAppros);
		}

		public void CheckDoseHomologuee(InterventionAppro interventionAppro)
		{
			var interventionAppros = new List<InterventionAppro>();
			interventionAppros.Add(interventionAppro);
			CheckDoseHomologuee(interventionAppros);
		}

		public void CheckDoseHomologuee(IList<InterventionAppro> interventionAppros)
		{
			if (!_db.Preference.ControleDose)
				return;

			if (_alerteManager == null)
				_alerteManager = new AlerteManager();

			_alerteManager.CheckDoseHomologuee(_db, this, interventionAppros);
		}

		public void CheckHomologation(Intervention intervention, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro)
		{
			var interventionAppros = new List<InterventionAppro>();
			interventionAppros.Add(interventionAppro);
			CheckHomologation(intervention, interventionParcelles, interventionAppros);
		}

		public void CheckHomologation(Intervention intervention, IList<InterventionParcelle> interventionParcelles, IList<InterventionAppro> interventionAppros)
		{
			if (!_db.Preference.ControleHomologation)
				return;

			if (_alerteManager == null)
				_alerteManager = new AlerteManager();

			_alerteManager.CheckHomologation(_db, this, intervention, interventionParcelles, interventionAppros);
		}

		public void CheckMelange(IList<InterventionAppro> interventionAppros)
		{
			if (!_db.Preference.ControleMelange)
				return;

			if (_alerteManager == null)
				_alerteManager = new AlerteManager();

			_alerteManager.CheckMelange(_db, this, interventionAppros);
		}

		private void ClearAlertes()
		{
			_alerteManager = null;
		}

		/// <summary>
		/// True once any enabled check has created the manager, and false again after the culture
		/// set changes; it does not tell whether any alert was raised.
		/// </summary>
		public bool ContainsAlertesAppros
		{
			get { return _alerteManager != null; }
		}

		/// <summary>
		/// Returns null, not an empty list, when no check has run, ControleAppro is off or the
		/// manager holds no entry for the appro.
		/// </summary>
		public List<AlerteSaisie> GetAlertesAppro(InterventionAppro interventionAppro)
		{
			if (_alerteManager == null || !_db.Preference.ControleAppro)
				return null;

			if (_alerteManager.Contains(interventionAppro))
				return _alerteManager[interventionAppro];
			else
				return null;
		}

		/// <summary>
		/// Narrows the memoized appro-and-target usages to those with ZntInterdite set, returning a
		/// new list.
		/// </summary>
		public List<Usage> GetUsagesZntInterdite(string idAppro, string idCible)
		{
			return GetUsages(idAppro, idCible)
				.Where(u => u.ZntInterdite)
				.ToList();
		}

		public void RemoveAlertesAppro(InterventionAppro interventionAppro)
		{
			if (_alerteManager != null)
				_alerteManager.Remove(interventionAppro);
		}

		public void RemoveAlertesAppros(IList<InterventionAppro> interventionAppros)
		{
			// When no check has run, the list is never enumerated.
			if (_alerteManager == null)
				return;

			foreach (var interventionAppro in interventionAppros)
			{
				_alerteManager.Remove(interventionAppro);
			}
		}

		#endregion

		#region Cache

		/// <summary>
		/// Replaces the derived caches with empty ones so they are rebuilt from _cultureUsages on
		/// the next query; _cultureUsages itself is kept.
		/// </summary>
		private void ClearCaches()
		{
			_approUsages = new Dictionary<string, List<Usage>>();
			_approCibleUsages = new Dictionary<ApproCibleKey, List<Usage>>();
			_approUsagesCommuns = new Dictionary<string, List<Usage>>();
			_approCibleUsagesCommuns = new Dictionary<ApproCibleKey, List<Usage>>();
		}

		public void AddCultures(List<string> idCultures)
		{
			// Drops nulls, duplicates and cultures already cached before one database call; for
			// example ["A", null, "A", "B"] with A cached leaves ["B"].
			idCultures = idCultures.Where(id => id != null).Distinct().ToList();
			if (idCultures.Count > 0)
				idCultures = idCultures.Where(id => !_cultureUsages.ContainsKey(id)).ToList();

			if (idCultures.Count == 0)
				return;

			var usages = _db.GetUsagesByCultures(idCultures);

			// With one culture the whole result is stored under its id, even when empty, so it is
			// not fetched again; with several, results are split by IDCulture, and a culture with
			// no usages gets no entry and will be fetched again on a later call.
			if (idCultures.Count == 1)
			{
				_cultureUsages.Add(idCultures[0], usages);
			}
			else
			{
				foreach (var cultureUsages in usages.GroupBy(u => u.IDCulture))
				{
					_cultureUsages.Add(cultureUsages.Key, cultureUsages.ToList());
				}
			}

			// Derived caches are only rebuilt when a culture entry was stored. Alerts are always dropped
			// because the set of cultures changed.
			if (usages.Count != 0 || idCultures.Count == 1)
				ClearCaches();

			ClearAlertes();
		}

		/// <summary>
		/// Null and uncached ids are skipped; caches and alerts are cleared only when at least one
		/// entry was removed.
		/// </summary>
		public void RemoveCultures(List<string> idCultures)
		{
			bool changed = false;
			foreach (var idCulture in idCultures)
			{
				if (idCulture != null && _cultureUsages.ContainsKey(idCulture))
				{
					_cultureUsages.Remove(idCulture);
					changed = true;
				}
			}
			if (changed)
			{
				ClearCaches();
				ClearAlertes();
			}
		}

		public List<Cible> GetCiblesCommunes(InterventionAppro interventionAppro, bool sansRetraitUsage)
		{
			// Starts from the appro's usages common to every cached culture, optionally without
			// Retrait ones, and maps them to Cible objects from _db.Cibles by IDCible.
			var usages = GetUsagesCommuns(interventionAppro.IDAppro);
			if (sansRetraitUsage)
				usages = usages.Where(u => !u.Retrait).ToList();

			List<Cible> cibles;
			if (usages.Count == 0)
				cibles = new List<Cible>();
			else
				cibles = _db.Cibles.Join(usages, c => c.ID, u => u.IDCible, (c, u) => c).ToList();

			// The default target from AppProperties and the appro's current target are appended
			// when set, not already listed and found in the database, so they are offered even
			// when no common usage names them.
			var appProperties = AppProperties.Get(_db);
			var ids = new string[] { appProperties.DefaultIDCible, interventionAppro.IDCible };
			foreach (var id in ids)
			{
				Cible cible;
				if (!string.IsNullOrEmpty(id) && !cibles.Exists(c => c.ID == id))
				{
					cible = _db.GetCible(id);
					if (cible != null)
						cibles.Add(cible);
				}
			}

			// Sorted by Ordre only when there is more than one target.
			if (cibles.Count > 1)
				return cibles.OrderBy(c => c.Ordre).ToList();
			else
				return cibles;
		}

		public float GetDoseHomologueeMin(string idAppro)
		{
			var usage = GetUsageDoseMin(idAppro);
			// Returns 0 when no usage exists for the appro in the cached cultures.
			if (usage == null)
				return 0.0f;
			else
				return usage.DoseHomologuee;
		}

		public float GetDoseHomologueeMin(string idAppro, string idCible)
		{
			var usage = GetUsageDoseMin(idAppro, idCible);
			if (usage == null)
				return 0.0f;
			else
				return usage.DoseHomologuee;
		}

		public Usage GetUsageDoseMin(string idAppro)
		{
			var usages = GetUsages(idAppro);
			if (usages == null || usages.Count == 0)
				return null;
			// OrderBy is stable, so among equal doses the first in cache order wins; doses 2.0,
			// 0.5, 0.5 give the first 0.5 usage.
			return usages.OrderBy(u => u.DoseHomologuee).First();
		}

		public Usage GetUsageDoseMin(string idAppro, string idCible)
		{
			var usages = GetUsages(idAppro, idCible);
			if (usages == null || usages.Count == 0)
				return null;
			return usages.OrderBy(u => u.DoseHomologuee).First();
		}

		public List<Usage> GetUsages(string idAppro)
		{
			if (_approUsages == null)
				return new List<Usage>();

			// Memoized per appro on the first call; ToList returns a new list, so callers may add
			// or remove items without touching the cached one.
			if (!_approUsages.ContainsKey(idAppro))
			{
				_approUsages[idAppro] = GetUsagesCore(u => u.IDAppro == idAppro, null);
			}
			return _approUsages[idAppro].ToList();
		}

		public List<Usage> GetUsages(string idAppro, string idCible)
		{
			if (_approCibleUsages == null)
				return new List<Usage>();

			var key = new ApproCibleKey(idAppro, idCible);

			// Same memoization keyed by ApproCibleKey; a null idCible matches only usages whose
			// IDCible is null.
			if (!_approCibleUsages.ContainsKey(key))
			{
				_approCibleUsages[key] = GetUsagesCore(u => u.IDAppro == idAppro && u.IDCible == idCible, null);
			}
			return _approCibleUsages[key].ToList();
		}

		/// <summary>
		/// Not memoized; filters one culture directly and returns an empty list when that culture
		/// is not cached.
		/// </summary>
		public List<Usage> GetUsages(string idAppro, string idCible, string idCulture)
		{
			return GetUsagesCore(u => u.IDAppro == idAppro && u.IDCible == idCible, idCulture);
		}

		/// <summary>
		/// A null idCulture searches every cached culture and concatenates the matches; an unknown
		/// idCulture yields an empty list.
		/// </summary>
		private List<Usage> GetUsagesCore(Func<Usage, bool> predicat, string idCulture)
		{
			var usages = new List<Usage>();
			if (idCulture == null)
			{
				foreach (var cultureUsages in _cultureUsages.Values)
				{
					usages.AddRange(cultureUsages.Where(cu => predicat(cu)));
				}
			}
			else if (_cultureUsages.ContainsKey(idCulture))
			{
				var cultureUsages = _cultureUsages[idCulture];
				usages = cultureUsages.Where(cu => predicat(cu)).ToList();
			}
			return usages;
		}

		private List<Usage> GetUsagesCommuns(string idAppro)
		{
			if (_approUsagesCommuns == null)
				return new List<Usage>();

			// Memoized like GetUsages, but filled from the usages shared by all cached cultures.
			if (!_approUsagesCommuns.ContainsKey(idAppro))
			{
				_approUsagesCommuns[idAppro] = GetUsagesCommunsCore(u => u.IDAppro == idAppro);
			}
			return _approUsagesCommuns[idAppro].ToList();
		}

		private List<Usage> GetUsagesCommuns(string idAppro, string idCible)
		{
			if (_approCibleUsagesCommuns == null)
				return new List<Usage>();

			var key = new ApproCibleKey(idAppro, idCible);

			if (!_approCibleUsagesCommuns.ContainsKey(key))
			{
				_approCibleUsagesCommuns[key] = GetUsagesCommunsCore(u => u.IDAppro == idAppro && u.IDCible == idCible);
			}
			return _approCibleUsagesCommuns[key].ToList();
		}

		/// <summary>
		/// Intersects, culture by culture, the usages matching the predicate, using
		/// UsageCommunComparer so only targets present in every culture survive. For example,
		/// culture A with targets X and Y and culture B with Y and Z give one usage for Y, taken
		/// from the culture visited first. The loop stops once the result is empty, and with no
		/// cultures the result is an empty list.
		/// </summary>
		private List<Usage> GetUsagesCommunsCore(Func<Usage, bool> predicat)
		{
			List<Usage> usages = null;
			var equalityComparer = new UsageCommunComparer();
			foreach (var cultureUsages in _cultureUsages.Values)
			{
				var usagesTmp = cultureUsages.Where(cu => predicat(cu));
				if (usages == null)
					usages = usagesTmp.ToList();
				else
					usages = usages.Intersect(usagesTmp, equalityComparer).ToList();

				if (usages.Count == 0)
					break;
			}
			return usages ?? new List<Usage>();
		}

		#endregion
	}
}
