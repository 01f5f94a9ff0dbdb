/*
 * Serializes a database's dossier and its box supplies into one XML DOSSIER element, writing to a
 * StringBuilder, a file or a stream with the PbiInfo.XmlSettings settings. Write(Database) checks
 * its input and hands off to the private overloads: the dossier element gets application and
 * dossier attributes, then one APPRO child per entry of db.GetApprosBox(). The instance owns its
 * XmlWriter, and Dispose closes it, which flushes buffered output, so the target should be read
 * only after disposal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Obmevo.Data {

    internal class PbsXmlWriter : IDisposable {
        
        private XmlWriter _xmlWriter;

        internal PbsXmlWriter(StringBuilder stringBuilder) {
            _xmlWriter = XmlWriter.Create(stringBuilder, PbiInfo.XmlSettings);
        }

        internal PbsXmlWriter(string filename) {
            _xmlWriter = XmlWriter.Create(filename, PbiInfo.XmlSettings);
        }

        internal PbsXmlWriter(System.IO.Stream stream) {
            _xmlWriter = XmlWriter.Create(stream, PbiInfo.XmlSettings);
        }

        /// <summary>
        /// Fails fast on a null database or a database without a dossier, before any XML is
        /// written.
        /// </summary>
        internal void Write(Database db) {
            if (db == null) {
                throw new ArgumentNullException("database");
            }
            Dossier dossier = db.Dossier;
            if (dossier == null) {
                throw new ArgumentException("Dossier introuvable.");
            }
            this.Write(db, dossier);
        }

        private void Write(Database db, Dossier dossier) {
            _xmlWriter.WriteStartElement("DOSSIER");
            
            _xmlWriter.WriteAttributeString("RadicalApplication", Utils.AppContext.Instance.AppRadical);
            _xmlWriter.WriteAttributeString("NomApplication", Utils.AppContext.Instance.BoxName);
            _xmlWriter.WriteAttributeString("VersionApplication", Utils.AppContext.Instance.AppVersion);
            _xmlWriter.WriteAttributeString("VersionFichier", PbiInfo.GetVersion(dossier.VersionFProd));
            _xmlWriter.WriteAttributeString("IdDossier", dossier.ID);
            _xmlWriter.WriteAttributeString("NomDossier", dossier.Nom);
            _xmlWriter.WriteAttributeString("CodePaysDossier", dossier.CodePays);

            // APPRO
            List<Appro> appros = db.GetApprosBox();
            // Each supply becomes a child APPRO element nested inside DOSSIER until the
            // WriteEndElement below closes it.
            foreach (Appro appro in appros) {
                Write(db, appro);
            }
            
            _xmlWriter.WriteEndElement();
        }

        private void Write(Database db, Appro appro) {
            _xmlWriter.WriteStartElement("APPRO");
            _xmlWriter.WriteAttributeString("Id", appro.ID);
            _xmlWriter.WriteAttributeString("IdFamille", appro.IDFamille);
            _xmlWriter.WriteAttributeString("IdUnite", appro.IDUnite);
            _xmlWriter.WriteAttributeString("Nom", appro.Nom);
            _xmlWriter.WriteAttributeString("Code", appro.Code);

            // A supply whose family record is not found is treated as Divers and gets only empty
            // detail attributes.
            TypeFamilleApproEnum typeFamille = TypeFamilleApproEnum.Divers;
            FamilleAppro fa = db.GetFamilleAppro(appro.IDFamille);
            if (fa != null) {
                typeFamille = AppProperties.Get(db).GetTypeFamilleAppro(fa.IDTypeFamille);
            }

            // All three branches write the same eleven detail attributes in the same order. Those
            // that do not apply to the family are given null, which XmlWriter emits as an empty
            // value, so every APPRO element has one fixed attribute set.
            if (typeFamille == TypeFamilleApproEnum.Fertilisant) {
                ApproFertilisant af = db.GetApproFertilisant(appro.ID);
                // Teneur values are nullable. GetNullableString returns null for a missing value,
                // so the attribute is still written, but empty.
                _xmlWriter.WriteAttributeString("TeneurN", GetNullableString(af.TeneurN, _numberFormat));
                _xmlWriter.WriteAttributeString("TeneurP", GetNullableString(af.TeneurP, _numberFormat));
                _xmlWriter.WriteAttributeString("TeneurK", GetNullableString(af.TeneurK, _numberFormat));
                _xmlWriter.WriteAttributeString("TeneurMg", GetNullableString(af.TeneurMg, _numberFormat));
                _xmlWriter.WriteAttributeString("TeneurCa", GetNullableString(af.TeneurCa, _numberFormat));
                _xmlWriter.WriteAttributeString("TeneurS", GetNullableString(af.TeneurS, _numberFormat));
                _xmlWriter.WriteAttributeString("IdTypeProduit", af.IDTypeProduit);
                string[] nullAttributes = { "IdCulture", "IdVariete", "PMG", "NbGrainDose" };
                foreach (string na in nullAttributes) {
                    _xmlWriter.WriteAttributeString(na, null);
                }
            }
            else if (typeFamille == TypeFamilleApproEnum.Semence) {
                string[] nullAttributes = { "TeneurN", "TeneurP", "TeneurK", "TeneurMg", "TeneurCa", "TeneurS", "IdTypeProduit" };
                foreach (string na in nullAttributes) {
                    _xmlWriter.WriteAttributeString(na, null);
                }
                // For seeds, the null fertiliser attributes come first so that the attribute order
                // matches the fertiliser branch.
                ApproSemence as1 = db.GetApproSemence(appro.ID);
                _xmlWriter.WriteAttributeString("IdCulture", as1.IDCulture);
                _xmlWriter.WriteAttributeString("IdVariete", as1.IDVariete);
                _xmlWriter.WriteAttributeString("PMG", GetNullableString(as1.PMG, _numberFormat));
                _xmlWriter.WriteAttributeString("NbGrainDose", GetNullableString(as1.NbGrainDose, _numberFormat));
            }
            else {
                string[] nullAttributes = { "TeneurN", "TeneurP", "TeneurK", "TeneurMg", "TeneurCa", "TeneurS", "IdTypeProduit", "IdCulture", "IdVariete", "PMG", "NbGrainDose"};
                foreach (string na in nullAttributes) {
                    _xmlWriter.WriteAttributeString(na, null);
                }
            }

            _xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Formats with the provider passed in, here PbiInfo.XmlFormats.NumberFormat, so separators
        /// come from that format rather than from the current culture.
        /// </summary>
        private string GetNullableString(float? value, IFormatProvider provider) {
            if (value.HasValue) {
                return value.Value.ToString(provider);
            }
            return null;
        }

        /// <summary>
        /// Static, and captured once when the class is first used.
        /// </summary>
        private static System.Globalization.NumberFormatInfo _numberFormat = PbiInfo.XmlFormats.NumberFormat;

        #region IDisposable Members

        public void Dispose() {
            // Setting the field to null makes a second Dispose call do nothing.
            if (_xmlWriter != null) {
                ((IDisposable)_xmlWriter).Dispose();
                _xmlWriter = null;
            }
        }

        #endregion
    }
}
