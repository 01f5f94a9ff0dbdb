/*
 * Writes a Database's dossier as nested XML: one DOSSIER element with application and dossier
 * attributes, one INTERVENTION per intervention, one PARCELLE per worked parcel, and under each
 * parcel one APPRO per supply of the intervention. Supply quantities are split across parcels in
 * proportion to worked surface. Every constructor uses PbiInfo.XmlSettings, and Dispose releases
 * the underlying writer once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Mivimex.Data;

namespace Obmevo.Data
{
    internal class PbiXmlWriter : IDisposable
    {
        private XmlWriter _xmlWriter;
        /// <summary>
        /// Number format shared from PbiInfo, used for every surface and quantity written.
        /// </summary>
        private static NumberFormatInfo _numberFormat = PbiInfo.XmlFormats.NumberFormat;

        internal PbiXmlWriter(StringBuilder stringBuilder)
        {
            _xmlWriter = XmlWriter.Create(stringBuilder, PbiInfo.XmlSettings);
        }

        internal PbiXmlWriter(string filename)
        {
            _xmlWriter = XmlWriter.Create(filename, PbiInfo.XmlSettings);
        }

        internal PbiXmlWriter(Stream stream)
        {
            _xmlWriter = XmlWriter.Create(stream, PbiInfo.XmlSettings);
        }

        /// <summary>
        /// Writes one complete DOSSIER element; disposing the writer afterwards flushes the output.
        /// </summary>
        internal void Write(Database db)
        {
            if (db == null) throw new ArgumentNullException("database");

            Dossier dossier = db.Dossier;
            if (dossier == null) throw new ArgumentException("Dossier introuvable.");

            Write(db, dossier);
        }

        private void Write(Database db, Dossier dossier)
        {
            _xmlWriter.WriteStartElement("DOSSIER");
            _xmlWriter.WriteAttributeString("RadicalApplication", Obmevo.Utils.AppContext.Instance.AppRadical);
            _xmlWriter.WriteAttributeString("NomApplication", Obmevo.Utils.AppContext.Instance.BoxName);
            _xmlWriter.WriteAttributeString("VersionApplication", Obmevo.Utils.AppContext.Instance.AppVersion);
            // The file version is derived from the dossier's VersionFProd through PbiInfo.
            _xmlWriter.WriteAttributeString("VersionFichier", PbiInfo.GetVersion(dossier.VersionFProd));
            _xmlWriter.WriteAttributeString("IdDossier", dossier.ID);
            _xmlWriter.WriteAttributeString("NomDossier", dossier.Nom);
            _xmlWriter.WriteAttributeString("CodePaysDossier", dossier.CodePays);

            foreach (Intervention intervention in db.GetInterventions())
            {
                WriteIntervention(db, intervention);
            }

            _xmlWriter.WriteEndElement();
        }

        private void WriteIntervention(Database db, Intervention intervention)
        {            
            var interventionParcelles = db.GetInterventionParcelles(intervention);
            // The campaign comes from the first parcel only; an intervention with no parcels gets
            // a null IdCampagne.
            string idCampagne = (interventionParcelles.Count > 0 ? interventionParcelles[0].IDCampagne : null);

            _xmlWriter.WriteStartElement("INTERVENTION");
            _xmlWriter.WriteAttributeString("Id", intervention.ID);
            _xmlWriter.WriteAttributeString("IdCampagne", idCampagne);
            _xmlWriter.WriteAttributeString("Date", intervention.Date.ToString("yyyyMMdd"));
            _xmlWriter.WriteAttributeString("Ordre", intervention.Ordre.ToString());
            // Hours are padded to three digits and minutes to two, so 2 h 5 min becomes "00205".
            _xmlWriter.WriteAttributeString("Duree", string.Format("{0:000}{1:00}", intervention.DureeHeures, intervention.DureeMinutes));
            _xmlWriter.WriteAttributeString("Status", intervention.Status);
            _xmlWriter.WriteAttributeString("Commentaire", intervention.Commentaire);
            _xmlWriter.WriteAttributeString("IdOperation", intervention.IDOperation);
            _xmlWriter.WriteAttributeString("IdModeEnfouissement", intervention.IDModeEnfouis);
            _xmlWriter.WriteAttributeString("IdDelaiEnfouissement", intervention.IDDelaiEnfouis);

            // Total worked surface, from which each parcel computes its share of the supplies.
            float surfaceTotale = interventionParcelles.Sum(ip => ip.SurfaceTravaillee);

            foreach (InterventionParcelle interventionParcelle in interventionParcelles)
            {
                WriteParcelle(db, intervention, interventionParcelle, surfaceTotale);
            }

            _xmlWriter.WriteEndElement();
        }

        private void WriteParcelle(Database db, Intervention intervention, InterventionParcelle parcelle, float surfaceTotale)
        {
            _xmlWriter.WriteStartElement("PARCELLE");
            _xmlWriter.WriteAttributeString("IdInterventionParcelle", parcelle.ID);
            _xmlWriter.WriteAttributeString("IdParcelle", parcelle.IDParcelle);
            _xmlWriter.WriteAttributeString("IdExploitation", parcelle.IDExploitation);
            _xmlWriter.WriteAttributeString("IdSurfaceType", parcelle.IDTypeSurface);
            _xmlWriter.WriteAttributeString("SurfaceTravaillee", parcelle.SurfaceTravaillee.ToString(_numberFormat));
            _xmlWriter.WriteAttributeString("IdStadeVegetatif", parcelle.IDStadeVegetatif);

            // A zero total gives every parcel a ratio of zero instead of a division by zero;
            // surfaces of 2 and 3 give ratios of 0.4 and 0.6.
            double ratioSurface = (surfaceTotale == 0.0 ? 0.0 : parcelle.SurfaceTravaillee / surfaceTotale);

            // Each parcel lists all of the intervention's supplies, which are queried again for
            // each parcel.
            foreach (InterventionAppro appro in db.GetInterventionAppros(intervention))
            {
                WriteAppro(appro, ratioSurface);
            }

            _xmlWriter.WriteEndElement();
        }

        private void WriteAppro(InterventionAppro appro, double ratioSurface)
        {
            _xmlWriter.WriteStartElement("APPRO");
            // A quantity of 10 with a ratio of 0.4 gives 4 on this parcel, so the parcel
            // quantities add back to about the intervention total when the total surface is
            // nonzero.
            float quantite = (float)(appro.Quantite * ratioSurface);
            _xmlWriter.WriteAttributeString("Id", appro.IDAppro);
            _xmlWriter.WriteAttributeString("Quantite", quantite.ToString(_numberFormat));
            _xmlWriter.WriteAttributeString("IdUnite", appro.IDUnite);
            _xmlWriter.WriteAttributeString("NomUnite", appro.NomUnite);
            _xmlWriter.WriteAttributeString("IdCible", appro.IDCible);
            _xmlWriter.WriteEndElement();
        }

        public void Dispose()
        {
            if (_xmlWriter != null)
            {
                _xmlWriter.Dispose();
                // Clearing the field makes a second Dispose do nothing.
                _xmlWriter = null;
            }
        }
    }
}
