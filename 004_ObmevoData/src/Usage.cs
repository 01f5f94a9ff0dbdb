/*
 * One row of USAGE.tsv linking a supply, a crop, a target and a ZNT id with a dose and a
 * withdrawal flag, also mapped to a database table and a JSON table. A second group of name and
 * flag properties carries no mapping. The class has no Equals or GetHashCode override, so
 * comparison is by reference.
 */
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "USAGE.tsv")]
    [JsonTable(Name = "Uses")]
    public class Usage
    {
        [DbColumn]
        [CsvColumn(Name="ID_APPRO")]
        [JsonColumn(Name = "SupplyId")]
        public string IDAppro { get; set; }

        [DbColumn]
        [CsvColumn(Name="ID_CULTURE")]
        [JsonColumn(Name = "CropId")]
        public string IDCulture { get; set; }

        [DbColumn]
        [CsvColumn(Name="ID_CIBLE")]
        [JsonColumn(Name = "TargetId")]
        public string IDCible { get; set; }

        [DbColumn]
        [CsvColumn(Name="DOSE_HOMOLOGUEE")]
        [JsonColumn(Name = "ApprovalDose")]
        public float DoseHomologuee { get; set; }

        /// <summary>
        /// The CSV text of RETRAIT_USAGE goes through BooleanCsvParser before it is stored in this
        /// bool.
        /// </summary>
        [DbColumn]
        [CsvColumn(Name="RETRAIT_USAGE", Parser=typeof(BooleanCsvParser))]
        [JsonColumn(Name = "EndOfUse")]
        public bool Retrait { get; set; }

        [DbColumn]
        [CsvColumn(Name="ID_ZNT")]
        [JsonColumn(Name = "NtaId")]
        public string IDZnt { get; set; }


        /// <summary>
        /// These name properties and ZntInterdite below have no mapping attributes, so the
        /// database, CSV and JSON mappings here do not fill them.
        /// </summary>
        public string NomAppro { get; set; }
        public string NomUniteAppro { get; set; }
        public string NomCulture { get; set; }
        public string NomCible { get; set; }
        public string NomZnt { get; set; }

        public bool ZntInterdite { get; set; }
    }
}
