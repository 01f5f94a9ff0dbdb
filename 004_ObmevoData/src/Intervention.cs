/*
 * Describes one intervention row, mapped at once to a database table, the INTERVENTION.tsv CSV
 * file and a JSON table. Every property lives in the BindableObject value store through GetValue
 * and SetValue, keyed by a string. Some CSV fields go through parser types rather than being read
 * as they are. Equality and hashing rest on ID alone, and ToString shows only the date.
 */
using System;
using Mivimex.ComponentModel;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "INTERVENTION.tsv")]
    [JsonTable(Name = "Interventions")]
    public class Intervention : BindableObject
    {
        [DbColumn(PrimaryKey=true)]
        [CsvColumn]
        [JsonColumn(Name = "Id")]
        public string ID
        {
            // The key string passed to GetValue and SetValue is written by hand to match the
            // property name. Each property below keeps its own key, and nothing here derives it.
            get { return this.GetValue<string>("ID"); }
            set { this.SetValue<string>("ID", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "ID_OPERATION")]
        [JsonColumn(Name = "OperationId")]
        public string IDOperation
        {
            get { return this.GetValue<string>("IDOperation"); }
            set { this.SetValue<string>("IDOperation", value); }
        }

       [DbColumn]
        [CsvColumn(Name = "ID_DELAI")]
        [JsonColumn(Name = "BuryingDelayId")]
        public string IDDelaiEnfouis
        {
            get { return this.GetValue<string>("IDDelaiEnfouis"); }
            set { this.SetValue<string>("IDDelaiEnfouis", value); }
        }

       [DbColumn]
        [CsvColumn(Name = "ID_MODE")]
        [JsonColumn(Name = "BuryingModeId")]
        public string IDModeEnfouis
        {
            get { return this.GetValue<string>("IDModeEnfouis"); }
            set { this.SetValue<string>("IDModeEnfouis", value); }
        }


        /// <summary>
        /// The CSV text for this column is turned into a DateTime by DateTimeCsvParser, and the
        /// JSON side uses the name InterDate.
        /// </summary>
        [DbColumn]
        [CsvColumn(Parser=typeof(DateTimeCsvParser))]
        [JsonColumn(Name = "InterDate")]
        public DateTime Date
        {
            get { return this.GetValue<DateTime>("Date"); }
            set { this.SetValue<DateTime>("Date", value); }
        }

        /// <summary>
        /// The single CSV field DUREE feeds both this property and DureeMinutes, each through its
        /// own parser. The database and JSON keep them as two separate integer columns.
        /// </summary>
        [DbColumn]
        [CsvColumn(Name = "DUREE", Parser=typeof(DurationHoursCsvParser))]
        [JsonColumn(Name = "DurationHours")]
        public int DureeHeures
        {
            get { return this.GetValue<int>("DureeHeures"); }
            set { this.SetValue<int>("DureeHeures", value); }
        }

        [DbColumn]
        [CsvColumn(Name = "DUREE", Parser = typeof(DurationMinutesCsvParser))]
        [JsonColumn(Name = "DurationMinutes")]
        public int DureeMinutes
        {
            get { return this.GetValue<int>("DureeMinutes"); }
            set { this.SetValue<int>("DureeMinutes", value); }
        }

        /// <summary>
        /// Flagged Computed in the CSV mapping and given InterIndexCsvParser, with no CSV column
        /// name. It is stored like any other column in the database and JSON.
        /// </summary>
        [DbColumn]
        [CsvColumn(Parser=typeof(InterIndexCsvParser), Computed=true)]
        [JsonColumn(Name = "InterIndex")]
        public int Ordre
        {
            get { return this.GetValue<int>("Ordre"); }
            set { this.SetValue<int>("Ordre", value); }
        }

        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Status")]
        public string Status
        {
            get { return this.GetValue<string>("Status"); }
            set { this.SetValue<string>("Status", value); }
        }

        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Comment")]
        public string Commentaire
        {
            get { return this.GetValue<string>("Commentaire"); }
            set { this.SetValue<string>("Commentaire", value); }
        }

        /// <summary>
        /// Only ID is compared. Two interventions with the same ID but different dates or durations
        /// are equal, and two null IDs are equal and hash to 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as Intervention;
            if (o == null)
                return false;

            return string.Equals(this.ID, o.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }
        /// <summary>
        /// Gives the date with a two-digit day and month and a four-digit year, dropping the time
        /// and every other field. In a .NET custom format, '/' is the current culture's date
        /// separator.
        /// </summary>
        public override string ToString()
        {
            return this.Date.ToString("dd/MM/yyyy");
        }
    }
}
