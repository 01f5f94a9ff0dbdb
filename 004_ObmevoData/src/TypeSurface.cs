/*
 * Lookup row of id, name and code, mapped to a database table, TYPE_SURFACE.tsv and a JSON table.
 * Ordre is mapped to the database only. Equality uses ID, and ToString shows the code rather than
 * the name.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "TYPE_SURFACE.tsv")]
    [JsonTable(Name = "SurfaceTypes")]
    public class TypeSurface
    {

        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Id")]
        public string ID { get; set; }

        [DbColumn(Size=30)]
        [CsvColumn]
        [JsonColumn(Name = "Name")]
        public string Nom { get; set; }

        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Code")]
        public string Code { get; set; }

        /// <summary>
        /// Has only a DbColumn attribute, so the CSV and JSON mappings carry no ordering value.
        /// </summary>
        [DbColumn]
        public int Ordre { get; set; }


        /// <summary>
        /// One shared static instance whose other fields are left unset. Its setters are public, so
        /// a change to it is seen by every user. Any TypeSurface with the same ID compares equal to
        /// it.
        /// </summary>
        public static readonly TypeSurface Vide = new TypeSurface { ID = string.Empty };

        public override bool Equals(object obj)
        {
            var o = obj as TypeSurface;
            if (o == null)
                return false;

            return string.Equals(this.ID, o.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }
        /// <summary>
        /// Returns Code, or an empty string when Code is null. Nom is not used.
        /// </summary>
        public override string ToString()
        {
            return this.Code ?? string.Empty;
        }
    }
}
