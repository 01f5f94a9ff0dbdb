/*
 * Places one intervention on one plot, mapped to a database table, INTERV_PARCELLE.tsv and a JSON
 * table. It has its own primary key ID, with IDIntervention and IDParcelle as ordinary columns.
 * Mapped values sit in the BindableObject store, and a further set of plain auto-properties
 * carries no mapping; Clone copies some of them by hand. Equality uses ID, while ToString shows
 * the intervention and plot ids instead.
 */
using System;
using Mivimex.Data.Mapping;
using Mivimex.ComponentModel;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "INTERV_PARCELLE.tsv")]
    [JsonTable(Name = "InterventionPlots")]
    public class InterventionParcelle : BindableObject
    {
        [DbColumn(PrimaryKey=true)]
        [CsvColumn(Name = "ID_INTERVENTION_PARCELLE")]
        [JsonColumn(Name = "Id")]
        public string ID
        {
            // The store key string must match the property name. Each property below repeats the
            // pattern with its own key.
            get { return this.GetValue<string>("ID"); }
            set { this.SetValue<string>("ID", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_INTERVENTION")]
        [JsonColumn(Name = "InterventionId")]
        public string IDIntervention
        {
            get { return this.GetValue<string>("IDIntervention"); }
            set { this.SetValue<string>("IDIntervention", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_PARCELLE")]
        [JsonColumn(Name = "PlotId")]
        public string IDParcelle
        {
            get { return this.GetValue<string>("IDParcelle"); }
            set { this.SetValue<string>("IDParcelle", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_STADE_VEGETATIF")]
        [JsonColumn(Name = "VegetativeStageId")]
        public string IDStadeVegetatif
        {
            get { return this.GetValue<string>("IDStadeVegetatif"); }
            set { this.SetValue<string>("IDStadeVegetatif", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_SURFACE_TYPE")]
        [JsonColumn(Name = "SurfaceTypeId")]
        public string IDTypeSurface
        {
            get { return this.GetValue<string>("IDTypeSurface"); }
            set { this.SetValue<string>("IDTypeSurface", value); }
        }

        /// <summary>
        /// Stored as a float. The CSV field SURFACE_TRAVAILLEE and the JSON name WorkedSurface both
        /// map here.
        /// </summary>
        [DbColumn]
        [CsvColumn(Name = "SURFACE_TRAVAILLEE")]
        [JsonColumn(Name = "WorkedSurface")]
        public float SurfaceTravaillee
        {
            get { return this.GetValue<float>("SurfaceTravaillee"); }
            set { this.SetValue<float>("SurfaceTravaillee", value); }
        }

        /// <summary>
        /// None of these properties has a mapping attribute, so they are not read from or written
        /// to the database, CSV or JSON through this class's mapping.
        /// </summary>
        public string IDExploitation { get; set; }
        public string IDCampagne { get; set; }
        public string IDCulture { get; set; }
        public string NomCulture { get; set; }
        public string NomParcelle { get; set; }
        public string NomUnite { get; set; }
        public DateTime DateDebut { get; set; }
        public DateTime DateFin { get; set; }

        /// <summary>
        /// base.Clone is followed by copying IDCampagne, IDCulture, NomParcelle, NomUnite,
        /// DateDebut and DateFin, which sit outside the GetValue/SetValue store.
        /// </summary>
        public override object Clone()
        {
            var clone = (InterventionParcelle)base.Clone();
            clone.IDCampagne = this.IDCampagne;
            clone.IDCulture = this.IDCulture;
            clone.NomParcelle = this.NomParcelle;
            clone.NomUnite = this.NomUnite;
            clone.DateDebut = this.DateDebut;
            clone.DateFin = this.DateFin;
            return clone;
        }

        /// <summary>
        /// Only ID is compared. Two rows that link the same intervention and plot under different
        /// IDs are unequal, and null IDs are equal and hash to 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as InterventionParcelle;
            if (o == null)
                return false;

            return string.Equals(this.ID, o.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        /// <summary>
        /// Shows the intervention and plot ids, not ID. For "I1" and "P7" it gives
        /// "InterventionParcelle(I1, P7)", so two unequal rows can print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("InterventionParcelle({0}, {1})", IDIntervention, IDParcelle);
        }
    }
}
