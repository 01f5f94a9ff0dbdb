/*
 * Records a pair of supply ids under a two-column primary key, mapped to a database table and a
 * JSON table. Two records are equal only when both ids match in order.
 */
using Mivimex.Data.Mapping;
using System;

namespace Obmevo.Data
{
    [DbTable]
    [JsonTable(Name="RiskedSupplyMixtures")]
    public class ApproRisque
    {
        [DbColumn(PrimaryKey=true)]
        [JsonColumn(Name = "SupplyId")]
        public string IDAppro { get; set; }

        [DbColumn(PrimaryKey=true)]
        [JsonColumn(Name = "RiskedSupplyId")]
        public string IDApproRisque { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as ApproRisque;
            if (o == null)
                return false;

            return string.Equals(this.IDAppro, o.IDAppro) && string.Equals(this.IDApproRisque, o.IDApproRisque);
        }

        public override int GetHashCode()
        {
            // Hashes the joined ids, so ("ab","c") and ("a","bc") share a hash but stay unequal.
            // If either id is null, the hash is 0.
            return this.IDAppro != null && this.IDApproRisque != null ? (this.IDAppro + this.IDApproRisque).GetHashCode() : 0;
        }
    }
}
