/*
 * Keeps, for each intervention product line, the entry alerts raised by three checks: approval,
 * mixture and approved dose. CheckAppros clears everything and then runs the checks in that order.
 * Each check is switched on or off by a database preference. For every line, a check removes its
 * own alert type before adding fresh results, so rerunning one check replaces only its own alerts.
 * A key can map to null, which means the line was checked but raised nothing; Contains is then
 * true while Count is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obmevo.Data
{
    public class AlerteManager
    {
        /// <summary>
        /// Maps a product key to its alerts, sorted by TypeAlerte; the value is null when a checked
        /// line received no alert.
        /// </summary>
        private readonly Dictionary<ItemKey, List<AlerteSaisie>> _itemAlertes;

        public AlerteManager()
        {
            _itemAlertes = new Dictionary<ItemKey, List<AlerteSaisie>>();
        }

        /// <summary>
        /// Wraps a single alert in a list; a null alert becomes a null list, which still registers
        /// the line as checked.
        /// </summary>
        private void Add(InterventionAppro interventionAppro, AlerteSaisie alerte)
        {
            Add(interventionAppro, alerte == null ? null : new List<AlerteSaisie> { alerte });
        }

        private void Add(InterventionAppro interventionAppro, List<AlerteSaisie> alertes)
        {
            AddCore(new ItemKey(interventionAppro), alertes);
        }

        /// <summary>
        /// Null alerts are dropped first. For a new key, the alerts are stored sorted by
        /// TypeAlerte, or null if none remain. For a known key, empty input leaves the entry
        /// unchanged; otherwise the alerts are appended and the list is re-sorted. Because OrderBy
        /// is stable, earlier alerts stay ahead of later ones of the same type.
        /// </summary>
        private void AddCore(ItemKey key, List<AlerteSaisie> alertes)
        {
            if (alertes != null && alertes.Count != 0)
                alertes = alertes.Where(a => a != null).ToList();
            if (!_itemAlertes.ContainsKey(key))
            {
                if (alertes != null && alertes.Count != 0)
                    this[key] = alertes.OrderBy(a => a.TypeAlerte).ToList();
                else
                    this[key] = null;
                return;
            }
            if (alertes != null && alertes.Count != 0)
            {
                var items = this[key] ?? new List<AlerteSaisie>();
                items.AddRange(alertes);
                this[key] = items.OrderBy(a => a.TypeAlerte).ToList();
            }
        }

        public void CheckAppros(Database db, CacheIntervention cacheIntervention, Intervention intervention, IList<InterventionParcelle> interventionParcelles, IList<InterventionAppro> interventionAppros)
        {
            // Clearing first means the Remove calls inside each check find nothing on this pass.
            // With an empty product list, the manager stays empty.
            Clear();
            if (interventionAppros.Count == 0)
                return;
            CheckHomologation(db, cacheIntervention, intervention, interventionParcelles, interventionAppros);
            CheckMelange(db, cacheIntervention, interventionAppros);
            CheckDoseHomologuee(db, cacheIntervention, interventionAppros);
        }

        public void CheckHomologation(Database db, CacheIntervention cacheIntervention, Intervention intervention, IList<InterventionParcelle> interventionParcelles, IList<InterventionAppro> interventionAppros)
        {
            if (!db.Preference.ControleHomologation)
                return;
            if (interventionAppros.Count == 0)
                return;
            foreach (var ia in interventionAppros)
            {
                var alertes = AlerteSaisieAppro.CheckHomologation(db, cacheIntervention, intervention, interventionParcelles, ia);
                // Removing before adding keeps a repeated call from duplicating approval alerts on
                // the line.
                Remove(ia, TypeAlerteSaisie.ApproHomologation);
                Add(ia, alertes);
            }
        }

        public void CheckDoseHomologuee(Database db, CacheIntervention cacheIntervention, IList<InterventionAppro> interventionAppros)
        {
            if (!db.Preference.ControleDose)
                return;
            if (interventionAppros.Count == 0)
                return;
            foreach (var ia in interventionAppros)
            {
                var alerte = AlerteSaisieAppro.CheckDepassementDose(db, cacheIntervention, ia);
                Remove(ia, TypeAlerteSaisie.ApproDoseHomologuee);
                Add(ia, alerte);
            }
        }

        internal void CheckMelange(Database db, CacheIntervention cacheIntervention, IList<InterventionAppro> interventionAppros)
        {
            if (!db.Preference.ControleMelange)
                return;
            if (interventionAppros.Count == 0)
                return;
            if (interventionAppros.Count == 1)
            {
                // With a single product there is no mixture to check, so only stale mixture alerts
                // are dropped and no key is created.
                Remove(interventionAppros[0], TypeAlerteSaisie.ApproMelange);
                return;
            }

            // Both mixture results are computed once for the whole set. The same toxicity alerts
            // are added to every line, while a risk phrase combination goes only to lines whose
            // product it contains.
            var toxiciteZntApproAlertes = AlerteSaisieAppro.CheckToxiciteZnt(db, cacheIntervention, interventionAppros);
            var phraseRisqueApproAlertes = AlerteSaisieAppro.ControlerPhrasesRisques(db, interventionAppros);
            foreach (var ia in interventionAppros)
            {
                Remove(ia, TypeAlerteSaisie.ApproMelange);
                Add(ia, toxiciteZntApproAlertes);
                if (phraseRisqueApproAlertes != null && phraseRisqueApproAlertes.Count != 0)
                {
                    var alertes = phraseRisqueApproAlertes.Where(c => c.ContainsAppro(ia.IDAppro)).Select(c => AlerteSaisieAppro.CreatePhrasesRisque(c)).ToList();
                    Add(ia, alertes);
                }
            }
        }

        private void Clear()
        {
            _itemAlertes.Clear();
        }

        public bool Contains(InterventionAppro interventionAppro)
        {
            if (interventionAppro == null)
                throw new ArgumentNullException("interventionAppro");
            return _itemAlertes.ContainsKey(new ItemKey(interventionAppro));
        }

        public int Count(InterventionAppro interventionAppro)
        {
            if (interventionAppro == null)
                throw new ArgumentNullException("interventionAppro");
            return CountCore(new ItemKey(interventionAppro));
        }

        /// <summary>
        /// Returns 0 both for an unknown line and for a line stored with a null list.
        /// </summary>
        private int CountCore(ItemKey key)
        {
            if (!_itemAlertes.ContainsKey(key))
                return 0;
            var items = this[key];
            if (items == null)
                return 0;
            return items.Count;
        }

        /// <summary>
        /// Drops the line's entry entirely, so Contains becomes false; the typed Remove keeps the
        /// key instead.
        /// </summary>
        public void Remove(InterventionAppro interventionAppro)
        {
            if (interventionAppro == null)
                throw new ArgumentNullException("interventionAppro");
            var key = new ItemKey(interventionAppro);
            if (_itemAlertes.ContainsKey(key))
                _itemAlertes.Remove(key);
        }

        public void Remove(InterventionAppro interventionAppro, TypeAlerteSaisie typeAlerte)
        {
            if (interventionAppro == null)
                throw new ArgumentNullException("interventionAppro");
            RemoveCore(new ItemKey(interventionAppro), typeAlerte);
        }

        /// <summary>
        /// Filtering can leave an empty list rather than null; an unknown key or a null entry is
        /// left unchanged.
        /// </summary>
        private void RemoveCore(ItemKey key, TypeAlerteSaisie typeAlerte)
        {
            if (_itemAlertes.ContainsKey(key))
            {
                // Suppression alerte selon type
                var alertes = this[key];
                if (alertes != null)
                    this[key] = alertes.Where(a => a.TypeAlerte != typeAlerte).ToList();
            }
        }

        #region Accesseurs
        /// <summary>
        /// Reads through the dictionary indexer, so an unknown line throws KeyNotFoundException,
        /// while a checked line without alerts returns null; Contains tells the two cases apart.
        /// </summary>
        public List<AlerteSaisie> this[InterventionAppro interventionAppro]
        {
            get
            {
                if (interventionAppro == null)
                    throw new ArgumentNullException("interventionAppro");
                return this[new ItemKey(interventionAppro)];
            }
        }

        private List<AlerteSaisie> this[ItemKey key]
        {
            get
            {
                return _itemAlertes[key];
            }
            set
            {
                // Stores a copy, so later changes to the caller's list do not reach the stored
                // entry.
                _itemAlertes[key] = value == null ? null : value.ToList();
            }
        }
        #endregion

        #region ItemKey
        /// <summary>
        /// Identifies a line by its product ID alone. Default struct equality compares the type and
        /// ID fields by value, so two lines sharing an IDAppro map to one entry.
        /// </summary>
        private struct ItemKey
        {
            private Type _type;
            private object _id;

            public ItemKey(InterventionAppro interventionAppro)
            {
                _type = typeof(InterventionAppro);
                _id = interventionAppro.IDAppro;
            }
        }
        #endregion
    }
}
