/*
 * Yields 0 as the computed field value for any row, and writes "0" for any value.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data
{
    public class InterIndexCsvParser : CsvParser
    {
        public override object Compute(CsvDataReader dataReader, string name)
        {
            return 0;
        }

        public override string Format(object value, IFormatProvider provider)
        {
            return "0";
        }
    }
}
