/*
 * Links one intervention to one supply through a two-part key of IDIntervention and IDAppro,
 * mapped to a database table, INTERV_APPRO.tsv and a JSON table. Mapped values sit in the
 * BindableObject store. A set of plain auto-properties carries no mapping at all, and Clone copies
 * several of them by hand. Origin is kept as a string, with an enum view over it.
 */
using System;
using System.Collections.Generic;
using Mivimex.Data.Mapping;
using Mivimex.ComponentModel;
using Mivimex;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "INTERV_APPRO.tsv")]
    [JsonTable(Name = "InterventionSupplies")]
    public class InterventionAppro : BindableObject
    {
        [DbColumn(PrimaryKey=true)]
        [CsvColumn(Name = "ID_INTERVENTION")]
        [JsonColumn(Name = "InterventionId")]
        public string IDIntervention
        {
            get { return this.GetValue<string>("IDIntervention"); }
            set { this.SetValue<string>("IDIntervention", value); }
        }
        
        [DbColumn(PrimaryKey=true)]
        [CsvColumn(Name = "ID_APPRO")]
        [JsonColumn(Name = "SupplyId")]
        public string IDAppro
        {
            get { return this.GetValue<string>("IDAppro"); }
            set { this.SetValue<string>("IDAppro", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_CIBLE")]
        [JsonColumn(Name = "TargetId")]
        public string IDCible
        {
            get { return this.GetValue<string>("IDCible"); }
            set { this.SetValue<string>("IDCible", value); }
        }

        /// <summary>
        /// Dose has no CsvColumn attribute, unlike Quantite, so only the database and JSON mappings
        /// cover it.
        /// </summary>
        [DbColumn]
        [JsonColumn(Name = "Dose")]
        public float Dose
        {
            get { return this.GetValue<float>("Dose"); }
            set { this.SetValue<float>("Dose", value); }
        }

        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Quantity")]
        public float Quantite
        {
            get { return this.GetValue<float>("Quantite"); }
            set { this.SetValue<float>("Quantite", value); }
        }

        /// <summary>
        /// These properties carry no mapping attributes, so none of the three table mappings
        /// describes them. They are ordinary auto-properties outside the GetValue/SetValue store.
        /// </summary>
        public string NomAppro { get; set; }
        public string IDUnite { get; set; }
        public string NomUnite { get; set; }
        public string IDFamilleAppro { get; set; }
        public string OrigineAppro { get; set; }

        public OrigineEnum OrigineApproEnum 
        {
            // If OrigineAppro does not resolve to an OrigineEnum value, the getter returns
            // OrigineEnum.Isa360. The setter stores the enum's ID string, so OrigineAppro is the
            // one backing value for both properties.
            get { return EnumClass<string, OrigineEnum>.GetValueOrDefault(this.OrigineAppro, OrigineEnum.Isa360); }
            set { this.OrigineAppro = value.ID; }
        }

        public DateTime? DateFinUtilisation { get; set; }
        public bool Toxique { get; set; }

        public override object Clone()
        {
            // After base.Clone, this override copies five plain auto-properties itself, because
            // they live outside the BindableObject store.
            var clone = (InterventionAppro)base.Clone();
            clone.NomAppro = this.NomAppro;
            clone.IDUnite = this.IDUnite;
            clone.NomUnite = this.NomUnite;
            clone.IDFamilleAppro = this.IDFamilleAppro;
            clone.OrigineAppro = this.OrigineAppro;
            return clone;
        }

        public override bool Equals(object obj)
        {
            var o = obj as InterventionAppro;
            if (o == null)
                return false;

            // Both key parts must match. Dose, Quantite and IDCible play no part.
            return string.Equals(this.IDIntervention, o.IDIntervention)
                && string.Equals(this.IDAppro, o.IDAppro);
        }

        public override int GetHashCode()
        {
            // Hashes the joined ids: ("ab","c") and ("a","bc") collide but stay unequal. A null in
            // either part gives 0.
            return this.IDIntervention != null && this.IDAppro != null
                ? (this.IDIntervention + this.IDAppro).GetHashCode()
                : 0;
        }

        public override string ToString()
        {
            // With IDIntervention "I1" and IDAppro "A2", this gives "InterventionAppro(I1, A2)".
            return string.Format("InterventionAppro({0}, {1})", IDIntervention, IDAppro);
        }
    }
}
