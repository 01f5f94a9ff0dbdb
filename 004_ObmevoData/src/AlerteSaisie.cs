/*
 * Validates an intervention and its linked supplies and plots, returning at most one alert for the
 * first failed check, or null when every check passes. AlerteSaisie stores resource keys and
 * arguments and turns them into text through StringResources only when Message or Titre is read.
 * The three Controler methods each cover one part of the entry, run their checks in a fixed order
 * and all build alerts through Create, which supplies the common title key. Some checks depend on
 * AppProperties loaded from the database. A null intervention, or a supply or plot linked to
 * another intervention, throws instead of producing an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Obmevo.Utils;

namespace Obmevo.Data
{
    public class AlerteSaisie
    {
        /// <summary>
        /// A non-empty messageArgs is copied into a new array; otherwise MessageArgs stays null,
        /// which Message relies on to choose the lookup without arguments.
        /// </summary>
        public AlerteSaisie(TypeAlerteSaisie typeAlerte, string titreId, string messageId, params object[] messageArgs)
        {
            TitreId = titreId;

            MessageId = messageId;

            if (messageArgs != null && messageArgs.Length > 0)
            {
                MessageArgs = messageArgs.ToArray();
            }

            TypeAlerte = typeAlerte;
        }

        // Valeurs publiques

        public string Message
        {
            get
            {
                // Resolved on every read, so the text follows the current StringResources; a null
                // MessageId gives a null message.
                return MessageId != null ? (MessageArgs != null && MessageArgs.Length > 0 ? StringResources.Instance.Get(MessageId, MessageArgs) : StringResources.Instance.Get(MessageId)) : null;
            }
        }

        public object[] MessageArgs { get; private set; }

        public string MessageId { get; private set; }

        /// <summary>
        /// Looked up on every read, with no null check on TitreId.
        /// </summary>
        public string Titre { get { return StringResources.Instance.Get(TitreId); } }

        public string TitreId { get; private set; }

        public TypeAlerteSaisie TypeAlerte { get; private set; }

        // Méthodes publiques

        public override string ToString()
        {
            return Titre;
        }
    }

    public class AlerteSaisieIntervention
    {
        /// <summary>
        /// Checks run in order and the first failure wins, so an empty ID is reported before any
        /// operation problem. Every operation in the list must have a non-null ID, because Equals
        /// is called on it.
        /// </summary>
        public static AlerteSaisie Controler(Database db, Intervention intervention, IList<Operation> operations)
        {
            TypeAlerteSaisie type = TypeAlerteSaisie.Intervention;

            if (intervention == null)
            {
                throw new Exception("Intervention introuvable.");
            }

            // Controles

            if (string.IsNullOrEmpty(intervention.ID)) return Create(type, "Intervention.sValidationInterventionIdRequired");

            if (string.IsNullOrEmpty(intervention.IDOperation)) return Create(type, "Intervention.sValidationInterventionOperationRequired");

            // Only zero versus non-zero matters, so duplicate operation IDs still pass.
            int operationsMatchCount = operations.Count(o => o.ID.Equals(intervention.IDOperation));

            if (operationsMatchCount == 0) return Create(type, "Intervention.sValidationInterventionOperationNotFound");

            AppProperties props = AppProperties.Get(db);

            // On gère le cas des chantiers ISAMARGE où l'opération indéfinie est possible mais où
            // le choix d'une opération est obligatoire

            if (props is IsamargeProperties && !string.IsNullOrEmpty(props.UndefinedIDOperation))
            {
                // On ISAMARGE sites the undefined operation is treated as no choice and reuses the
                // "operation required" message.
                if (intervention.IDOperation == props.UndefinedIDOperation) return Create(type, "Intervention.sValidationInterventionOperationRequired");
            }

            // DateTime.MinValue stands for a date that was never entered.
            if (intervention.Date == DateTime.MinValue) return Create(type, "Intervention.sValidationInterventionDateRequired");

            if (props.SupportInterventionDuree)
            {
                // Zero hours and zero minutes pass; only negative values are rejected, and only
                // when the property enables durations.
                if (intervention.DureeHeures < 0 || intervention.DureeMinutes < 0) return Create(type, "Intervention.sValidationInterventionDurationOutOfRange");
            }

            return null;
        }

        public static AlerteSaisie ControlerAppros(Database db, Intervention intervention, IList<InterventionAppro> interventionAppros)
        {
            TypeAlerteSaisie type = TypeAlerteSaisie.InterventionAppros;

            // An empty list returns null. Each item's link is checked before its values, so a
            // mislinked item after one with a negative dose is never reached; dose is tested
            // before quantity.
            foreach (InterventionAppro iap in interventionAppros)
            {
                if (!intervention.ID.Equals(iap.IDIntervention))
                {
                    throw new Exception("L'intrant doit être lié à l'intervention.");
                }

                if (iap.Dose < 0)
                {
                    return Create(type, "Intervention.sValidationSupplyDoseOutOfRange");
                }

                if (iap.Quantite < 0)
                {
                    return Create(type, "Intervention.sValidationSupplyQuantityOutOfRange");
                }
            }

            return null;
        }

        public static AlerteSaisie ControlerParcelles(Database db, Intervention intervention, IList<InterventionParcelle> interventionParcelles)
        {
            TypeAlerteSaisie type = TypeAlerteSaisie.InterventionParcelles;

            // Controles

            if (interventionParcelles.Count == 0) return Create(type, "Intervention.sValidationPlotRequired");

            AppProperties props = AppProperties.Get(db);

            // Contrôle des dates de parcelle ou sous-parcelle (en particulier dans le cas où la date d'intervention
            // est modifiée à posteriori)

            if (props.CheckInterventionDate)
            {
                StringBuilder sb = new StringBuilder();

                DateTime date = intervention.Date;

                int parcellesErronees = 0;

                foreach (InterventionParcelle ipl in interventionParcelles)
                {
                    DateTime dateDebut = ipl.DateDebut;
                    DateTime dateFin = ipl.DateFin;

                    // A DateFin of MinValue means the plot has no end. Example: an intervention on
                    // day 10 with a plot from day 1 to day 5 fails, while a plot from day 1 with
                    // no end passes.
                    if (date < dateDebut || (date > dateFin && dateFin != DateTime.MinValue))
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(", ");
                        }

                        sb.Append(ipl.NomParcelle);

                        parcellesErronees++;
                    }
                }

                if (parcellesErronees > 0)
                {
                    // A single bad plot is named in the message; with two or more, for example 3,
                    // only the count 3 is passed.
                    if (parcellesErronees == 1)
                    {
                        return Create(type, "Intervention.sValidationPlotDateOutOfRange1", sb.ToString());
                    }
                    else
                    {
                        return Create(type, "Intervention.sValidationPlotDateOutOfRange2", parcellesErronees);
                    }
                }
            }

            // The first plot's campaign becomes the reference that every later plot must match.
            string idCampagneActive = null;
            foreach (InterventionParcelle ipl in interventionParcelles)
            {
                if (!intervention.ID.Equals(ipl.IDIntervention))
                {
                    throw new Exception("La parcelle doit être liée à l'intervention.");
                }

                if (string.IsNullOrEmpty(ipl.ID))
                {
                    return Create(type, "Intervention.sValidationPlotIdRequired");
                }

                if (idCampagneActive == null)
                {
                    idCampagneActive = ipl.IDCampagne;
                }
                else if (!idCampagneActive.Equals(ipl.IDCampagne))
                {
                    return Create(type, "Intervention.sValidationPlotCampaign");
                }

                // Worked surface must be strictly positive; zero is rejected.
                if (ipl.SurfaceTravaillee <= 0)
                {
                    return Create(type, "Intervention.sValidationSurfaceOutOfRange");
                }

                if (string.IsNullOrEmpty(ipl.IDTypeSurface))
                {
                    return Create(type, "Intervention.sValidationSurfaceTypeRequired");
                }
            }

            return null;
        }

        private static AlerteSaisie Create(TypeAlerteSaisie typeAlerte, string messageId, params object[] messageArgs)
        {
            // Every intervention alert shares this title key; only the message key and its
            // arguments vary.
            return new AlerteSaisie(typeAlerte, "Intervention.sValidationCaption", messageId, messageArgs);
        }
    }
}
