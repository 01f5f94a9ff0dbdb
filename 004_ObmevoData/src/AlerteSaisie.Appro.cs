/*
 * Builds the data-entry alerts for supply items (appro) of an intervention, in three groups:
 * homologation checks on one item, mix checks across several items, and dose overrun on one item.
 * Homologation and dose checks skip items whose origin is Isa360 or whose family fails
 * db.IsPhytosanitaire, while mix checks keep only phytosanitary items of origin PC. Usages come
 * from CacheIntervention and rules from Database. A Create method then turns a hit into an
 * AlerteSaisie made of resource keys plus format arguments. The public Check methods chain their
 * sub-checks so the first alert found wins, and they return null rather than an empty list when
 * the controlling preference is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class AlerteSaisieAppro
    {
        #region Homologation

        /// <summary>
        /// Runs the end-of-use, non-homologated and withdrawn-usage checks in that order and stops
        /// at the first alert, so the list holds zero or one item. Returns null, not an empty list,
        /// when ControleHomologation is off, so callers must handle both.
        /// </summary>
        public static List<AlerteSaisie> CheckHomologation(Database db, CacheIntervention cacheIntervention, Intervention intervention, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro)
        {
            if (!db.Preference.ControleHomologation)
                return null;

            AlerteSaisie alerte = null;
            // The order decides which alert is shown: an item past its end-of-use date reports
            // only that, even if its crops also lack usages.
            alerte = GetFinUtilisation(db, intervention.Date, interventionAppro);
            if (alerte == null)
            {
                alerte = GetNonHomologue(db, cacheIntervention, interventionParcelles, interventionAppro);
            }
            if (alerte == null)
            {
                alerte = GetRetraitUsage(db, cacheIntervention, interventionParcelles, interventionAppro);
            }

            List<AlerteSaisie> alertes = new List<AlerteSaisie>();
            if (alerte != null)
                alertes.Add(alerte);
            return alertes;
        }

        #region Fin d'utilisation

        private static AlerteSaisie GetFinUtilisation(Database db, DateTime dateIntervention, InterventionAppro interventionAppro)
        {
            if (IsFinUtilisation(db, dateIntervention, interventionAppro))
                return CreateFinUtilisation(interventionAppro);
            return null;
        }

        private static AlerteSaisie CreateFinUtilisation(InterventionAppro interventionAppro)
        {
            return new AlerteSaisie(
                 TypeAlerteSaisie.ApproHomologation,
                 "Alertes.HomologationCaption",
                 "Alertes.HomologationFinUtilisationMessage",
                 interventionAppro.NomAppro,
                 interventionAppro.DateFinUtilisation);
        }

        /// <summary>
        /// True only for a non-Isa360 phytosanitary item whose DateFinUtilisation is set and
        /// strictly earlier than the intervention date. An end date equal to the intervention date
        /// does not alert, and the full DateTime is compared, so a time of day counts.
        /// </summary>
        private static bool IsFinUtilisation(Database db, DateTime dateIntervention, InterventionAppro interventionAppro)
        {
            if (interventionAppro.OrigineApproEnum == OrigineEnum.Isa360)
                return false;
            if (!db.IsPhytosanitaire(interventionAppro.IDFamilleAppro))
                return false;
            if (interventionAppro.DateFinUtilisation.HasValue)
                return (interventionAppro.DateFinUtilisation.Value < dateIntervention);
            return false;
        }

        #endregion

        #region Non Homologué

        private static AlerteSaisie GetNonHomologue(Database db, CacheIntervention cacheIntervention, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro)
        {
            // With ControleCibleIndetermine on, the item's own target is ignored and the default
            // target is used. With it off, the item's target is used and the default only fills in
            // when it is null. If both are null, IsNonHomologue flags every parcel.
            string idCibleDefaut = db.GetDefaultIDCible();
            string idCible = !db.Preference.ControleCibleIndetermine
                ? interventionAppro.IDCible ?? idCibleDefaut
                : idCibleDefaut;

            List<InterventionParcelle> parcellesNonHomologuees;
            if (IsNonHomologue(db, cacheIntervention, interventionParcelles, interventionAppro, idCible, out parcellesNonHomologuees))
                return CreateNonHomologue(db, parcellesNonHomologuees, interventionAppro, idCible);
            return null;
        }

        /// <returns>true si Non Homologué, false si Homologué</returns>
        private static bool IsNonHomologue(Database db, CacheIntervention cacheIntervention, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro, string idCible, out List<InterventionParcelle> parcellesNonHomologuees)
        {
            // Assigned first because the out parameter must be set on every path, including the
            // early false returns, which leave it null.
            parcellesNonHomologuees = null;

            // Non homologués Inventaire.360... tout est OK
            if (interventionAppro.OrigineApproEnum == OrigineEnum.Isa360)
                return false;

            // Seuls les produits phyto peuvent être non homologués
            if (!db.IsPhytosanitaire(interventionAppro.IDFamilleAppro))
                return false;

            // Pas de cible
            if (idCible == null)
            {
                // Toutes les parcelles
                parcellesNonHomologuees = interventionParcelles.ToList();
            }
            else
            {
                // Parcelles avec cible (même indéterminée)
                
                parcellesNonHomologuees = new List<InterventionParcelle>();
                // Parcels with no crop are skipped and never appear in the alert. A parcel counts
                // as non-homologated when the cache has no usage for this product, target and
                // crop. Example: parcels on crops A, A, B where only B has a usage gives two
                // entries, both on A.
                foreach (InterventionParcelle ip in interventionParcelles)
                {
                    if (ip.IDCulture != null)
                    {
                        List<Usage> usages = cacheIntervention.GetUsages(interventionAppro.IDAppro, idCible, ip.IDCulture);
                        if (usages.Count == 0)
                            parcellesNonHomologuees.Add(ip);
                    }
                }
            }

            // An empty parcel list gives false even when idCible is null, so no alert is raised.
            return (parcellesNonHomologuees.Count != 0);
        }

        private static AlerteSaisie CreateNonHomologue(Database db, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro, string idCible)
        {
            Cible cible = idCible != null ? db.GetCible(idCible) : null;
            // Parcels are reduced to crops, dropping any the database cannot resolve. Distinct
            // relies on Culture equality to merge parcels sharing a crop, and the resulting count
            // picks the singular key for exactly one crop and the N key otherwise.
            List<Culture> culturesNonHomologuees = interventionParcelles
                .Select(ip => db.GetCulture(ip.IDCulture))
                .Where(c => c != null)
                .Distinct()
                .ToList();
            string culturesText = string.Join(", ", culturesNonHomologuees.Select(c => c.Nom).ToArray());
            string messageType;
            const string caption = "Alertes.HomologationCaption";
            // Alerte dédiée si cible != du défaut
            if (cible != null && cible.ID != db.GetDefaultIDCible() && db.Preference.GereCible)
            {
                messageType = (culturesNonHomologuees.Count == 1)
                    ? "Alertes.HomologationNonHomologueCibleMessage1"
                    : "Alertes.HomologationNonHomologueCibleMessageN";
                return new AlerteSaisie(
                    TypeAlerteSaisie.ApproHomologation,
                    caption,
                    messageType,
                    interventionAppro.NomAppro,
                    cible.Nom,
                    culturesText);
            }
            else
            {
                // Also reached when a non-default target exists but GereCible is off, in which
                // case the message leaves the target name out.
                messageType = (culturesNonHomologuees.Count == 1)
                    ? "Alertes.HomologationNonHomologueMessage1"
                    : "Alertes.HomologationNonHomologueMessageN";
                return new AlerteSaisie(
                    TypeAlerteSaisie.ApproHomologation,
                    caption,
                    messageType,
                    interventionAppro.NomAppro,
                    culturesText);
            }
        }

        #endregion

        #region Retrait

        private static AlerteSaisie GetRetraitUsage(Database db, CacheIntervention cacheIntervention, IList<InterventionParcelle> interventionParcelles, InterventionAppro interventionAppro)
        {
            List<Usage> usages;
            if (IsRetraitUsage(db, cacheIntervention, interventionAppro, out usages))
                return CreateRetraitUsage(db, interventionAppro, usages);
            else
                return null;
        }

        /// <summary>
        /// Applies only when DoseParCible is on and the item carries its own target. Unlike
        /// GetNonHomologue, no default target is substituted. Usages are looked up by product and
        /// target across all crops, keeping those flagged Retrait.
        /// </summary>
        private static bool IsRetraitUsage(Database db, CacheIntervention cacheIntervention, InterventionAppro interventionAppro, out List<Usage> usages)
        {
            usages = null;
            if (interventionAppro.OrigineApproEnum == OrigineEnum.Isa360)
                return false;
            if (!db.IsPhytosanitaire(interventionAppro.IDFamilleAppro))
                return false;
            if (db.Preference.DoseParCible && (interventionAppro.IDCible != null))
            {
                usages = cacheIntervention.GetUsages(interventionAppro.IDAppro, interventionAppro.IDCible).Where(u => u.Retrait).ToList();
                return (usages.Count != 0);
            }
            else
                return false;
        }

        /// <summary>
        /// usages is non-empty and IDCible non-null here because IsRetraitUsage returned true. Crop
        /// names are joined without de-duplication, in the order the cache returned them.
        /// </summary>
        private static AlerteSaisie CreateRetraitUsage(Database db, InterventionAppro interventionAppro, List<Usage> usages)
        {
            Cible cible = db.GetCible(interventionAppro.IDCible);
            string culturesText = string.Join(", ", usages.Select(u => u.NomCulture).ToArray());
            const string caption = "Alertes.HomologationCaption";
            string messageType = (usages.Count == 1)
                ? "Alertes.HomologationRetraitUsageMessage1"
                : "Alertes.HomologationRetraitUsageMessageN";
            return new AlerteSaisie(
                TypeAlerteSaisie.ApproHomologation,
                caption,
                messageType,
                interventionAppro.NomAppro,
                cible.Nom,
                culturesText);
        }

        #endregion

        #endregion
        #region Melange

        /// <summary>
        /// Contrôle si les produits peuvent être mélangés, tels qu'ils sont paramétrés dans la préférence (Cibles indéterminées ou non).
        /// </summary>
        public static List<AlerteSaisie> CheckToxiciteZnt(Database db, CacheIntervention cacheIntervention, IList<InterventionAppro> interventionAppros)
        {
            // Null when ControleMelange is off. Otherwise returns a list of zero or one alert,
            // with the toxic risk-phrase check taking precedence over the forbidden ZNT check.
            if (!db.Preference.ControleMelange)
                return null;

            AlerteSaisie alerte = null;
            alerte = CheckToxicite_CLP(db, interventionAppros);
            if (alerte == null)
            {
                alerte = CheckZntInterdites(db, cacheIntervention, interventionAppros);
            }
            List<AlerteSaisie> alertes = new List<AlerteSaisie>();
            if (alerte != null)
                alertes.Add(alerte);
            return alertes;
        }

        private static AlerteSaisie CheckToxicite_CLP(Database db, IList<InterventionAppro> interventionAppros)
        {
            // A mix needs at least two phytosanitary PC items, so a single product never alerts.
            // Next, at least one must be flagged Toxique, and toxic items without a toxic risk
            // phrase in the database are left out of the message.
            interventionAppros = interventionAppros.Where(ia => ia.OrigineApproEnum == OrigineEnum.PC && db.IsPhytosanitaire(ia.IDFamilleAppro)).ToList();
            if (interventionAppros.Count < 2)
                return null;

            List<InterventionAppro> approsToxiques = interventionAppros.Where(ia => ia.Toxique).ToList();
            if (approsToxiques.Count == 0)
                return null;

            List<PhraseRisqueAppro> phrasesRisqueToxique = approsToxiques.Select(ia => db.GetPhraseToxiqueAppro(ia.IDAppro))
                .Where(pra => pra != null)
                .ToList();
            if (phrasesRisqueToxique.Count == 0)
                return null;

            return CreatePhrasesRisque(phrasesRisqueToxique);
        }

        /// <summary>
        /// Variant gated on db.ContainsToxicitesInterdites that reports the forbidden toxicity
        /// class of each toxic item through CreateToxicite instead of risk phrases.
        /// </summary>
        private static AlerteSaisie CheckToxicite(Database db, IList<InterventionAppro> interventionAppros)
        {
            if (!db.ContainsToxicitesInterdites)
                return null;

            interventionAppros = interventionAppros.Where(ia => ia.OrigineApproEnum == OrigineEnum.PC && db.IsPhytosanitaire(ia.IDFamilleAppro)).ToList();
            if (interventionAppros.Count < 2)
                return null;

            List<InterventionAppro> approsToxiques = interventionAppros.Where(ia => ia.Toxique).ToList();

            return (approsToxiques.Count != 0) ? CreateToxicite(db, approsToxiques) : null;
        }

        /// <summary>
        /// Skipped when the database holds no forbidden ZNT data. Each remaining item with a
        /// forbidden-ZNT usage is kept with its ZNT name. Dictionary.Add requires each item to
        /// appear only once in the list.
        /// </summary>
        private static AlerteSaisie CheckZntInterdites(Database db, CacheIntervention cacheIntervention, IList<InterventionAppro> interventionAppros)
        {
            if (!db.ContainsZntsInterdites)
                return null;

            interventionAppros = interventionAppros.Where(ia => ia.OrigineApproEnum == OrigineEnum.PC && db.IsPhytosanitaire(ia.IDFamilleAppro)).ToList();
            if (interventionAppros.Count < 2)
                return null;

            List<InterventionAppro> approsZntInterdites = new List<InterventionAppro>();
            Dictionary<InterventionAppro, string> approNomZnts = new Dictionary<InterventionAppro, string>();
            foreach (InterventionAppro ia in interventionAppros)
            {
                string nomZnt = GetNomZntInterdite(db, cacheIntervention, ia);
                if (!string.IsNullOrEmpty(nomZnt))
                {
                    approsZntInterdites.Add(ia);
                    approNomZnts.Add(ia, nomZnt);
                }
            }

            return (approsZntInterdites.Count != 0) ? CreateZntInterdites(db, approsZntInterdites, approNomZnts) : null;
        }

        /// <summary>
        /// Uses the same target resolution as GetNonHomologue. Only the first forbidden-ZNT usage
        /// counts, and a null or empty NomZnt means the item is not reported.
        /// </summary>
        private static string GetNomZntInterdite(Database db, CacheIntervention cacheIntervention, InterventionAppro interventionAppro)
        {
            bool controleCibleIndetermine = db.Preference.ControleCibleIndetermine;
            string idCibleDefaut = db.GetDefaultIDCible();
            string idCible = !controleCibleIndetermine
                ? interventionAppro.IDCible ?? idCibleDefaut
                : idCibleDefaut;

            Usage usage = cacheIntervention.GetUsagesZntInterdite(interventionAppro.IDAppro, idCible).FirstOrDefault();
            return (usage == null) ? null : usage.NomZnt;
        }

        /// <summary>
        /// Produces one localized sentence per item, space-separated, passed as the single argument
        /// of the generic forbidden-mix message. A missing toxicity record passes null as the
        /// second format argument.
        /// </summary>
        private static AlerteSaisie CreateToxicite(Database db, List<InterventionAppro> approsToxiques)
        {
            StringBuilder sb = new StringBuilder();
            foreach (InterventionAppro ia in approsToxiques)
            {
                if (sb.Length != 0)
                    sb.Append(" ");
                ToxiciteAppro toxiciteInterdite = db.GetToxiciteInterditeAppro(ia.IDAppro);
                string toxicite = (toxiciteInterdite != null) ? toxiciteInterdite.Toxicite : null;
                string message = StringResources.Instance.Get("Alertes.MelangeInterditToxiqueMessage", ia.NomAppro, toxicite);
                sb.Append(message);
            }
            return new AlerteSaisie(
                TypeAlerteSaisie.ApproMelange,
                "Alertes.MelangeInterditCaption",
                "Alertes.MelangeInterditMessage",
                sb.ToString());
        }

        private static AlerteSaisie CreateZntInterdites(Database db, List<InterventionAppro> approsZntInterdites, Dictionary<InterventionAppro, string> approNomZnts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (InterventionAppro ia in approsZntInterdites)
            {
                if (sb.Length != 0)
                    sb.Append(" ");
                string message = StringResources.Instance.Get("Alertes.MelangeInterditZntMessage", ia.NomAppro, approNomZnts[ia]);
                sb.Append(message);
            }
            return new AlerteSaisie(
                TypeAlerteSaisie.ApproMelange,
                "Alertes.MelangeInterditCaption",
                "Alertes.MelangeInterditMessage",
                sb.ToString());
        }

        /// <summary>
        /// Returns null when fewer than two PC phytosanitary items remain, when there are no rules
        /// or when no phrase pairs exist. It returns an empty list when pairs exist but none
        /// matches a rule.
        /// </summary>
        public static List<CouplePhraseRisqueAppro> ControlerPhrasesRisques(Database db, IList<InterventionAppro> interventionAppros)
        {
            interventionAppros = interventionAppros.Where(ia => ia.OrigineApproEnum == OrigineEnum.PC && db.IsPhytosanitaire(ia.IDFamilleAppro)).ToList();
            if (interventionAppros.Count < 2)
                return null;

            List<string> idAppros = interventionAppros.Select(ia => ia.IDAppro).ToList();
            return (ControlerPhrasesRisques(db, idAppros));
        }

        private static List<CouplePhraseRisqueAppro> ControlerPhrasesRisques(Database db, List<string> idAppros)
        {
            IList<ReglePhraseRisque> regles = db.ReglesPhraseRisque;
            if (regles.Count == 0)
                return null;
            if (idAppros.Count < 2)
                return null;

            List<CouplePhraseRisqueAppro> couplesReference = GetCouplesPhraseRisqueAppro(db, idAppros);
            if (couplesReference == null || couplesReference.Count == 0)
                return null;

            // An inner join on CleUnique yields a pair once per matching rule, so two rules
            // sharing a key make the same pair appear twice.
            List<CouplePhraseRisqueAppro> resultat = couplesReference.Join(regles,
                c => c.CleUnique, r => r.CleUnique,
                (c, r) => c)
                .ToList();
            return resultat;
        }

        private static List<CouplePhraseRisqueAppro> GetCouplesPhraseRisqueAppro(Database db, List<string> idAppros)
        {
            IList<PhraseRisqueAppro> phrases = db.GetPhrasesRisqueApproInterdites(idAppros);
            if (phrases.Count == 0)
                return null;

            // GroupBy keeps products in order of first appearance. Each phrase of one product is
            // paired with each phrase of every later product, never with phrases of the same
            // product. Example: products with 2, 1 and 3 phrases give 2*1 + 2*3 + 1*3 = 11 pairs.
            // With a single product the outer loop never runs and the list is empty.
            List<IGrouping<string, PhraseRisqueAppro>> regroupements = phrases.GroupBy(pra => pra.IDAppro).ToList();

            List<CouplePhraseRisqueAppro> couples = new List<CouplePhraseRisqueAppro>();
            for (int i = 0; i < regroupements.Count - 1; i++)
            {
                for (int j = i + 1; j < regroupements.Count; j++)
                {
                    foreach (PhraseRisqueAppro pra1 in regroupements[i])
                        foreach (PhraseRisqueAppro pra2 in regroupements[j])
                            couples.Add(new CouplePhraseRisqueAppro
                            {
                                PhraseRisqueAppro1 = pra1,
                                PhraseRisqueAppro2 = pra2,
                            });
                }
            }
            return couples;
        }

        /// <summary>
        /// The alert lists the pair's two phrases in pair order.
        /// </summary>
        public static AlerteSaisie CreatePhrasesRisque(CouplePhraseRisqueAppro coupleAppros)
        {
            PhraseRisqueAppro[] pras = new PhraseRisqueAppro[] 
            {  
                coupleAppros.PhraseRisqueAppro1,
                coupleAppros.PhraseRisqueAppro2,
            };
            return CreatePhrasesRisque(pras);
        }

        /// <summary>
        /// Each phrase becomes one localized sentence naming its product. An empty list still
        /// yields an alert, with empty detail text.
        /// </summary>
        public static AlerteSaisie CreatePhrasesRisque(IList<PhraseRisqueAppro> phrasesRisqueAppro)
        {
            StringBuilder sb = new StringBuilder();
            foreach (PhraseRisqueAppro pra in phrasesRisqueAppro)
            {
                if (sb.Length != 0)
                    sb.Append(" ");
                string message = StringResources.Instance.Get("Alertes.MelangeInterditPhraseRisqueMessage", pra.NomAppro, pra.NomPhrase);
                sb.Append(message);
            }
            return new AlerteSaisie(
                TypeAlerteSaisie.ApproMelange,
                "Alertes.MelangeInterditCaption",
                "Alertes.MelangeInterditMessage",
                sb.ToString());
        }

        #endregion Melange

        #region Dépassement Dose

        /// <summary>
        /// Returns null when there is no overrun. Otherwise returns one alert built from the usage
        /// with the lowest homologated dose.
        /// </summary>
        public static AlerteSaisie CheckDepassementDose(Database db, CacheIntervention cacheIntervention, InterventionAppro interventionAppro)
        {
            Usage usage;
            return IsDepassementDose(db, cacheIntervention, interventionAppro, out usage)
                ? CreateDepassementDose(db, usage)
                : null;
        }

        private static AlerteSaisie CreateDepassementDose(Database db, Usage usage)
        {
            string surfaceUnit = db.Dossier.NomUniteSurface;
            bool doseParCible = db.Preference.DoseParCible;
            // The target name is shown only when DoseParCible is on and the usage carries a
            // target. Otherwise the message without a target is used.
            string cible = doseParCible ? usage.NomCible : null;
            const string caption = "Alertes.DoseHomologueeDepassementCaption";
            if (doseParCible && (cible != null))
                return new AlerteSaisie(
                     TypeAlerteSaisie.ApproDoseHomologuee,
                     caption,
                     "Alertes.DoseHomologueeDepassementCibleMessage",
                     usage.NomAppro,
                     usage.DoseHomologuee,
                     usage.NomUniteAppro,
                     surfaceUnit,
                     usage.NomCulture,
                     cible);
            else
                return new AlerteSaisie(
                     TypeAlerteSaisie.ApproDoseHomologuee,
                     caption,
                     "Alertes.DoseHomologueeDepassementMessage",
                     usage.NomAppro,
                     usage.DoseHomologuee,
                     usage.NomUniteAppro,
                     surfaceUnit,
                     usage.NomCulture);
        }

        private static bool IsDepassementDose(Database db, CacheIntervention cacheIntervention, InterventionAppro interventionAppro, out Usage usage)
        {
            usage = null;

            if (interventionAppro.OrigineApproEnum == OrigineEnum.Isa360)
                return false;
            if (!db.IsPhytosanitaire(interventionAppro.IDFamilleAppro))
                return false;
            // With DoseParCible on, the lowest-dose usage is looked up for the item's IDCible as
            // is; otherwise it is looked up across targets. A missing usage or a DoseHomologuee of
            // exactly zero never alerts. The test is strictly greater, so a dose of 1.5 against
            // 1.2 alerts while 1.2 does not.
            usage = db.Preference.DoseParCible
                               ? cacheIntervention.GetUsageDoseMin(interventionAppro.IDAppro, interventionAppro.IDCible)
                               : cacheIntervention.GetUsageDoseMin(interventionAppro.IDAppro);
            if ((usage == null) || (usage.DoseHomologuee == 0f))
                return false;

            return (interventionAppro.Dose > usage.DoseHomologuee);
        }

        #endregion
    }
}
